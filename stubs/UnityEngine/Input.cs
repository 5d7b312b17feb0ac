// Stand-in for the engine's Input: state set by the host (EngineHost.Set*), no input by default.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        internal static Vector3 s_mousePosition;
        internal static HashSet<int> s_buttons = new HashSet<int>(), s_previousButtons = new HashSet<int>();
        internal static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>();
        internal static Touch[] s_touches = new Touch[0];

        public static bool anyKey => s_keys.Count > 0 || s_buttons.Count > 0;
        public static Vector3 mousePosition => s_mousePosition;
        public static int touchCount => s_touches.Length;
        public static Touch GetTouch(int index) => s_touches[index];
        public static bool GetMouseButton(int button) => s_buttons.Contains(button);
        public static bool GetMouseButtonDown(int button) => s_buttons.Contains(button) && !s_previousButtons.Contains(button);
        public static bool GetMouseButtonUp(int button) => !s_buttons.Contains(button) && s_previousButtons.Contains(button);
        /// <summary>
        /// Keys set by the host are only held or released; unlike Unity, no key-down or key-up
        /// edges are tracked for the keyboard.
        /// </summary>
        public static bool GetKey(KeyCode key) => s_keys.Contains(key);
    }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4,
    }

    public enum KeyCode
    {
        None = 0,
        A = 97,
        D = 100,
        S = 115,
        W = 119,
    }
}
