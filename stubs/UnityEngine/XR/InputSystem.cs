// Stand-in for Unity's Input System package: InputAction (+ CallbackContext), InputActionProperty, InputActionReference, InputActionMap, InputActionAsset, InputSystemUIInputModule, the Haptics namespace.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// An action holds the value the Player gives it (InputDriver). Only while enabled does it raise
    /// started/performed when its value leaves zero, performed when it changes, canceled when it
    /// returns to zero; a disabled action reads as zero.
    /// </summary>
    [Serializable]
    public class InputAction
    {
        /// <summary>The enabled actions, where InputDriver looks them up by name.</summary>
        internal static readonly List<InputAction> live = new List<InputAction>();
        static InputAction() { Engine.Resetting += live.Clear; }

        [SerializeField] private string m_Name;
        private Vector2 m_Value;

        public event Action<CallbackContext> started, performed, canceled;

        public InputAction(string name = null) { m_Name = name; }

        public string name => m_Name;
        public InputActionMap actionMap { get; internal set; }
        public bool enabled => live.Contains(this);

        public void Enable()
        {
            if (live.Contains(this)) return;
            m_Value = Vector2.zero;
            live.Add(this);
        }

        /// <summary>Disabling an action in progress cancels it, as Unity does.</summary>
        public void Disable()
        {
            if (!live.Remove(this)) return;
            if (m_Value != Vector2.zero) { m_Value = Vector2.zero; canceled?.Invoke(new CallbackContext(this)); }
        }

        /// <summary>A float reads the x part (1 while a button is pressed), a Vector2 both parts.</summary>
        public T ReadValue<T>() where T : struct
        {
            Vector2 v = enabled ? m_Value : Vector2.zero;
            if (typeof(T) == typeof(float)) return (T)(object)v.x;
            if (typeof(T) == typeof(Vector2)) return (T)(object)v;
            throw new InvalidOperationException("Cannot read value of type " + typeof(T).Name + " from action '" + m_Name + "'");
        }

        internal void SetValue(Vector2 value)
        {
            Vector2 old = m_Value;
            m_Value = value;
            if (value == Vector2.zero)
            {
                if (old != Vector2.zero) Raise(canceled);
                return;
            }
            if (old == Vector2.zero) Raise(started);
            if (old != value) Raise(performed);
        }

        /// <summary>As Unity's input system: a callback's exception is logged and the other callbacks still run.</summary>
        private void Raise(Action<CallbackContext> callbacks)
        {
            if (callbacks == null) return;
            foreach (Action<CallbackContext> call in callbacks.GetInvocationList())
                try { call(new CallbackContext(this)); } catch (Exception e) { Debug.LogException(e); }
        }

        internal bool Matches(string actionName) =>
            string.Equals(m_Name, actionName, StringComparison.OrdinalIgnoreCase) ||
            actionMap != null && string.Equals(actionMap.name + "/" + m_Name, actionName, StringComparison.OrdinalIgnoreCase);

        public override string ToString() => actionMap != null ? actionMap.name + "/" + m_Name : m_Name;

        public struct CallbackContext
        {
            internal CallbackContext(InputAction action) { this.action = action; }
            public InputAction action { get; }
            public T ReadValue<T>() where T : struct => action.ReadValue<T>();
        }
    }

    /// <summary>An action given through a reference (asset), as the scenes give them.</summary>
    [Serializable]
    public struct InputActionProperty
    {
        [SerializeField] private InputActionReference m_Reference;

        public InputActionProperty(InputActionReference reference) { m_Reference = reference; }

        public InputAction action => m_Reference != null ? m_Reference.action : null;
    }

    /// <summary>(A ScriptableObject in Unity; the core has none, so a plain Object.)</summary>
    public class InputActionReference : Object
    {
        [SerializeField] private InputAction m_Action;
        public InputAction action => m_Action;
        public void Set(InputAction action) { m_Action = action; name = action != null ? action.ToString() : null; }
        public static InputActionReference Create(InputAction action)
        {
            InputActionReference reference = new InputActionReference();
            reference.Set(action);
            return reference;
        }
    }

    /// <summary>Lives in an asset, so Instantiate shares it (not [Serializable] here).</summary>
    public sealed class InputActionMap
    {
        [SerializeField] private string m_Name;
        [SerializeField] private List<InputAction> m_Actions = new List<InputAction>();

        public InputActionMap(string name = null) { m_Name = name; }

        public string name => m_Name;

        /// <summary>Case-insensitive, null when missing.</summary>
        public InputAction FindAction(string actionNameOrId) =>
            m_Actions.Find(a => string.Equals(a.name, actionNameOrId, StringComparison.OrdinalIgnoreCase));

        /// <summary>(An extension method in Unity's InputActionSetupExtensions.)</summary>
        public InputAction AddAction(string name)
        {
            InputAction action = new InputAction(name) { actionMap = this };
            m_Actions.Add(action);
            return action;
        }
    }

    /// <summary>(A ScriptableObject in Unity; the core has none, so a plain Object.)</summary>
    public class InputActionAsset : Object
    {
        [SerializeField] private List<InputActionMap> m_ActionMaps = new List<InputActionMap>();

        /// <summary>Case-insensitive, null when missing.</summary>
        public InputActionMap FindActionMap(string nameOrId) =>
            m_ActionMaps.Find(m => string.Equals(m.name, nameOrId, StringComparison.OrdinalIgnoreCase));

        /// <summary>(An extension method in Unity's InputActionSetupExtensions.)</summary>
        public InputActionMap AddActionMap(string name)
        {
            InputActionMap map = new InputActionMap(name);
            m_ActionMaps.Add(map);
            return map;
        }
    }
}

namespace UnityEngine.InputSystem.UI
{
    /// <summary>The desktop UI input module; the Player's clicks do the pointing.</summary>
    public class InputSystemUIInputModule : UnityEngine.EventSystems.BaseInputModule { }
}

namespace UnityEngine.InputSystem.Haptics
{
    /// <summary>The callers only import this namespace.</summary>
    public interface IHaptics { }
}
