// Stand-in for the Unity engine (UnityEngine): host hooks (not Unity API) that run frames, build scenes and
// prefabs and reset the engine between tests; also the object registry and message dispatch used by the stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> allObjects = new List<GameObject>();
        private static readonly List<Object> pendingDestroy = new List<Object>();
        private static readonly Dictionary<(Type, string, bool), MethodInfo> methodCache = new Dictionary<(Type, string, bool), MethodInfo>();
        private static float fixedAccumulator;
        internal static bool inFrame;
        internal static int loading;

        /// <summary>Exceptions thrown by scripts during messages and coroutines (logged, not rethrown).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>Every Debug.Log / LogError / LogException line, as printed.</summary>
        public static readonly List<string> Logs = new List<string>();

        /// <summary>Analytics.CustomEvent calls, in order.</summary>
        public static readonly List<(string name, IDictionary<string, object> data)> AnalyticsEvents = new List<(string, IDictionary<string, object>)>();

        // ---- host hooks ----

        /// <summary>Runs one frame: Start, fixed steps, Update, coroutines and Invoke, LateUpdate, visibility, OnGUI, destruction.</summary>
        public static void Frame(float deltaTime)
        {
            inFrame = true;
            try
            {
                Time.frameCount++;
                Time.unscaledDeltaTime = deltaTime;
                Time.deltaTime = deltaTime * Time.timeScale;
                Time.time += Time.deltaTime;
                Time.timeSinceLevelLoad += Time.deltaTime;
                // realtimeSinceStartup grows by the given step here, not by wall-clock time as in
                // Unity.
                Time.realtimeSinceStartup += deltaTime;
                RunStarts();
                if (Time.timeScale > 0f)
                {
                    fixedAccumulator += Time.deltaTime;
                    // Nothing like Unity's Time.maximumDeltaTime caps the time owed here, so a
                    // long frame runs every fixed step it has built up; a 1-second frame at a 0.02
                    // fixed step runs 50 FixedUpdate and Simulate rounds.
                    while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
                    {
                        fixedAccumulator -= Time.fixedDeltaTime;
                        Time.inFixedStep = true;
                        try
                        {
                            Broadcast("FixedUpdate");
                            Physics2D.Simulate(Time.fixedDeltaTime);
                        }
                        finally { Time.inFixedStep = false; }
                    }
                }
                Broadcast("Update");
                Coroutines.Resume();
                foreach (Playables.PlayableDirector d in SceneComponents<Playables.PlayableDirector>(false)) d.Advance(Time.deltaTime);
                Broadcast("LateUpdate");
                Renderer.UpdateVisibility();
                GUI.BeginFrame();
                // OnGUI runs once per frame here, while Unity calls it at least twice per frame,
                // for the layout and repaint events, and again for input events.
                Broadcast("OnGUI");
            }
            finally
            {
                inFrame = false;
            }
            FinishPending();
        }

        /// <summary>Runs frames of the given unscaled delta time for the given span of seconds.</summary>
        public static void Run(float seconds, float dt = 1f / 60f)
        {
            int frames = (int)Math.Ceiling(seconds / dt - 1e-4);
            for (int i = 0; i < frames; i++) Frame(dt);
        }

        /// <summary>Registers the builder that SceneManager.LoadScene(name) runs to create the scene's objects.</summary>
        public static void RegisterScene(string name, Action build) { SceneManager.builders[name] = build; }

        /// <summary>Takes the GameObject (and its children) out of the scene: it becomes a prefab asset.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            if (!go.IsPrefab && go.activeInHierarchy) Deactivate(go);
            go.transform.DetachFromParent();
            go.isPrefab = true;
            return go;
        }

        /// <summary>Sets the value RemoteSettings.GetInt(key, ...) returns.</summary>
        public static void SetRemoteSetting(string key, int value) { RemoteSettings.values[key] = value; }

        /// <summary>Sets Application.persistentDataPath (where PlayerPrefs are saved).</summary>
        public static void SetPersistentDataPath(string path) { Application.SetPersistentDataPath(path); }

        /// <summary>Destroys every object (scene objects get OnDisable/OnDestroy), and resets time, scenes,
        /// PlayerPrefs in memory, analytics records, remote settings, logs and physics state.</summary>
        public static void Reset()
        {
            inFrame = false;
            loading = 0;
            pendingDestroy.Clear();
            foreach (GameObject go in SceneObjects())
            {
                if (!go.IsDestroyedInternal && ReferenceEquals(go.transform.parent, null)) DestroyNow(go);
            }
            foreach (GameObject go in allObjects.ToArray())
            {
                go.IsDestroyedInternal = true;
                foreach (Component c in go.components) c.IsDestroyedInternal = true;
            }
            allObjects.Clear();
            pendingDestroy.Clear();
            Coroutines.Clear();
            Time.Reset();
            fixedAccumulator = 0f;
            SceneManager.Reset();
            PlayerPrefs.Reset();
            RemoteSettings.values.Clear();
            AnalyticsEvents.Clear();
            Physics2D.ResetState();
            LayerMask.ResetState();
            Exceptions.Clear();
            Logs.Clear();
        }

        // ---- registry and messages (used by the other stand-in files) ----

        internal static List<GameObject> SceneObjects()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in allObjects) if (!go.IsDestroyedInternal && !go.IsPrefab) list.Add(go);
            return list;
        }

        /// <summary>Components of type T on scene GameObjects, on active ones unless includeInactive.</summary>
        internal static List<T> SceneComponents<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            foreach (GameObject go in allObjects)
            {
                if (go.IsDestroyedInternal || go.IsPrefab || (!includeInactive && !go.activeInHierarchy)) continue;
                foreach (Component c in go.components) if (c is T t && !c.IsDestroyedInternal) list.Add(t);
            }
            return list;
        }

        /// <summary>Calls the named method (most derived declaration, 0 or 1 parameter) on every MonoBehaviour of go.</summary>
        internal static void SendMessage(GameObject go, string method, object arg)
        {
            if (go == null || go.IsPrefab) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.IsDestroyedInternal) Call(mb, method, arg, true);
        }

        private static MethodInfo FindMethod(Type type, string name, bool withArg)
        {
            var key = (type, name, withArg);
            if (methodCache.TryGetValue(key, out MethodInfo found)) return found;
            found = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo zero = null, one = null;
                bool declared = false;
                foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
                {
                    if (m.Name != name) continue;
                    declared = true;
                    int n = m.GetParameters().Length;
                    if (n == 0) zero = m;
                    else if (n == 1) one = m;
                }
                if (declared) { found = withArg ? (one ?? zero) : zero; break; }
            }
            methodCache[key] = found;
            return found;
        }

        internal static void Call(MonoBehaviour mb, string name, object arg, bool withArg)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, withArg);
            if (m == null) return;
            try
            {
                object result = m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null);
                if (result is IEnumerator routine) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                ReportException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                ReportException(e);
            }
        }

        internal static void ReportException(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        private static bool Live(MonoBehaviour mb)
        {
            return !mb.IsDestroyedInternal && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy && !mb.gameObject.IsPrefab;
        }

        private static void Broadcast(string method)
        {
            foreach (MonoBehaviour mb in SceneComponents<MonoBehaviour>(false))
                if (mb.started && Live(mb)) Call(mb, method, null, false);
        }

        private static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in SceneComponents<MonoBehaviour>(false))
                {
                    if (mb.started || !Live(mb)) continue;
                    mb.started = true;
                    any = true;
                    Call(mb, "Start", null, false);
                }
                if (!any) break;
            }
        }

        // ---- activation ----

        /// <summary>Sends Awake/OnEnable or OnDisable when go's activeInHierarchy changed from wasActive.</summary>
        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (go.IsPrefab || go.IsDestroyedInternal) return;
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            if (now) Activate(go);
            else Deactivate(go);
        }

        private static void Activate(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) ActivateComponent(c);
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeInHierarchy) Activate(child.gameObject);
        }

        internal static void ActivateComponent(Component c)
        {
            if (c.IsDestroyedInternal || !c.gameObject.activeInHierarchy) return;
            if (!c.awoken)
            {
                c.awoken = true;
                c.EngineAwake();
                if (c is MonoBehaviour a) Call(a, "Awake", null, false);
            }
            if (c is MonoBehaviour mb && mb.enabled && !mb.enableSent && !mb.IsDestroyedInternal && mb.gameObject.activeInHierarchy)
            {
                mb.enableSent = true;
                Call(mb, "OnEnable", null, false);
            }
        }

        private static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb)) continue;
                if (mb.enableSent)
                {
                    mb.enableSent = false;
                    Call(mb, "OnDisable", null, false);
                }
                Coroutines.StopAll(mb);
            }
            foreach (Transform child in go.transform.children.ToArray()) Deactivate(child.gameObject);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || mb.IsDestroyedInternal || mb.gameObject.IsPrefab) return;
            if (mb.enabled && !mb.enableSent && mb.awoken && mb.gameObject.activeInHierarchy)
            {
                mb.enableSent = true;
                Call(mb, "OnEnable", null, false);
            }
            else if (!mb.enabled && mb.enableSent)
            {
                mb.enableSent = false;
                Call(mb, "OnDisable", null, false);
            }
        }

        // ---- destruction ----

        internal static void Destroy(Object obj)
        {
            if (obj == null) return;
            if (inFrame || loading > 0)
            {
                if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
            }
            else
            {
                DestroyNow(obj);
            }
        }

        internal static void FinishPending()
        {
            while (pendingDestroy.Count > 0)
            {
                Object o = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                DestroyNow(o);
            }
            if (SceneManager.pendingScene != null && loading == 0)
            {
                string name = SceneManager.pendingScene;
                SceneManager.pendingScene = null;
                SceneManager.LoadNow(name);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                if (!go.IsPrefab && go.activeInHierarchy) Deactivate(go);
                DestroyTree(go);
                go.transform.DetachFromParent();
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.enableSent)
                    {
                        mb.enableSent = false;
                        Call(mb, "OnDisable", null, false);
                    }
                    if (mb.awoken) Call(mb, "OnDestroy", null, false);
                    Coroutines.StopAll(mb);
                }
                c.IsDestroyedInternal = true;
                c.gameObject.components.Remove(c);
            }
            else
            {
                obj.IsDestroyedInternal = true;
            }
        }

        private static void DestroyTree(GameObject go)
        {
            if (go.IsDestroyedInternal) return;
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.IsDestroyedInternal)
                {
                    if (mb.awoken && !go.IsPrefab) Call(mb, "OnDestroy", null, false);
                    Coroutines.StopAll(mb);
                }
            }
            foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            foreach (Component c in go.components) c.IsDestroyedInternal = true;
            go.IsDestroyedInternal = true;
            allObjects.Remove(go);
        }
    }
}
