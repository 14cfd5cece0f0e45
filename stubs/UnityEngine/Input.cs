// Stand-in for the engine's Input: written from the game's calls. All state is set by the host
// through EngineHost (SetMousePosition, SetMouseButton, SetKey, SetTouches, SetAxis); a button or key
// reads as Down/Up during the one frame after it changed. As on a touch screen, the first finger also
// works the mouse: its position is the mouse position, and while it is down so is mouse button 0.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled,
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        KeypadMinus = 269,
        KeypadPlus = 270,
    }

    public struct Touch
    {
        // For the host (EngineHost.SetTouches).
        public Touch(int fingerId, Vector2 position, Vector2 deltaPosition, TouchPhase phase)
        {
            this.fingerId = fingerId;
            this.position = position;
            this.deltaPosition = deltaPosition;
            this.phase = phase;
        }

        public int fingerId { get; }

        public Vector2 position { get; }

        public Vector2 deltaPosition { get; }

        public TouchPhase phase { get; }
    }

    public static class Input
    {
        internal static Vector3 mouse;
        internal static readonly HashSet<int> buttons = new HashSet<int>(), keys = new HashSet<int>();
        static readonly HashSet<int> heldButtons = new HashSet<int>(), prevButtons = new HashSet<int>(), prevKeys = new HashSet<int>();
        static readonly HashSet<int> buttonsDown = new HashSet<int>(), buttonsUp = new HashSet<int>();
        static readonly HashSet<int> keysDown = new HashSet<int>(), keysUp = new HashSet<int>();
        internal static Touch[] touchList = new Touch[0];
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get { return mouse; } }

        public static int touchCount { get { return touchList.Length; } }

        public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }

        public static Touch GetTouch(int index) { return touchList[index]; }

        public static bool GetMouseButton(int button) { return heldButtons.Contains(button); }

        public static bool GetMouseButtonDown(int button) { return buttonsDown.Contains(button); }

        public static bool GetMouseButtonUp(int button) { return buttonsUp.Contains(button); }

        public static bool GetKey(KeyCode key) { return keys.Contains((int)key); }

        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains((int)key); }

        public static float GetAxis(string axisName)
        {
            float v;
            return axes.TryGetValue(axisName, out v) ? v : 0f;
        }

        public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }

        // Compares the held buttons and keys with the previous frame's.
        internal static void BeginFrame()
        {
            heldButtons.Clear();
            heldButtons.UnionWith(buttons);
            if (touchList.Length > 0)
            {
                mouse = touchList[0].position;
                if (touchList[0].phase != TouchPhase.Ended && touchList[0].phase != TouchPhase.Canceled)
                    heldButtons.Add(0);
            }
            Edges(heldButtons, prevButtons, buttonsDown, buttonsUp);
            Edges(keys, prevKeys, keysDown, keysUp);
        }

        static void Edges(HashSet<int> now, HashSet<int> prev, HashSet<int> down, HashSet<int> up)
        {
            down.Clear();
            up.Clear();
            foreach (int k in now) if (!prev.Contains(k)) down.Add(k);
            foreach (int k in prev) if (!now.Contains(k)) up.Add(k);
            prev.Clear();
            prev.UnionWith(now);
        }

        internal static void Reset()
        {
            mouse = Vector3.zero;
            foreach (HashSet<int> s in new[] { buttons, heldButtons, keys, prevButtons, prevKeys, buttonsDown, buttonsUp, keysDown, keysUp }) s.Clear();
            touchList = new Touch[0];
            axes.Clear();
        }
    }
}
