// Stand-in only (no Unity counterpart): the Player's and tests' way to drive input actions and on-screen joysticks.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.InputSystem
{
    public static class InputDriver
    {
        /// <summary>Sets a button action to pressed (value 1). Returns how many enabled actions matched.</summary>
        public static int Press(string actionName) => SetValue(actionName, new Vector2(1, 0));

        /// <summary>Sets a button action to released (value 0). Returns how many enabled actions matched.</summary>
        public static int Release(string actionName) => SetValue(actionName, Vector2.zero);

        public static int SetValue(string actionName, float value) => SetValue(actionName, new Vector2(value, 0));

        /// <summary>
        /// Gives the value to every enabled action named actionName, or "map/action"
        /// (case-insensitive). Returns how many matched.
        /// </summary>
        public static int SetValue(string actionName, Vector2 value)
        {
            List<InputAction> found = InputAction.live.FindAll(a => a.Matches(actionName));
            foreach (InputAction action in found) action.SetValue(value);
            return found.Count;
        }

        /// <summary>
        /// Holds the joystick's pointer at offsetPixels from its centre (pointer down, then drag);
        /// a zero offset lets go (pointer up), which returns the stick to zero.
        /// </summary>
        public static void Drag(Joystick joystick, Vector2 offsetPixels)
        {
            PointerEventData eventData = new PointerEventData(EventSystem.current) { position = joystick.ScreenCenter + offsetPixels };
            if (offsetPixels == Vector2.zero) joystick.OnPointerUp(eventData);
            else joystick.OnPointerDown(eventData);
        }
    }
}
