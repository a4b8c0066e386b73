// Stand-in for Unity's UnityEngine.EventSystems: UIBehaviour, EventSystem, event data, pointer, drag and select handler interfaces, EventTrigger (Select/Deselect), input modules.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        // Enabled event systems; the first is current, as in Unity.
        static readonly List<EventSystem> systems = new List<EventSystem>();
        // Set by UIDriver.Click: the pointer is over UI until the frame ends.
        internal static bool pointerOverUI;
        GameObject m_CurrentSelected;

        static EventSystem() { Engine.FrameEnded += () => pointerOverUI = false; }

        public static EventSystem current
        {
            get { systems.RemoveAll(s => s == null); return systems.Count > 0 ? systems[0] : null; }
        }

        public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }

        // As Unity: the object left gets OnDeselect, then the one selected OnSelect (enabled handlers on that object).
        public void SetSelectedGameObject(GameObject selected)
        {
            if (selected == m_CurrentSelected) return;
            var data = new BaseEventData(this);
            if (m_CurrentSelected != null) foreach (IDeselectHandler h in m_CurrentSelected.GetComponents<IDeselectHandler>()) if (Enabled(h)) h.OnDeselect(data);
            m_CurrentSelected = selected;
            if (selected != null) foreach (ISelectHandler h in selected.GetComponents<ISelectHandler>()) if (Enabled(h)) h.OnSelect(data);
        }
        static bool Enabled(object handler) { return !(handler is Behaviour b) || b.isActiveAndEnabled; }

        // No layout is drawn, so the pointer is over UI only just after the Player clicked a UI object.
        public bool IsPointerOverGameObject() { return pointerOverUI; }
        public bool IsPointerOverGameObject(int pointerId) { return pointerOverUI; }

        protected virtual void OnEnable() { if (!systems.Contains(this)) systems.Add(this); }
        protected virtual void OnDisable() { systems.Remove(this); }
    }

    public class BaseEventData
    {
        readonly EventSystem m_EventSystem;
        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }

        public GameObject selectedObject { get { return m_EventSystem.currentSelectedGameObject; } }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
        public InputButton button { get; set; }
        public GameObject pointerDrag { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }

    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

    public enum EventTriggerType { Select = 9, Deselect = 10 }

    // The scene's event trigger on a UI object: its entries call their listeners when the object is selected or left.
    public class EventTrigger : MonoBehaviour, ISelectHandler, IDeselectHandler
    {
        [System.Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }
        [System.Serializable] public class Entry { public EventTriggerType eventID; public TriggerEvent callback = new TriggerEvent(); }

        public List<Entry> triggers = new List<Entry>();

        void Execute(EventTriggerType id, BaseEventData eventData) { foreach (Entry e in triggers) if (e.eventID == id) e.callback.Invoke(eventData); }
        public virtual void OnSelect(BaseEventData eventData) { Execute(EventTriggerType.Select, eventData); }
        public virtual void OnDeselect(BaseEventData eventData) { Execute(EventTriggerType.Deselect, eventData); }
    }

    public abstract class BaseInputModule : UIBehaviour { }
    // Reads no devices: the Player's commands drive the UI through UIDriver.
    public class StandaloneInputModule : BaseInputModule { }
}
