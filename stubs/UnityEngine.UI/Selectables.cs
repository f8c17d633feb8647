// Stand-in for Unity's UI controls (UnityEngine.UI): Selectable, Button, Toggle, ToggleGroup,
// Slider and Scrollbar. Nothing is drawn; each holds its value and raises its events as Unity
// does: a click (EventSystem.Click, or Button.Press) presses a button or flips a toggle when it
// is active and interactable, setting Toggle.isOn raises onValueChanged when it changes and turns
// the other toggles of its group off, Slider and Scrollbar clamp their value and raise on change.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
        public Sprite pressedSprite { get; set; }
        public Sprite selectedSprite { get; set; }
        public Sprite disabledSprite { get; set; }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, ISelectHandler, IDeselectHandler
    {
        Image image_;

        public bool interactable { get; set; } = true;
        public SpriteState spriteState { get; set; }

        /// The image that shows the control's state (Unity's target graphic). The scene would set
        /// it; here it is the object's own Image, one being added when it has none.
        public Image image
        {
            get
            {
                if (image_ == null && gameObject != null) image_ = GetComponent<Image>() ?? gameObject.AddComponent<Image>();
                return image_;
            }
            set { image_ = value; }
        }

        /// Interactable, and so are the canvas groups above it (up to one that ignores its parents).
        public virtual bool IsInteractable()
        {
            if (!interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!g.interactable) return false;
                    if (g.ignoreParentGroups) stop = true;
                }
                if (stop) break;
            }
            return true;
        }

        public virtual void Select()
        {
            EventSystem es = EventSystem.current;
            if (es.alreadySelecting) return;
            es.SetSelectedGameObject(gameObject);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (IsInteractable()) EventSystem.current.SetSelectedGameObject(gameObject, eventData);
        }
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent onClick_ = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return onClick_; } set { onClick_ = value; } }

        /// Presses the button, as a click does: onClick runs if the button is active and
        /// interactable (Unity's own Press is private; the player calls this one).
        public void Press()
        {
            if (!IsActive() || !IsInteractable()) return;
            onClick_.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            Press();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        bool isOn_;
        ToggleGroup group_;
        ToggleEvent onValueChanged_ = new ToggleEvent();

        public ToggleEvent onValueChanged { get { return onValueChanged_; } set { onValueChanged_ = value; } }

        public bool isOn { get { return isOn_; } set { Set(value, true); } }
        public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

        public ToggleGroup group
        {
            get { return group_; }
            set { SetToggleGroup(value, true); }
        }

        void SetToggleGroup(ToggleGroup newGroup, bool setMember)
        {
            if (group_ != null) group_.UnregisterToggle(this);
            if (setMember) group_ = newGroup;
            if (newGroup != null && IsActive()) newGroup.RegisterToggle(this);
            if (newGroup != null && isOn_ && IsActive()) newGroup.NotifyToggleOn(this);
        }

        void Set(bool value, bool sendCallback)
        {
            if (isOn_ == value) return;
            isOn_ = value;
            // A group that may not be all off keeps this one on; one turned on turns the others off.
            if (group_ != null && group_.isActiveAndEnabled && IsActive()
                && (isOn_ || (!group_.AnyTogglesOn() && !group_.allowSwitchOff)))
            {
                isOn_ = true;
                group_.NotifyToggleOn(this, sendCallback);
            }
            if (sendCallback) onValueChanged_.Invoke(isOn_);
        }

        protected override void OnEnable() { base.OnEnable(); SetToggleGroup(group_, false); }
        protected override void OnDisable() { SetToggleGroup(null, false); base.OnDisable(); }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        readonly List<Toggle> toggles_ = new List<Toggle>();

        public bool allowSwitchOff { get; set; }

        protected override void Start() { EnsureValidState(); base.Start(); }
        protected override void OnEnable() { EnsureValidState(); base.OnEnable(); }

        public void RegisterToggle(Toggle toggle) { if (!toggles_.Contains(toggle)) toggles_.Add(toggle); }
        public void UnregisterToggle(Toggle toggle) { toggles_.Remove(toggle); }

        /// Turns the group's other toggles off.
        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            foreach (Toggle t in toggles_.ToArray())
            {
                if (t == toggle) continue;
                if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false);
            }
        }

        public bool AnyTogglesOn() { return toggles_.Any(t => t.isOn); }
        public IEnumerable<Toggle> ActiveToggles() { return toggles_.Where(t => t.isOn).ToArray(); }
        public Toggle GetFirstActiveToggle() { return toggles_.FirstOrDefault(t => t.isOn); }

        public void SetAllTogglesOff(bool sendCallback = true)
        {
            bool old = allowSwitchOff;
            allowSwitchOff = true;
            foreach (Toggle t in toggles_.ToArray())
                if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false);
            allowSwitchOff = old;
        }

        /// One toggle on if the group may not be all off; at most one on.
        public void EnsureValidState()
        {
            if (!allowSwitchOff && !AnyTogglesOn() && toggles_.Count != 0)
            {
                toggles_[0].isOn = true;
                NotifyToggleOn(toggles_[0]);
            }
            Toggle first = GetFirstActiveToggle();
            foreach (Toggle t in ActiveToggles())
                if (t != first) t.isOn = false;
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        float value_, min_, max_ = 1f;
        bool wholeNumbers_;
        SliderEvent onValueChanged_ = new SliderEvent();

        public SliderEvent onValueChanged { get { return onValueChanged_; } set { onValueChanged_ = value; } }
        public float minValue { get { return min_; } set { min_ = value; Set(value_); } }
        public float maxValue { get { return max_; } set { max_ = value; Set(value_); } }
        public bool wholeNumbers { get { return wholeNumbers_; } set { wholeNumbers_ = value; Set(value_); } }
        public float value { get { return wholeNumbers_ ? Mathf.Round(value_) : value_; } set { Set(value); } }
        public float normalizedValue
        {
            get { return Mathf.Approximately(min_, max_) ? 0f : Mathf.InverseLerp(min_, max_, value); }
            set { this.value = Mathf.Lerp(min_, max_, value); }
        }

        /// Clamps to the range (rounds if wholeNumbers) and raises onValueChanged on a change.
        void Set(float input)
        {
            float v = Mathf.Clamp(input, Mathf.Min(min_, max_), Mathf.Max(min_, max_));
            if (wholeNumbers_) v = Mathf.Round(v);
            if (value_ == v) return;
            value_ = v;
            onValueChanged_.Invoke(v);
        }
    }

    public class Scrollbar : Selectable
    {
        [Serializable] public class ScrollEvent : UnityEvent<float> { }

        float value_;
        ScrollEvent onValueChanged_ = new ScrollEvent();

        public ScrollEvent onValueChanged { get { return onValueChanged_; } set { onValueChanged_ = value; } }
        public float value
        {
            get { return value_; }
            set
            {
                float v = Mathf.Clamp01(value);
                if (v == value_) return;
                value_ = v;
                onValueChanged_.Invoke(v);
            }
        }
    }
}
