// Stand-in for the engine's Component, Behaviour and MonoBehaviour, with script messages found by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_go;

        public GameObject gameObject => m_go;
        public Transform transform => m_go.transform;

        public override string name
        {
            get => m_go.name;
            set => m_go.name = value;
        }

        public string tag
        {
            get => m_go.tag;
            set => m_go.tag = value;
        }

        public T GetComponent<T>() => m_go.GetComponent<T>();
        public Component GetComponent(Type type) => m_go.GetComponent(type);
        public T GetComponentInChildren<T>() => m_go.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_go.GetComponentsInChildren<T>(includeInactive);

        // Called on a component made by Instantiate after its fields were copied from the original.
        internal virtual void OnCloned(Component original) { }
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;
        internal bool m_awoken;

        public bool enabled
        {
            get => m_enabled;
            set
            {
                if (m_enabled == value)
                {
                    return;
                }
                m_enabled = value;
                if (m_awoken && !destroyed && m_go.activeInHierarchy)
                {
                    Messages.Send(this, value ? Msg.OnEnable : Msg.OnDisable);
                }
            }
        }

        internal void Activate()
        {
            if (!m_awoken)
            {
                m_awoken = true;
                Messages.Send(this, Msg.Awake);
            }
            if (m_enabled && !destroyed && m_go.activeInHierarchy)
            {
                Messages.Send(this, Msg.OnEnable);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine(this, routine);
            EngineHost.s_coroutines.Add(co);
            co.Run();
            return co;
        }
    }

    internal enum Msg
    {
        Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnGUI, OnDisable, OnDestroy,
        OnApplicationPause, OnApplicationQuit,
    }

    internal static class Messages
    {
        static readonly Dictionary<Type, MethodInfo[]> s_cache = new Dictionary<Type, MethodInfo[]>();
        static readonly string[] s_names = Enum.GetNames(typeof(Msg));

        internal static void Send(Behaviour b, Msg m, object arg = null)
        {
            MethodInfo mi = Methods(b.GetType())[(int)m];
            if (mi == null)
            {
                return;
            }
            try
            {
                // A message method that returns IEnumerator is only invoked here and its result is
                // dropped; Unity runs such a Start as a coroutine.
                mi.Invoke(b, mi.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.Write(LogType.Exception, e.InnerException.ToString());
            }
        }

        static MethodInfo[] Methods(Type type)
        {
            if (s_cache.TryGetValue(type, out MethodInfo[] found))
            {
                return found;
            }
            var res = new MethodInfo[s_names.Length];
            for (int i = 0; i < s_names.Length; i++)
            {
                for (Type t = type; res[i] == null && t != typeof(Behaviour) && t != null; t = t.BaseType)
                {
                    foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        ParameterInfo[] ps = mi.GetParameters();
                        if (mi.Name == s_names[i] && (ps.Length == 0 || (ps.Length == 1 && ps[0].ParameterType == typeof(bool))))
                        {
                            res[i] = mi;
                            break;
                        }
                    }
                }
            }
            s_cache[type] = res;
            return res;
        }
    }
}
