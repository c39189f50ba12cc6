using UnityEngine;

namespace SolveTec
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// Whole minutes and seconds, e.g. 65.3 gives "01:05".
        /// </summary>
        public static string FloatToFormattedTime(this float time)
        {
            int seconds = (int)time;
            return string.Format("{0:00}:{1:00}", seconds / 60, seconds % 60);
        }

        /// <summary>
        /// Minutes, seconds and hundredths, e.g. 65.3 gives "01:05.30".
        /// </summary>
        public static string FloatToFormattedTimeMS(this float time)
        {
            int hundredths = Mathf.RoundToInt(time * 100);
            return string.Format("{0:00}:{1:00}.{2:00}", hundredths / 6000, hundredths / 100 % 60, hundredths % 100);
        }
    }
}
