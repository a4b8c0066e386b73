// Stand-in for UnityEngine.Input (legacy input manager): holds what the Player's typed commands set for the frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, KeypadEnter = 271, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2
    }
    public struct Touch
    {
        public int fingerId;
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), held = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        /// <summary>No typed command makes a touch, so the list stays empty.</summary>
        static readonly List<Touch> touchList = new List<Touch>();
        static bool fixedStepRan;

        static Input()
        {
            // A pressed key is held until a fixed step has run, since scripts read it in FixedUpdate too.
            Engine.FixedStepped += () => fixedStepRan = true;
            Engine.FrameEnded += () =>
            {
                up.Clear();
                down.Clear();
                if (!fixedStepRan) return;
                fixedStepRan = false;
                foreach (KeyCode k in held) up.Add(k);
                held.Clear();
            };
            Engine.Resetting += () => { down.Clear(); held.Clear(); up.Clear(); axes.Clear(); fixedStepRan = false; };
        }

        /// <summary>Stand-in: the key goes down for one frame (GetKeyDown), is held through the first fixed step, then up.</summary>
        public static void SetKey(KeyCode key) { down.Add(key); held.Add(key); }
        /// <summary>Stand-in: the mouse button is pressed for one frame at the screen point.</summary>
        public static void SetMouse(int button, Vector3 position) { mousePosition = position; SetKey(KeyCode.Mouse0 + button); }
        /// <summary>Stand-in: the axis keeps this value until set again.</summary>
        public static void SetAxis(string name, float value) => axes[name] = value;

        public static Vector3 mousePosition { get; private set; }
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;
        public static int touchCount => touchList.Count;
        public static Touch GetTouch(int index) => touchList[index];
    }
}
