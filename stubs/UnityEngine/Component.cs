// Stand-in for the Unity engine (UnityEngine): Component, Behaviour, MonoBehaviour and ScriptableObject.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken;

        public GameObject gameObject { get { return go; } }

        public Transform transform { get { return go.transform; } }

        /// <summary>
        /// Read-only here. In Unity, Component.tag can also be set, and setting it sets the
        /// GameObject's tag.
        /// </summary>
        public string tag { get { return go.tag; } }

        public bool CompareTag(string tag) { return go.tag == tag; }

        public T GetComponent<T>() { return go.GetComponent<T>(); }

        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }

        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(false); }

        /// <summary>Called once when the component first becomes active in the scene (engine components only).</summary>
        internal virtual void EngineAwake() { }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;
        internal bool enableSent;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                Host.EnabledChanged(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine); }

        public void StopAllCoroutines() { Coroutines.StopAll(this); }

        /// <summary>Calls the named method after the given scaled delay.</summary>
        public void Invoke(string methodName, float time) { Coroutines.AddInvoke(this, methodName, time); }

        public static void print(object message) { Debug.Log(message); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            T so = (T)Activator.CreateInstance(typeof(T), true);
            so.name = "";
            Serialization.InitFields(so);
            return so;
        }
    }
}
