// Stand-in only (no Unity counterpart): how the Player clicks, types, picks and shows UI objects, as a user's pointer and keyboard would.
using System;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public static class UIDriver
    {
        // Selects go, then sends pointer down, up and click to the nearest handlers from go up its parents
        // (Button clicks if interactable, Toggle flips). False when go is inactive or nothing handled it.
        public static bool Click(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return false;
            EventSystem es = Current();
            es.SetSelectedGameObject(go);
            EventSystem.pointerOverUI = true;
            var data = new PointerEventData(es) { button = PointerEventData.InputButton.Left, position = go.transform.position };
            bool handled = Send<IPointerDownHandler>(go, h => h.OnPointerDown(data));
            handled |= Send<IPointerUpHandler>(go, h => h.OnPointerUp(data));
            handled |= Send<IPointerClickHandler>(go, h => h.OnPointerClick(data));
            return handled;
        }

        // Types text into go's InputField or TMP_InputField: selects it, sets the text (onValueChanged) and ends the edit (onEndEdit).
        public static bool Type(GameObject go, string text)
        {
            if (go == null || !go.activeInHierarchy) return false;
            TextInput field = go.GetComponent<TextInput>();
            if (field != null && field.IsActive() && field.IsInteractable())
            {
                Current().SetSelectedGameObject(go);
                field.text = text;
                field.onEndEdit.Invoke(field.text);
                return true;
            }
            return false;
        }

        // Picks a value on go: a Dropdown or TMP_Dropdown option index, a Slider value, a Toggle on (non-zero) or off.
        public static bool Pick(GameObject go, float value)
        {
            if (go == null || !go.activeInHierarchy) return false;
            Selectable control = null;
            foreach (Selectable s in go.GetComponents<Selectable>())
                if (s is DropdownBase || s is Slider || s is Toggle) { control = s; break; }
            if (control == null || !control.IsActive() || !control.IsInteractable()) return false;
            Current().SetSelectedGameObject(go);
            if (control is DropdownBase d) d.value = (int)value;
            else if (control is Slider sl) sl.value = value;
            else ((Toggle)control).isOn = value != 0;
            return true;
        }

        // One line per object under go (go included), indented by depth: name, active state, and its UI texts and values.
        public static string Describe(GameObject go)
        {
            var sb = new StringBuilder();
            if (go != null) Describe(go.transform, 0, sb);
            return sb.ToString();
        }

        static void Describe(Transform t, int depth, StringBuilder sb)
        {
            sb.Append(' ', depth * 2).Append(t.name).Append(t.gameObject.activeSelf ? " (active)" : " (inactive)");
            foreach (Component c in t.gameObject.GetComponents<Component>())
            {
                string d = Describe(c);
                if (d == null) continue;
                sb.Append(" | ").Append(d);
                if (c is Behaviour b && !b.enabled) sb.Append(" disabled");
                if (c is Selectable s && !s.interactable) sb.Append(" not interactable");
            }
            sb.Append('\n');
            for (int i = 0; i < t.childCount; i++) Describe(t.GetChild(i), depth + 1, sb);
        }

        static string Describe(Component c)
        {
            switch (c)
            {
                case Text x: return "Text \"" + x.text + "\"" + ColorOf(x);
                case TMP_Text x: return "Text \"" + x.text + "\"" + ColorOf(x);
                case Image x: return "Image sprite=" + (x.sprite != null ? x.sprite.name : "none") + ColorOf(x);
                case RawImage x: return "RawImage texture=" + (x.texture != null ? x.texture.name : "none") + ColorOf(x);
                case Button _: return "Button";
                case Toggle x: return "Toggle isOn=" + x.isOn;
                case Slider x: return "Slider value=" + x.value;
                case TextInput x: return "InputField \"" + x.text + "\"";
                case DropdownBase x: return "Dropdown value=" + x.value + " \"" + (x.value < x.Items.Count ? x.Items[x.value].text : "") + "\" of " + x.Items.Count;
                case EventSystem x: return "selected=" + (x.currentSelectedGameObject != null ? x.currentSelectedGameObject.name : "none")
                    + (TouchScreenKeyboard.visible ? " keyboard=open" + (TouchScreenKeyboard.hideInput ? " input hidden" : "") : "");
                case Joystick x: return "Joystick " + x.Direction;
                default: return null;
            }
        }

        static string ColorOf(Graphic g) { return g.color == Color.white ? "" : " color=" + g.color; }

        static EventSystem Current()
        {
            EventSystem es = EventSystem.current;
            if (es == null) es = new GameObject("EventSystem").AddComponent<EventSystem>();
            return es;
        }

        // Calls every enabled handler of T on the first object, from go up its parents, that has one.
        static bool Send<T>(GameObject go, Action<T> call) where T : class, IEventSystemHandler
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                var handlers = new List<T>();
                foreach (Component c in t.gameObject.GetComponents<Component>())
                    if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled)) handlers.Add(h);
                if (handlers.Count == 0) continue;
                // As Unity's ExecuteEvents: a handler's exception is logged and the frame goes on.
                foreach (T h in handlers) try { call(h); } catch (Exception e) { Debug.LogException(e is System.Reflection.TargetInvocationException && e.InnerException != null ? e.InnerException : e); }
                return true;
            }
            return false;
        }
    }
}
