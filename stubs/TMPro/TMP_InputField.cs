// Stand-in for TextMesh Pro's input field and dropdown (TMPro.TMP_InputField, TMP_Dropdown).
// Nothing is drawn and there is no keyboard: setting TMP_InputField.text raises onValueChanged when
// it changes, and EndEdit ends an edit as the Enter key does (onSubmit, then onEndEdit; the
// player's `type PATH TEXT`); setting TMP_Dropdown.value clamps it to the options and raises
// onValueChanged when it changes.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }

        string text_ = "";
        Graphic placeholder_;
        OnChangeEvent onValueChanged_ = new OnChangeEvent();
        SubmitEvent onEndEdit_ = new SubmitEvent();
        SubmitEvent onSubmit_ = new SubmitEvent();

        public OnChangeEvent onValueChanged { get { return onValueChanged_; } set { onValueChanged_ = value; } }
        public SubmitEvent onEndEdit { get { return onEndEdit_; } set { onEndEdit_ = value; } }
        public SubmitEvent onSubmit { get { return onSubmit_; } set { onSubmit_ = value; } }
        public bool readOnly { get; set; }
        public bool shouldHideMobileInput { get; set; }
        /// Set by ActivateInputField or selecting the field, cleared when the edit ends or the
        /// field is deselected.
        public bool isFocused { get; private set; }
        /// Whether the last edit was ended by Escape: never, as there is no keyboard.
        public bool wasCanceled { get; private set; }

        /// The graphic shown while the field is empty. The scene would set it; here it is a text
        /// on a child named Placeholder, made when first asked for.
        public Graphic placeholder
        {
            get
            {
                if (placeholder_ == null && gameObject != null)
                {
                    var go = new GameObject("Placeholder");
                    go.transform.SetParent(transform, false);
                    placeholder_ = go.AddComponent<TextMeshProUGUI>();
                }
                return placeholder_;
            }
            set { placeholder_ = value; }
        }

        public string text
        {
            get { return text_; }
            set
            {
                value = value ?? "";
                if (value == text_) return;
                text_ = value;
                onValueChanged_.Invoke(text_);
            }
        }

        public void ActivateInputField()
        {
            if (!isActiveAndEnabled || !IsInteractable()) return;
            isFocused = true;
        }

        /// Ends the edit as the Enter key does (not in TMP; the player's `type` calls it): onSubmit,
        /// then onEndEdit, each with the text as it is then, the Return key held down meanwhile.
        public void EndEdit()
        {
            isFocused = false;
            wasCanceled = false;
            bool held = Input.Held.Add(KeyCode.Return), pressed = Input.PressedThisFrame.Add(KeyCode.Return);
            try
            {
                onSubmit_.Invoke(text_);
                onEndEdit_.Invoke(text_);
            }
            finally
            {
                if (held) Input.Held.Remove(KeyCode.Return);
                if (pressed) Input.PressedThisFrame.Remove(KeyCode.Return);
            }
        }

        /// No caret is drawn: these move nothing.
        public void MoveTextEnd(bool shift) { }
        public void MoveToEndOfLine(bool shift, bool ctrl) { }

        /// Selecting the field starts an edit, as in TMP; deselecting it ends the focus.
        public override void OnSelect(BaseEventData eventData) { base.OnSelect(eventData); ActivateInputField(); }
        public override void OnDeselect(BaseEventData eventData) { isFocused = false; base.OnDeselect(eventData); }
    }

    /// Holds its options and value as UnityEngine.UI's Dropdown does.
    public class TMP_Dropdown : Dropdown { }
}
