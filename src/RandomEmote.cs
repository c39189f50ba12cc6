/*
 * Shows an emoji effect on the emote object for two seconds with a matching sound. Each of the
 * twelve emote methods pairs one EffectManager emoji with one clip, and the four random methods
 * roll once against a chance and, on success, roll again to pick one emote from a fixed set.
 */
using UnityEngine;

namespace SolveTec {
    public class RandomEmote : MonoBehaviour {
        /// <summary>
        /// Its GameObject receives every emoji effect.
        /// </summary>
        public Transform emote;

        /// <summary>
        /// Each clip is passed to SoundManager.PlayRandomSfx alongside its emoji.
        /// </summary>
        public AudioClip angryEmoteSFX;
        public AudioClip coolEmoteSFX;
        public AudioClip cryEmoteSFX;
        public AudioClip dissapointedEmoteSFX;
        public AudioClip droolEmoteSFX;
        public AudioClip happyEmoteSFX;
        public AudioClip kissEmoteSFX;
        public AudioClip sadEmoteSFX;
        public AudioClip shockedEmoteSFX;
        public AudioClip sickEmoteSFX;
        public AudioClip sillyEmoteSFX;
        public AudioClip smileEmoteSFX;

        

        /// <summary>
        /// The two-second duration is written into every emote method, so changing it means editing
        /// each one.
        /// </summary>
        public void angryEmote() {
            Singleton<EffectManager>.Instance.emojiAngry.StartEffect(emote.gameObject, 2f);
            SoundManager.PlayRandomSfx(angryEmoteSFX);
        }

        public void coolEmote() {
            Singleton<EffectManager>.Instance.emojiCool.StartEffect(emote.gameObject, 2f);
            SoundManager.PlayRandomSfx(coolEmoteSFX);
        }

        public void cryEmote() {
            Singleton<EffectManager>.Instance.emojiCry.StartEffect(emote.gameObject, 2f);
            SoundManager.PlayRandomSfx(cryEmoteSFX);
        }

        public void dissapointedEmote() {
            Singleton<EffectManager>.Instance.emojiDisappointed.StartEffect(emote.gameObject, 2f);
            SoundManager.PlayRandomSfx(dissapointedEmoteSFX);
        }

        public void droolEmote() {
            Singleton<EffectManager>.Instance.emojiDrool.StartEffect(emote.gameObject, 2f);
            SoundManager.PlayRandomSfx(droolEmoteSFX);
        }

        public void happyEmote() {
            Singleton<EffectManager>.Instance.emojiHappy.StartEffect(emote.gameObject, 2f);
            SoundManager.PlayRandomSfx(happyEmoteSFX);
        }

        public void kissEmote() {
            Singleton<EffectManager>.Instance.emojiKiss.StartEffect(emote.gameObject, 2f);
            SoundManager.PlayRandomSfx(kissEmoteSFX);
        }

        public void sadEmote() {
            Singleton<EffectManager>.Instance.emojiSad.StartEffect(emote.gameObject, 2f);
            SoundManager.PlayRandomSfx(sadEmoteSFX);
        }

        public void shockedEmote() {
            Singleton<EffectManager>.Instance.emojiShocked.StartEffect(emote.gameObject, 2f);
            SoundManager.PlayRandomSfx(shockedEmoteSFX);
        }

        public void sickEmote() {
            Singleton<EffectManager>.Instance.emojiSick.StartEffect(emote.gameObject, 2f);
            SoundManager.PlayRandomSfx(sickEmoteSFX);
        }

        public void sillyEmote() {
            Singleton<EffectManager>.Instance.emojiSilly.StartEffect(emote.gameObject, 2f);
            SoundManager.PlayRandomSfx(sillyEmoteSFX);
        }

        public void smileEmote() {
            Singleton<EffectManager>.Instance.emojiSmile.StartEffect(emote.gameObject, 2f);
            SoundManager.PlayRandomSfx(smileEmoteSFX);
        }

        /// <summary>
        /// Two independent rolls: the first decides whether anything plays, the second chooses
        /// which emote.
        /// </summary>
        public void randomPositiveEmote(float chance) {
            float runEmote;
            float randomEmote;
            // Random.Range with integer arguments returns an int from 0 to 99, stored here as a
            // float.
            runEmote = Random.Range(0, 100);
            // The test is inclusive, so a chance of 33 fires on 34 of 100 rolls, 0 still fires on
            // 1 in 100, and 99 or more always fires.
            if (runEmote <= chance) {
                randomEmote = Random.Range(0, 100);
                // 66 to 99 picks smile (34%), 33 to 65 happy (33%), 0 to 32 cool (33%).
                if (randomEmote >= 66) {
                    smileEmote();
                }
                else if (randomEmote >= 33) {
                    happyEmote();
                }
                else {
                    coolEmote();
                }
            }
        }

        public void randomNegativeEmote(float chance) {
            float runEmote;
            float randomEmote;
            runEmote = Random.Range(0, 100);
            if (runEmote <= chance) {
                randomEmote = Random.Range(0, 100);
                // Four equal bands of 25: cry, disappointed, angry, then sad.
                if (randomEmote >= 75) {
                    cryEmote();
                }
                else if (randomEmote >= 50) {
                    dissapointedEmote();
                }
                else if (randomEmote >= 25) {
                    angryEmote();
                }
                else {
                    sadEmote();
                }
            }
        }

        public void randomTeaseEmote(float chance) {
            float runEmote;
            float randomEmote;
            runEmote = Random.Range(0, 100);
            if (runEmote <= chance) {
                randomEmote = Random.Range(0, 100);
                // Four equal bands of 25: silly, cool, happy, then drool.
                if (randomEmote >= 75) {
                    sillyEmote();
                }
                else if (randomEmote >= 50) {
                    coolEmote();
                }
                else if (randomEmote >= 25) {
                    happyEmote();
                }
                else {
                    droolEmote();
                }
            }
        }

        public void randomLoveEmote(float chance) {
            float runEmote;
            float randomEmote;
            runEmote = Random.Range(0, 100);
            if (runEmote <= chance) {
                randomEmote = Random.Range(0, 100);
                // 66 to 99 picks drool (34%), 33 to 65 happy (33%), 0 to 32 kiss (33%).
                if (randomEmote >= 66) {
                    droolEmote();
                }
                else if (randomEmote >= 33) {
                    happyEmote();
                }
                else {
                    kissEmote();
                }
            }
        }
    }
}
