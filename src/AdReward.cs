using UnityEngine;

namespace SolveTec
{
    /// <summary>
    /// What a watched rewarded video earns: evolve points, or retries when set for retries.
    /// </summary>
    public class AdReward : MonoBehaviour
    {
        public bool isRetryReward;

        public void getReward()
        {
            GameSettings settings = Singleton<GameSettings>.Instance;
            if (isRetryReward)
                settings.RetryLeft += settings.retryPerAd;
            else
                settings.EvolvePoints += settings.evolvesPerAd;
        }
    }
}
