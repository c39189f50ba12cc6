using UnityEngine;

namespace SolveTec
{
    /// <summary>
    /// Shared templates; each one creates its own pool the first time it is used.
    /// </summary>
    public class EffectManager : Singleton<EffectManager>
    {
        #region Emojis
        [Header("Emojis")]
        public EffectEmoji emojiAngry;         // Emoji: Angry
        public EffectEmoji emojiCool;          // Emoji: Cool
        public EffectEmoji emojiCry;           // Emoji: Cry
        public EffectEmoji emojiDisappointed;  // Emoji: Disappointed
        public EffectEmoji emojiDrool;         // Emoji: Drool
        public EffectEmoji emojiHappy;         // Emoji: Happy
        public EffectEmoji emojiKiss;          // Emoji: Kiss
        public EffectEmoji emojiSad;           // Emoji: Sad
        public EffectEmoji emojiShocked;       // Emoji: Shocked
        public EffectEmoji emojiSick;          // Emoji: Sick
        public EffectEmoji emojiSilly;         // Emoji: Silly
        public EffectEmoji emojiSmile;         // Emoji: Smile
        #endregion Emojis

        #region Effects
        [Header("Effects")]
        public EffectParticle fishDeath;        // Effect: Fish Death
        public EffectParticle orbCollect;       // Effect: Orb Collect
        public EffectParticle attackSmall;      // Effect: Attack
        #endregion Effects

        #region Label
        [Header("Label")]
        public Sprite attackIcon;     //ability
        public Sprite goldIcon;       //score
        public Sprite sizeIcon;       //size
        public EffectLabel labelEffect;
        #endregion Label
    }
}
