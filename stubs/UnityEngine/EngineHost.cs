// Host API of the engine stand-in (the only addition to the engine's API): paths, frame stepping, app events, reset.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        internal static readonly List<AsyncOperation> s_operations = new List<AsyncOperation>();
        internal static readonly List<Object> s_destroyQueue = new List<Object>();
        internal static string s_dataPath, s_streamingAssetsPath, s_persistentDataPath, s_temporaryCachePath;
        internal static int s_screenWidth = 1280, s_screenHeight = 720;

        static EngineHost()
        {
            string root = Path.Combine(Path.GetTempPath(), "engine-host");
            SetPaths(root, Path.Combine(root, "StreamingAssets"), Path.Combine(root, "persistent"), Path.Combine(root, "Resources"));
        }

        public static string ResourcesPath { get; private set; }
        public static RuntimePlatform Platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static bool QuitRequested { get; internal set; }

        // Layer names for LayerMask.NameToLayer: the built-in ones plus the game's.
        public static readonly Dictionary<string, int> Layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }, { "UIModel", 8 },
        };

        public static event Action<LogType, string> LogReceived;
        // Once per frame after coroutines, with the frame's deltaTime.
        internal static event Action<float> FrameTick;
        // At the end of Reset(), for stand-in state kept elsewhere (caches, scenes).
        internal static event Action Resetting;

        public static void SetPaths(string dataPath, string streamingAssetsPath, string persistentDataPath, string resourcesPath)
        {
            s_dataPath = dataPath;
            s_streamingAssetsPath = streamingAssetsPath;
            s_persistentDataPath = persistentDataPath;
            s_temporaryCachePath = Path.Combine(persistentDataPath, "tmp");
            ResourcesPath = resourcesPath;
            Directory.CreateDirectory(s_temporaryCachePath);
        }

        public static void SetScreenSize(int width, int height)
        {
            s_screenWidth = width;
            s_screenHeight = height;
        }

        public static void SetMousePosition(Vector3 position) => Input.s_mousePosition = position;
        public static void SetMouseButton(int button, bool held) => Set(Input.s_buttons, button, held);
        public static void SetKey(KeyCode key, bool held) => Set(Input.s_keys, key, held);
        public static void SetTouches(params Touch[] touches) => Input.s_touches = touches;

        static void Set<T>(HashSet<T> set, T item, bool on)
        {
            if (on)
            {
                set.Add(item);
            }
            else
            {
                set.Remove(item);
            }
        }

        public static void Step(float deltaTime)
        {
            Time.s_frame++;
            Time.s_delta = deltaTime;
            Time.s_time += deltaTime;
            Time.s_realtime += deltaTime;
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
            {
                if (!mb.m_started && Live(mb))
                {
                    mb.m_started = true;
                    Messages.Send(mb, Msg.Start);
                }
            }
            Pass(Msg.Update);
            foreach (AsyncOperation op in s_operations.ToArray())
            {
                try
                {
                    op.Advance();
                }
                catch (Exception e)
                {
                    Debug.Write(LogType.Exception, e.ToString());
                    op.isDone = true;
                }
            }
            s_operations.RemoveAll(op => op.isDone);
            foreach (Coroutine co in s_coroutines.ToArray())
            {
                co.Tick();
            }
            s_coroutines.RemoveAll(co => co.m_done);
            FrameTick?.Invoke(deltaTime);
            Pass(Msg.LateUpdate);
            // FixedUpdate is sent exactly once per Step, after LateUpdate, with Time.deltaTime
            // unchanged. Unity runs it zero or more times per frame, before Update, and there
            // deltaTime gives the fixed timestep.
            Pass(Msg.FixedUpdate);
            // OnGUI is sent once per Step with no GUI event; Unity calls it several times per
            // frame, once per layout, repaint or input event.
            Pass(Msg.OnGUI);
            while (s_destroyQueue.Count > 0)
            {
                Object[] queue = s_destroyQueue.ToArray();
                s_destroyQueue.Clear();
                foreach (Object o in queue)
                {
                    DestroyNow(o);
                }
            }
            s_behaviours.RemoveAll(mb => mb.destroyed);
            s_objects.RemoveAll(go => go.destroyed);
            Input.s_previousButtons = new HashSet<int>(Input.s_buttons);
        }

        static bool Live(MonoBehaviour mb) => !mb.destroyed && mb.m_enabled && mb.m_awoken && mb.m_go.activeInHierarchy;

        static void Pass(Msg msg)
        {
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
            {
                if (mb.m_started && Live(mb))
                {
                    Messages.Send(mb, msg);
                }
            }
        }

        public static void SendApplicationPause(bool paused) => Broadcast(Msg.OnApplicationPause, paused);
        public static void SendApplicationQuit() => Broadcast(Msg.OnApplicationQuit, null);

        static void Broadcast(Msg msg, object arg)
        {
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
            {
                if (!mb.destroyed && mb.m_awoken && mb.m_go.activeInHierarchy)
                {
                    Messages.Send(mb, msg, arg);
                }
            }
        }

        // Live root objects, those kept by DontDestroyOnLoad included.
        internal static IEnumerable<GameObject> SceneRoots() => s_objects.FindAll(go => !go.destroyed && go.transform.m_parent == null);

        // Destroys at once every scene root not kept by DontDestroyOnLoad (scene unload).
        internal static void UnloadSceneObjects()
        {
            foreach (GameObject go in s_objects.ToArray())
            {
                if (!go.destroyed && go.transform.m_parent == null && !go.dontDestroy)
                {
                    DestroyNow(go);
                }
            }
        }

        public static void Reset()
        {
            foreach (GameObject go in s_objects.ToArray())
            {
                if (!go.destroyed && go.transform.m_parent == null)
                {
                    DestroyNow(go);
                }
            }
            s_objects.Clear();
            s_behaviours.Clear();
            s_coroutines.Clear();
            s_operations.Clear();
            s_destroyQueue.Clear();
            Time.s_frame = 0;
            Time.s_delta = Time.s_time = Time.s_realtime = 0f;
            QuitRequested = false;
            Platform = RuntimePlatform.LinuxPlayer;
            Application.targetFrameRate = -1;
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            SetScreenSize(1280, 720);
            Input.s_mousePosition = Vector3.zero;
            Input.s_buttons.Clear();
            Input.s_previousButtons.Clear();
            Input.s_keys.Clear();
            Input.s_touches = new Touch[0];
            Resetting?.Invoke();
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                DestroyTree(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'.");
            }
            else if (obj is Component c)
            {
                Destroying(c, c.m_go.activeInHierarchy);
                c.destroyed = true;
                c.m_go.m_components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void Destroying(Component c, bool active)
        {
            if (c is Behaviour b && b.m_awoken && !b.destroyed)
            {
                if (b.m_enabled && active)
                {
                    Messages.Send(b, Msg.OnDisable);
                }
                Messages.Send(b, Msg.OnDestroy);
            }
        }

        static void DestroyTree(GameObject root)
        {
            var nodes = new List<GameObject>();
            Gather(root, nodes);
            var active = nodes.ConvertAll(n => n.activeInHierarchy);
            for (int i = 0; i < nodes.Count; i++)
            {
                foreach (Component c in nodes[i].m_components.ToArray())
                {
                    Destroying(c, active[i]);
                }
            }
            foreach (GameObject n in nodes)
            {
                foreach (Component c in n.m_components)
                {
                    c.destroyed = true;
                }
                n.destroyed = true;
            }
            root.transform.m_parent?.m_children.Remove(root.transform);
            root.transform.m_parent = null;
        }

        static void Gather(GameObject go, List<GameObject> nodes)
        {
            nodes.Add(go);
            foreach (Transform child in go.transform.m_children)
            {
                Gather(child.m_go, nodes);
            }
        }

        internal static void RaiseLog(LogType type, string text) => LogReceived?.Invoke(type, text);
    }

    public static class Time
    {
        internal static float s_delta, s_time, s_realtime;
        internal static int s_frame;

        public static float deltaTime => s_delta;
        /// <summary>
        /// This is the same value as deltaTime, since this stub has no time scale.
        /// </summary>
        public static float unscaledDeltaTime => s_delta;
        public static float time => s_time;
        /// <summary>
        /// This advances only by Step's deltaTime, not by wall-clock time as in Unity, so it stands
        /// still between steps.
        /// </summary>
        public static float realtimeSinceStartup => s_realtime;
        public static int frameCount => s_frame;
    }
}
