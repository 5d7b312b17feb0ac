// Stand-in for the engine's GameObject: components, activation, tags, lookup.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_active = true;
        internal bool dontDestroy;
        readonly Transform m_transform;

        public GameObject() : this("New Game Object", false) { }
        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            m_transform = (Transform)Attach(typeof(Transform));
            if (!asset)
            {
                EngineHost.s_objects.Add(this);
            }
        }

        // An object outside the scene (a loaded prefab): no messages, not found, never ticked.
        internal static GameObject CreateAsset(string name) => new GameObject(name, true);

        public Transform transform => m_transform;
        /// <summary>
        /// Any string is accepted here; Unity throws when a tag that is not defined is assigned.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is accepted here; Unity logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf => m_active;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_transform; t != null; t = t.m_parent)
                {
                    if (!t.m_go.m_active)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_active == value)
            {
                return;
            }
            bool before = activeInHierarchy;
            m_active = value;
            if (before != activeInHierarchy)
            {
                SetTreeActive(this, !before);
            }
        }

        // Sends Awake/OnEnable or OnDisable down the tree after its activeInHierarchy flipped.
        internal static void SetTreeActive(GameObject go, bool on)
        {
            if (go.isAsset)
            {
                return;
            }
            foreach (Component c in go.m_components.ToArray())
            {
                if (c is Behaviour b && !b.destroyed)
                {
                    if (on)
                    {
                        b.Activate();
                    }
                    else if (b.m_enabled && b.m_awoken)
                    {
                        Messages.Send(b, Msg.OnDisable);
                    }
                }
            }
            foreach (Transform child in go.m_transform.m_children.ToArray())
            {
                if (child.m_go.m_active)
                {
                    SetTreeActive(child.m_go, on);
                }
            }
        }

        internal Component Attach(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_go = this;
            m_components.Add(c);
            if (c is MonoBehaviour mb && !isAsset)
            {
                EngineHost.s_behaviours.Add(mb);
            }
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (rc.m_Type0 != null && GetComponent(rc.m_Type0) == null)
                {
                    AddComponent(rc.m_Type0);
                }
            }
            Component c = Attach(componentType);
            if (c is Behaviour b && !isAsset && activeInHierarchy)
            {
                b.Activate();
            }
            return c;
        }

        public T GetComponent<T>() => GetComponent(typeof(T)) is T t ? t : default;

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return default;
            }
            var list = new List<T>();
            Collect(this, list, includeInactive, true);
            return list.Count > 0 ? list[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            if (includeInactive || activeInHierarchy)
            {
                Collect(this, list, includeInactive, false);
            }
            return list.ToArray();
        }

        static bool Collect<T>(GameObject go, List<T> list, bool includeInactive, bool firstOnly)
        {
            foreach (Component c in go.m_components)
            {
                if (c is T t)
                {
                    list.Add(t);
                    if (firstOnly)
                    {
                        return true;
                    }
                }
            }
            foreach (Transform child in go.m_transform.m_children)
            {
                if ((includeInactive || child.m_go.m_active) && Collect(child.m_go, list, includeInactive, firstOnly))
                {
                    return true;
                }
            }
            return false;
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in EngineHost.s_objects)
            {
                // Names are compared whole; Unity treats a name that contains '/' as a path down
                // the hierarchy.
                if (!go.destroyed && go.name == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in EngineHost.s_objects)
            {
                if (!go.destroyed && go.tag == tag && go.activeInHierarchy)
                {
                    return go;
                }
            }
            // A tag that is not defined just gives null here; Unity throws for a tag missing from
            // the tag manager.
            return null;
        }
    }
}
