// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes built by host-registered builders.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Only Single exists here; Unity also offers Additive.
    /// </summary>
    public enum LoadSceneMode { Single }

    /// <summary>
    /// Carries only a name; Unity's Scene also has a build index, path and loaded state.
    /// </summary>
    public struct Scene
    {
        private readonly string _name;
        internal Scene(string name) { _name = name; }
        public string name { get { return _name ?? ""; } }
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static string pendingScene;
        private static Scene active;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return active; }

        /// <summary>Loads at the end of the current frame when called from a script, at once from the host.</summary>
        public static void LoadScene(string sceneName)
        {
            if (sceneName == null || !builders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            if (Host.inFrame || Host.loading > 0) pendingScene = sceneName;
            else LoadNow(sceneName);
        }

        internal static void LoadNow(string sceneName)
        {
            Host.loading++;
            try
            {
                foreach (GameObject go in Host.SceneObjects())
                    if (!go.IsDestroyedInternal && ReferenceEquals(go.transform.parent, null) && !go.dontDestroyOnLoad) Host.DestroyNow(go);
                Time.timeSinceLevelLoad = 0f;
                active = new Scene(sceneName);
                try
                {
                    builders[sceneName]();
                }
                catch (Exception e)
                {
                    Host.ReportException(e);
                }
                try
                {
                    sceneLoaded?.Invoke(active, LoadSceneMode.Single);
                }
                catch (Exception e)
                {
                    Host.ReportException(e);
                }
            }
            finally
            {
                Host.loading--;
            }
            Host.FinishPending();
        }

        internal static void Reset()
        {
            builders.Clear();
            pendingScene = null;
            active = default(Scene);
            sceneLoaded = null;
        }
    }
}
