// Stand-in for the Unity engine (UnityEngine): GameObject with components, active state and tags.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private readonly RectTransform _transform;
        private bool _activeSelf = true;
        internal bool isPrefab;
        internal bool dontDestroyOnLoad;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            _transform = new RectTransform();
            _transform.go = this;
            components.Add(_transform);
            Host.allObjects.Add(this);
        }

        public Transform transform { get { return _transform; } }

        public int layer { get; set; }

        public string tag { get; set; } = "Untagged";

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return _activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (IsDestroyedInternal) return false;
                Transform p = _transform.parent;
                return _activeSelf && (ReferenceEquals(p, null) || p.gameObject.activeInHierarchy);
            }
        }

        /// <summary>True when the root of this hierarchy was made a prefab asset by the host.</summary>
        internal bool IsPrefab { get { return _transform.root.gameObject.isPrefab; } }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            Host.ActiveChanged(this, was);
        }

        /// <summary>Sets activeSelf without messages (used while a clone is being assembled).</summary>
        internal void SetActiveRaw(bool value) { _activeSelf = value; }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws a
        /// UnityException for an unknown tag.
        /// </summary>
        public static GameObject FindWithTag(string tag)
        {
            foreach (GameObject go in Host.SceneObjects())
                if (go.tag == tag && go.activeInHierarchy) return go;
            return null;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!rc.m_Type0.IsAbstract && GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            Serialization.InitFields(c);
            components.Add(c);
            if (!IsPrefab && activeInHierarchy) Host.ActivateComponent(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t && !c.IsDestroyedInternal) return t;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.IsDestroyedInternal) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components) if (c is T t && !c.IsDestroyedInternal) list.Add(t);
            return list.ToArray();
        }

        /// <summary>
        /// This also returns components found on inactive parents, while Unity's
        /// GetComponentInParent without an argument returns only components on active GameObjects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = _transform; !ReferenceEquals(t, null); t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents<T>());
            foreach (Transform child in go._transform.children.ToArray()) Collect(child.gameObject, includeInactive, list);
        }
    }
}
