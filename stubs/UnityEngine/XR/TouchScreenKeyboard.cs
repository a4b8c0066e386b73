// Stand-in for UnityEngine.TouchScreenKeyboard: the system on-screen keyboard, shown only on Android (Application.platform); nothing is drawn.
namespace UnityEngine
{
    public enum TouchScreenKeyboardType { Default }

    public class TouchScreenKeyboard
    {
        private static TouchScreenKeyboard current;
        static TouchScreenKeyboard() { Engine.Resetting += () => { current = null; hideInput = false; }; }

        /// <summary>Hides the keyboard's own text line above it.</summary>
        public static bool hideInput { get; set; }
        public static bool visible => current != null && current.active;

        private bool active;

        /// <summary>Opens a keyboard in place of the one open before.</summary>
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default)
        {
            if (current != null) current.active = false;
            current = new TouchScreenKeyboard { active = Application.platform == RuntimePlatform.Android };
            return current;
        }
    }
}
