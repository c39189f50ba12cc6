/*
 * Shows a quest-complete banner. While this component exists, it listens to
 * Quest.OnQuestCompleted. Each completion shows the container, plays the particles, writes the
 * quest's name and hides the container after duration seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
//Show "You Completed this Quest" reward
namespace SolveTec
{
    public class QuestComplete : MonoBehaviour
    {
        public ParticleSystem particleEffect;
        public Image starFish;
        public Text questName;
        public GameObject container;
        public float duration;
        
        void Start()
        {
            Quest.OnQuestCompleted += QuestCompleteEffect;
        }
        void OnDestroy()
        {
            // Unsubscribing here stops the static event from calling into a destroyed component.
            Quest.OnQuestCompleted -= QuestCompleteEffect;
        }
        public void QuestCompleteEffect(Quest qb)
        {
            container.SetActive(true);
            particleEffect.Play();
            questName.text = qb.questName;
            // Invoke finds the method by its name, so renaming DeActivate would silently stop the
            // hide.
            Invoke("DeActivate", duration);
        }
        void DeActivate()
        {
            container.SetActive(false);
        }
    }
}
