// Stand-in for the Unity engine (UnityEngine): Time, advanced by Host.Frame.
namespace UnityEngine
{
    public static class Time
    {
        internal static bool inFixedStep;
        private static float _deltaTime;

        /// <summary>Scaled frame time; inside FixedUpdate it is fixedDeltaTime, as in Unity.</summary>
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : _deltaTime; } internal set { _deltaTime = value; } }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeSinceLevelLoad { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }

        /// <summary>
        /// Unity has no such call; this returns the clock to its start values, timeScale 1 and
        /// fixedDeltaTime 0.02.
        /// </summary>
        internal static void Reset()
        {
            inFixedStep = false;
            _deltaTime = unscaledDeltaTime = time = timeSinceLevelLoad = realtimeSinceStartup = 0f;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }
}
