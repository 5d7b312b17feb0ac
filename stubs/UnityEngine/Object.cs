// Stand-in for the engine's Object base class (lifetime, fake null, Instantiate) and its small attributes/enums.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        string m_name = "";
        internal bool destroyed;
        // Set on assets (Resources/AssetBundle): they are not in the scene and refuse Destroy.
        internal bool isAsset;

        public virtual string name
        {
            get => m_name;
            set => m_name = value;
        }

        public HideFlags hideFlags { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        public override string ToString() => $"{name} ({GetType().FullName})";

        internal bool IsAssetObject => isAsset || (this is Component c && c.m_go != null && c.m_go.isAsset);

        public static void Destroy(Object obj)
        {
            if (obj != null && !RefuseAsset(obj))
            {
                EngineHost.s_destroyQueue.Add(obj);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj != null && !RefuseAsset(obj))
            {
                EngineHost.DestroyNow(obj);
            }
        }

        static bool RefuseAsset(Object obj)
        {
            if (!obj.IsAssetObject)
            {
                return false;
            }
            Debug.LogError("Destroying assets is not permitted to avoid data loss.");
            return true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // A target below the root marks its whole root here, whereas Unity logs a warning that
            // DontDestroyOnLoad only works for root GameObjects.
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                go.transform.root.gameObject.dontDestroy = true;
            }
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        public static Object Instantiate(Object original)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                // Objects that are neither GameObjects nor components get a shallow memberwise
                // copy, so their reference fields stay shared with the original; Unity copies such
                // objects through serialization.
                Object copy = (Object)original.MemberwiseClone();
                copy.isAsset = false;
                copy.m_name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(srcGo, null, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component sc && !(sc is Transform))
                {
                    CopyFields(sc, (Component)pair.Value, map);
                }
            }
            clone.name = srcGo.name + "(Clone)";
            clone.transform.localPosition = srcGo.transform.position;
            clone.transform.localRotation = srcGo.transform.rotation;
            if (clone.activeSelf)
            {
                GameObject.SetTreeActive(clone, true);
            }
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, false);
            map[src] = go;
            map[src.transform] = go.transform;
            go.tag = src.tag;
            go.layer = src.layer;
            go.hideFlags = src.hideFlags;
            go.m_active = src.m_active;
            Transform t = go.transform, st = src.transform;
            t.m_parent = parent;
            parent?.m_children.Add(t);
            t.m_localPosition = st.m_localPosition;
            t.m_localRotation = st.m_localRotation;
            t.m_localScale = st.m_localScale;
            foreach (Component c in src.m_components)
            {
                if (!(c is Transform))
                {
                    map[c] = go.Attach(c.GetType());
                }
            }
            foreach (Transform child in st.m_children)
            {
                CloneTree(child.gameObject, t, map);
            }
            return go;
        }

        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // Engine components copy all their state; scripts copy what the engine would serialise.
        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            bool engine = src.GetType().Assembly == typeof(Object).Assembly;
            for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (engine)
                    {
                        object v = f.GetValue(src);
                        f.SetValue(dst, v is Object o && map.TryGetValue(o, out Object m) ? m : v);
                    }
                    else if (Serialized(f))
                    {
                        f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
                    }
                }
            }
            if (src is Behaviour b)
            {
                ((Behaviour)dst).m_enabled = b.m_enabled;
            }
            dst.OnCloned(src);
        }

        static bool Serialized(FieldInfo f) =>
            !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && SerializableType(f.FieldType);

        static bool SerializableType(Type t)
        {
            // Any value type counts here, and arrays or lists nest to any depth, whereas Unity's
            // serializer skips structs without [Serializable] and does not serialize nested
            // collections.
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return SerializableType(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return SerializableType(t.GetGenericArguments()[0]);
            }
            return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly;
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                // A null stays null, even for a field typed as a [Serializable] class, which
                // Unity's serializer would fill with a new instance.
                case null:
                case string:
                case ValueType:
                    return v;
                case Object o:
                    return map.TryGetValue(o, out Object m) ? m : o;
                case Array a:
                    Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++)
                    {
                        na.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                    }
                    return na;
                case IList l when v.GetType().IsGenericType:
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object e in l)
                    {
                        nl.Add(CopyValue(e, map, depth));
                    }
                    return nl;
            }
            if (depth >= 10)
            {
                return null;
            }
            object n = RuntimeHelpers.GetUninitializedObject(v.GetType());
            for (Type t = v.GetType(); t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (Serialized(f))
                    {
                        f.SetValue(n, CopyValue(f.GetValue(v), map, depth + 1));
                    }
                }
            }
            return n;
        }
    }

    // Base of engine-owned handles such as AnimationState.
    public class TrackedReference
    {
        public static bool operator ==(TrackedReference a, TrackedReference b) => ReferenceEquals(a, b);
        public static bool operator !=(TrackedReference a, TrackedReference b) => !ReferenceEquals(a, b);
        public static implicit operator bool(TrackedReference r) => (object)r != null;
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
    }

    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideAndDontSave = 61,
    }

    public enum Space
    {
        Self = 1,
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;

        /// <summary>
        /// Only the single-type form exists here; Unity also takes two or three required types.
        /// </summary>
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
