// Stand-in for Unity's UI event system (UnityEngine.EventSystems): UIBehaviour, the event system
// with its selected object, the event data and the handler interfaces. There is no pointer or
// keyboard: the player clicks through EventSystem.Click, which sends what a pointer's click would.
using System;

namespace UnityEngine.EventSystems
{
    /// Base of the UI components.
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Start() { }
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    /// Sends pointer events to 2D colliders under a camera; there is no pointer here.
    public class Physics2DRaycaster : MonoBehaviour { }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public InputButton button { get; set; }
    }

    /// The event system: holds the selected object and sends the events of a click. `current` is
    /// never null: one is made (kept across scenes) when first asked for.
    public class EventSystem : UIBehaviour
    {
        static EventSystem current_;
        GameObject selected_;
        bool selecting_;

        public static EventSystem current
        {
            get
            {
                if (current_ == null)
                {
                    var go = new GameObject("EventSystem");
                    DontDestroyOnLoad(go);
                    current_ = go.AddComponent<EventSystem>();
                }
                return current_;
            }
            set { current_ = value; }
        }

        protected override void OnEnable() { if (current_ == null) current_ = this; }
        protected override void OnDisable() { if (current_ == this) current_ = null; }

        public GameObject currentSelectedGameObject { get { return selected_ != null ? selected_ : null; } }
        public bool alreadySelecting { get { return selecting_; } }

        /// Selects the object: the old one's IDeselectHandlers get OnDeselect, the new one's
        /// ISelectHandlers OnSelect.
        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (selecting_) { Debug.LogError("Attempting to select " + selected + " while already selecting an object."); return; }
            if (selected == selected_) return;
            selecting_ = true;
            try
            {
                GameObject old = selected_;
                if (old != null) Send<IDeselectHandler>(old, h => h.OnDeselect(pointer));
                selected_ = selected;
                if (selected != null) Send<ISelectHandler>(selected, h => h.OnSelect(pointer));
            }
            finally { selecting_ = false; }
        }

        /// Sends an event to the active, enabled handlers of type T on the object, as Unity's
        /// ExecuteEvents does; returns whether there was any.
        static bool Send<T>(GameObject target, Action<T> call) where T : class, IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy) return false;
            bool any = false;
            foreach (Component c in target.GetComponents<Component>())
            {
                if (!(c is T handler)) continue;
                if (c is Behaviour b && !b.isActiveAndEnabled) continue;
                any = true;
                call(handler);
            }
            return any;
        }

        /// The first object up from `target` (itself included) with an active handler of type T,
        /// as the object a pointer's hit on `target` reaches.
        static GameObject HandlerOf<T>(GameObject target) where T : class, IEventSystemHandler
        {
            for (Transform t = target != null ? target.transform : null; t != null; t = t.parent)
                foreach (Component c in t.gameObject.GetComponents<Component>())
                    if (c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)) return t.gameObject;
            return null;
        }

        /// A left click on the object, as a pointer's (not in Unity; the player's `click` and
        /// `toggle` call it): the selection is dropped if the click goes elsewhere, then pointer
        /// down (a Selectable selects itself), pointer up and the click, each to the first object
        /// up from `target` that takes it. Returns whether an object took the click.
        public bool Click(GameObject target)
        {
            if (target == null || !target.activeInHierarchy) return false;
            var data = new PointerEventData(this) { button = PointerEventData.InputButton.Left };
            GameObject selectable = HandlerOf<ISelectHandler>(target);
            if (selected_ != null && selectable != selected_) SetSelectedGameObject(null, data);
            GameObject down = HandlerOf<IPointerDownHandler>(target);
            if (down != null) Send<IPointerDownHandler>(down, h => h.OnPointerDown(data));
            GameObject up = HandlerOf<IPointerUpHandler>(target);
            if (up != null) Send<IPointerUpHandler>(up, h => h.OnPointerUp(data));
            GameObject click = HandlerOf<IPointerClickHandler>(target);
            return click != null && Send<IPointerClickHandler>(click, h => h.OnPointerClick(data));
        }
    }

    /// Unity's EventTrigger calls the callbacks listed on it for each event; no src code lists
    /// any, so this one only takes events (a click on its object is taken).
    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerClick(PointerEventData eventData) { }
    }
}
