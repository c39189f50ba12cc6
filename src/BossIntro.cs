using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace SolveTec
{
    /// <summary>
    /// The boss panel with its life bar: shown and filled by the intro, kept up to date by the
    /// boss, and scaled away at the end.
    /// </summary>
    public class BossIntro : MonoBehaviour
    {
        public GameObject panel;
        public Image lifeBar;
        public float fillDuration = 1.5f;
        public float scaleDuration = 0.5f;

        public IEnumerator IntroRoutine()
        {
            panel.SetActive(true);
            panel.transform.localScale = Vector3.one;
            lifeBar.fillAmount = 0;
            lifeBar.DOFillAmount(1, fillDuration);
            yield return new WaitForSeconds(fillDuration);
            lifeBar.fillAmount = 1;
        }

        public void UpdateLife(float life, float maxLife)
        {
            lifeBar.fillAmount = maxLife > 0 ? life / maxLife : 0;
        }

        /// <summary>
        /// The panel hides when the tween completes, so it goes even when the caller stops its
        /// coroutines right after starting this one.
        /// </summary>
        public IEnumerator ScaleAway()
        {
            panel.transform.DOScale(0, scaleDuration).OnComplete(() => panel.SetActive(false));
            yield return new WaitForSeconds(scaleDuration);
        }
    }
}
