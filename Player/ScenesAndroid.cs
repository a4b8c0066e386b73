// The Supermarket's parts for Android's on-screen keyboard: the event triggers (Select, Deselect) on the legacy search
// fields, as the scene file holds them: ItemSearch's own field, and Inputfield_ShowKeyboard on the added item dropdowns'.
using StoreManeger;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Player
{
    public static partial class Scenes
    {
        static void Keyboard(SceneBuilder b)
        {
            ItemSearch search = b.Script<ItemSearch>("Ch_Item_Dropdown");
            Trigger(search.transform.GetChild(2).gameObject, search.OnSelect, search.OnDeselect);
            GameObject field = b.Script<AdminItemUI>().uiItemPrefab.transform.GetChild(2).gameObject;
            Inputfield_ShowKeyboard keyboard = field.AddComponent<Inputfield_ShowKeyboard>();
            Trigger(field, keyboard.OnSelect, keyboard.OnDeselect);
        }

        static void Trigger(GameObject field, UnityAction<BaseEventData> select, UnityAction<BaseEventData> deselect)
        {
            EventTrigger trigger = field.AddComponent<EventTrigger>();
            var onSelect = new EventTrigger.Entry { eventID = EventTriggerType.Select };
            onSelect.callback.AddListener(select);
            var onDeselect = new EventTrigger.Entry { eventID = EventTriggerType.Deselect };
            onDeselect.callback.AddListener(deselect);
            trigger.triggers.Add(onSelect);
            trigger.triggers.Add(onDeselect);
        }
    }
}
