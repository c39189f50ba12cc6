/*
 * A speech bubble that, whenever its object is enabled, makes sure it has an Animator and fires
 * its popup event. Dialog shows these bubbles one by one and uses their flags to choose the
 * speaker's animation.
 */
using DoozyUI;
using SolveTec;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SolveTec
{
    public class BubbleExpression : MonoBehaviour
    {
        public Animator animator;
        public UnityEvent OnBubblePopup;
        public int sequence;
        public bool isPlayerBubble;
        public bool specialExpression;

        private void OnEnable()
        {
            if (animator == null)
                animator = GetComponent<Animator>();

            if (OnBubblePopup != null)
                OnBubblePopup.Invoke();
        }

        public void DisableBubble()
        {
            gameObject.SetActive(false);
        }
    }
}
