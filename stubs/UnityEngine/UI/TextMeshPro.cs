// Stand-in for TextMeshPro's TMPro: TMP_Text, TextMeshProUGUI, TMP_InputField, TMP_Dropdown; value changes raise onValueChanged.
using System;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        string m_Text = "";
        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    /// <summary>
    /// TextMeshProUGUI here only holds its text; it lays out and draws nothing.
    /// </summary>
    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : TextInput { }

    public class TMP_Dropdown : DropdownBase<TMP_Dropdown.OptionData>
    {
        [Serializable]
        public class OptionData : DropdownOption
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }
    }
}
