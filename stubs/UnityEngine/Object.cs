// Stand-in for the Unity engine (UnityEngine): Object with Unity null semantics, Instantiate, Destroy and Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private string _name = "";
        internal bool IsDestroyedInternal;

        public string name
        {
            get
            {
                Component c = this as Component;
                if (!ReferenceEquals(c, null) && !ReferenceEquals(c.go, null)) return c.go.name;
                return _name;
            }
            set
            {
                Component c = this as Component;
                if (!ReferenceEquals(c, null) && !ReferenceEquals(c.go, null)) c.go.name = value;
                else _name = value;
            }
        }

        private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.IsDestroyedInternal; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override bool Equals(object other) { return other is Object o ? this == o : (other == null && IsNull(this)); }

        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        public override string ToString() { return IsNull(this) ? "null" : name + " (" + GetType().FullName + ")"; }

        // Instantiate: the clone is built by Serialization.Clone; position/rotation/parent are applied to its root.
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Serialization.Instantiate(original, parent, false, default(Vector3), default(Quaternion)); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Serialization.Instantiate(original, null, true, position, rotation); }

        /// <summary>Marks the object for destruction at the end of the frame (at once when called outside a frame).</summary>
        public static void Destroy(Object obj) { Host.Destroy(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (ReferenceEquals(go, null) && target is Component c) go = c.go;
            if (IsNull(go)) return;
            // A child's call marks its root here, while Unity warns that DontDestroyOnLoad works
            // only for root GameObjects.
            go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (T t in FindObjectsOfType<T>()) return t;
            return null;
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in FindObjectsOfType(type, false)) return o;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType<T>(false); }

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in FindObjectsOfType(typeof(T), includeInactive)) list.Add((T)o);
            return list.ToArray();
        }

        public static Object[] FindObjectsOfType(Type type, bool includeInactive)
        {
            List<Object> list = new List<Object>();
            foreach (GameObject go in Host.SceneObjects())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) list.Add(go);
                foreach (Component c in go.components)
                    if (type.IsInstanceOfType(c) && !c.IsDestroyedInternal) list.Add(c);
            }
            return list.ToArray();
        }
    }
}
