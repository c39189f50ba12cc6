// Stand-in for the Unity engine (UnityEngine): serializer-style field initialisation and Instantiate's deep clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Serialization
    {
        private const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>Project scripts (global namespace or SolveTec) follow the serializer's field rules; stand-in
        /// engine and plugin types have their whole state copied, as the native engine state would be.</summary>
        private static bool IsScriptType(Type t)
        {
            return t.Namespace == null || t.Namespace == "SolveTec" || t.Namespace.StartsWith("SolveTec.", StringComparison.Ordinal);
        }

        private static bool IsCoreBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(RectTransform);
        }

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsPointer || t.IsGenericTypeDefinition) return false;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElementType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsElementType(t.GetGenericArguments()[0]);
            if (t.Namespace != null && t.Namespace.StartsWith("System", StringComparison.Ordinal)) return false;
            if (t.IsValueType) return t.Namespace == "UnityEngine" || (t.Attributes & TypeAttributes.Serializable) != 0;
            if (t.IsAbstract) return false;
            if ((t.Attributes & TypeAttributes.Serializable) != 0) return true;
            return false;
        }

        private static bool IsElementType(Type e)
        {
            return !e.IsArray && !(e.IsGenericType && e.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializableType(e);
        }

        private static bool IsSerializedField(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) return false;
            return IsSerializableType(f.FieldType);
        }

        private static object NewInstance(Type t)
        {
            try
            {
                return Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException)
            {
                return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            }
        }

        /// <summary>Leaves serialized fields as the serializer would: strings, arrays, lists and [Serializable]
        /// class values are never null.</summary>
        internal static void InitFields(object obj) { InitFields(obj, 0); }

        private static void InitFields(object obj, int depth)
        {
            for (Type t = obj.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                if (IsCoreBase(t)) continue;
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (!IsSerializedField(f) || f.GetValue(obj) != null) continue;
                    Type ft = f.FieldType;
                    if (ft.IsValueType || typeof(Object).IsAssignableFrom(ft)) continue;
                    object value = null;
                    if (ft == typeof(string)) value = "";
                    else if (ft.IsArray) value = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ft.IsGenericType) value = Activator.CreateInstance(ft);
                    else if (depth < 7)
                    {
                        value = NewInstance(ft);
                        InitFields(value, depth + 1);
                    }
                    if (value != null) f.SetValue(obj, value);
                }
            }
        }

        /// <summary>Clones a GameObject hierarchy.</summary>
        internal static Object Instantiate(Object original, Transform parent, bool setPos, Vector3 pos, Quaternion rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject srcRoot = (GameObject)original;
            GameObject root = CreateShell(srcRoot, null, map);
            foreach (var pair in new List<KeyValuePair<Object, Object>>(map))
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map, 0);
            Transform rt = root.transform;
            if (!ReferenceEquals(parent, null)) rt.SetParent(parent, false);
            if (setPos)
            {
                rt.position = pos;
                rt.rotation = rot;
            }
            else if (ReferenceEquals(parent, null))
            {
                rt.position = srcRoot.transform.position;
                rt.rotation = srcRoot.transform.rotation;
            }
            root.name = srcRoot.name + "(Clone)";
            root.SetActive(srcRoot.activeSelf);
            return root;
        }

        private static GameObject CreateShell(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.name);
            go.tag = src.tag;
            go.layer = src.layer;
            go.SetActiveRaw(!ReferenceEquals(parent, null) && src.activeSelf); // the root stays inactive until assembled
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.CopyFrom(src.transform);
            if (!ReferenceEquals(parent, null)) go.transform.SetParent(parent, false);
            foreach (Component c in src.components)
            {
                if (c is Transform || c.IsDestroyedInternal) continue;
                Component cc = (Component)NewInstance(c.GetType());
                cc.go = go;
                go.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in src.transform.children.ToArray()) CreateShell(child.gameObject, go.transform, map);
            return go;
        }

        private static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(Behaviour)) { ((Behaviour)dst).enabled = ((Behaviour)src).enabled; continue; }
                if (IsCoreBase(t)) continue;
                bool script = IsScriptType(t);
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (f.IsLiteral || f.IsNotSerialized || (script && !IsSerializedField(f))) continue;
                    f.SetValue(dst, CloneValue(f.GetValue(src), map, depth));
                }
            }
        }

        private static object CloneValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            Type t = v.GetType();
            // A struct is copied field by field, but lists or class objects inside it stay shared
            // with the original, whereas Unity's serializer gives the clone its own copies of a
            // serializable struct's lists and class fields.
            if (t.IsPrimitive || t.IsEnum || t.IsValueType || v is string) return v;
            if (v is Array a)
            {
                Array n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(CloneValue(a.GetValue(i), map, depth), i);
                return n;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList n = (IList)Activator.CreateInstance(t);
                foreach (object x in (IList)v) n.Add(CloneValue(x, map, depth));
                return n;
            }
            if (t.IsGenericType && t.Namespace == "System.Collections.Generic") return Activator.CreateInstance(t);
            if (depth < 10 && IsSerializableType(t))
            {
                object n = NewInstance(t);
                CopyFields(v, n, map, depth + 1);
                return n;
            }
            return v;
        }
    }
}
