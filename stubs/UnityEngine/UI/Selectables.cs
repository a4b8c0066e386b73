// Stand-in for Unity's UnityEngine.UI controls: Selectable, Button, Toggle, Slider, InputField, Dropdown; value changes raise onValueChanged.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public Graphic targetGraphic;
        public bool interactable { get; set; } = true;
        public Image image { get { return targetGraphic as Image; } }

        // As in Unity, a control without a target graphic takes the one on its own object.
        protected virtual void Awake() { if (targetGraphic == null) targetGraphic = GetComponent<Graphic>(); }

        public virtual bool IsInteractable() { return interactable; }

        public virtual void Select()
        {
            EventSystem es = EventSystem.current;
            if (es != null) es.SetSelectedGameObject(gameObject);
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public UnityEvent onClick = new UnityEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable()) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        bool m_IsOn;

        public bool isOn
        {
            get { return m_IsOn; }
            set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable()) isOn = !isOn;
        }
    }

    // The range is set in the editor, unknown here, so the value is kept as set.
    public class Slider : Selectable
    {
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();
        float m_Value;

        public float value
        {
            get { return m_Value; }
            set { if (m_Value == value) return; m_Value = value; onValueChanged.Invoke(value); }
        }
    }

    public class InputField : TextInput { }

    /// <summary>Stand-in only: the text field that InputField and TMP_InputField share.</summary>
    public class TextInput : Selectable
    {
        public UnityEvent<string> onValueChanged = new UnityEvent<string>();
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();
        string m_Text = "";

        public string text
        {
            get { return m_Text; }
            set { value = value ?? ""; if (m_Text == value) return; m_Text = value; onValueChanged.Invoke(value); }
        }

        public void ActivateInputField() { if (IsActive() && IsInteractable()) Select(); }
    }

    /// <summary>Stand-in only: an option's text, which Dropdown.OptionData and TMP_Dropdown.OptionData share.</summary>
    [Serializable]
    public class DropdownOption
    {
        public string text;
    }

    /// <summary>Stand-in only: the chosen option that Dropdown and TMP_Dropdown share (UIDriver picks and shows it).</summary>
    public abstract class DropdownBase : Selectable
    {
        public UnityEvent<int> onValueChanged = new UnityEvent<int>();
        private protected int m_Value;

        internal abstract IReadOnlyList<DropdownOption> Items { get; }

        public int value
        {
            get { return m_Value; }
            set
            {
                if (value == m_Value || Items.Count == 0) return;
                m_Value = Mathf.Clamp(value, 0, Items.Count - 1);
                RefreshShownValue();
                onValueChanged.Invoke(m_Value);
            }
        }

        /// <summary>The text of the chosen option (the last one if the list shrank), or empty.</summary>
        internal string Shown => Items.Count > 0 ? Items[Mathf.Clamp(m_Value, 0, Items.Count - 1)].text : "";

        public virtual void RefreshShownValue() { }
    }

    /// <summary>Stand-in only: the option list of Dropdown and TMP_Dropdown, holding each control's own OptionData.</summary>
    public abstract class DropdownBase<TOption> : DropdownBase where TOption : DropdownOption, new()
    {
        readonly List<TOption> m_Options = new List<TOption>();

        public List<TOption> options => m_Options;
        internal override IReadOnlyList<DropdownOption> Items => m_Options;

        public void AddOptions(List<string> options)
        {
            foreach (string option in options) m_Options.Add(new TOption { text = option });
            RefreshShownValue();
        }

        public void ClearOptions() { m_Options.Clear(); m_Value = 0; RefreshShownValue(); }
    }

    public class Dropdown : DropdownBase<Dropdown.OptionData>
    {
        [Serializable]
        public class OptionData : DropdownOption { }

        public Text captionText;

        public override void RefreshShownValue() { if (captionText != null) captionText.text = Shown; }

        // The option list is never opened in the stand-in (nothing is drawn), so there is none to close.
        public void Hide() { }
    }
}
