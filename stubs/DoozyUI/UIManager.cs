// Stand-in for the DoozyUI plugin (UI element manager): shows and hides UIElement objects by name and
// category (a hidden one plays its out animation, then is switched off), and records shown elements and
// notifications for the host.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DoozyUI
{
    /// <summary>A UI panel the manager shows (activates) and hides (deactivates once its out animation has played).</summary>
    public class UIElement : MonoBehaviour
    {
        public string elementName;
        public string elementCategory;
        /// <summary>Seconds the out animation plays, in unscaled time (it runs while the game is paused).</summary>
        public float outAnimationTime = 0.5f;

        /// <summary>Shows the element; a show during the out animation keeps it shown.</summary>
        internal void Show()
        {
            StopAllCoroutines();
            gameObject.SetActive(true);
        }

        /// <summary>Switches the element off after the out animation, or at once if it is not in the active scene.</summary>
        internal void Hide()
        {
            if (gameObject.activeInHierarchy) StartCoroutine(AnimateOut());
            else gameObject.SetActive(false);
        }

        IEnumerator AnimateOut()
        {
            yield return new WaitForSecondsRealtime(outAnimationTime);
            gameObject.SetActive(false);
        }
    }

    /// <summary>A notification as ShowNotification was given it.</summary>
    public class UINotificationRecord
    {
        public string notificationName;
        public string title;
        public string message;
        public Sprite icon;
    }

    public static class UIManager
    {
        /// <summary>Names of the elements shown and not hidden since (host-facing).</summary>
        public static readonly HashSet<string> shownElements = new HashSet<string>();
        /// <summary>Every notification given (host-facing).</summary>
        public static readonly List<UINotificationRecord> notifications = new List<UINotificationRecord>();

        public static void ShowUiElement(string elementName, string elementCategory)
        {
            SetShown(elementName, elementCategory, true);
        }

        public static void HideUiElement(string elementName, string elementCategory)
        {
            SetShown(elementName, elementCategory, false);
        }

        public static void ShowNotification(string notificationName, float lifetime, bool addToNotificationQueue,
            string title, string message, Sprite icon)
        {
            notifications.Add(new UINotificationRecord
            {
                notificationName = notificationName,
                title = title,
                message = message,
                icon = icon
            });
        }

        /// <summary>Clears the records (the test host calls it).</summary>
        public static void Reset()
        {
            shownElements.Clear();
            notifications.Clear();
        }

        static void SetShown(string elementName, string elementCategory, bool shown)
        {
            if (shown) shownElements.Add(elementName); else shownElements.Remove(elementName);
            foreach (UIElement e in Object.FindObjectsOfType<UIElement>(true))
            {
                if (e.elementName == elementName && e.elementCategory == elementCategory)
                {
                    if (shown) e.Show(); else e.Hide();
                }
            }
        }
    }
}
