// Stand-in for Unity's UI Dropdown (UnityEngine.UI). Nothing is drawn: it holds its options and
// value; setting the value clamps it to the options and raises onValueChanged when it changes.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [Serializable]
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }

        int value_;
        List<OptionData> options_ = new List<OptionData>();
        DropdownEvent onValueChanged_ = new DropdownEvent();

        public DropdownEvent onValueChanged { get { return onValueChanged_; } set { onValueChanged_ = value; } }
        public List<OptionData> options { get { return options_; } set { options_ = value ?? new List<OptionData>(); } }

        public int value
        {
            get { return value_; }
            set
            {
                if (value == value_ || options_.Count == 0) return;
                value_ = Mathf.Clamp(value, 0, options_.Count - 1);
                onValueChanged_.Invoke(value_);
            }
        }

        public void AddOptions(List<OptionData> options) { options_.AddRange(options); }
        public void AddOptions(List<string> options) { foreach (string s in options) options_.Add(new OptionData(s)); }
        public void ClearOptions() { options_.Clear(); value_ = 0; }
    }
}
