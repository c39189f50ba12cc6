// Stand-in for the DoozyUI plugin (UI element manager): shows and hides UIElement objects by name and
// category, and records shown elements and notifications for the host.
using System.Collections.Generic;
using UnityEngine;

namespace DoozyUI
{
    /// <summary>A UI panel the manager shows (activates) and hides (deactivates).</summary>
    public class UIElement : MonoBehaviour
    {
        public string elementName;
        public string elementCategory;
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
            notifications.Add(new UINotificationRecord {
                notificationName = notificationName, title = title, message = message, icon = icon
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
            foreach (UIElement e in Object.FindObjectsOfType<UIElement>(true)) {
                if (e.elementName == elementName && e.elementCategory == elementCategory) {
                    e.gameObject.SetActive(shown);
                }
            }
        }
    }
}
