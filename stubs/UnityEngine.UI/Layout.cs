// Stand-in for Unity's UI layout and scrolling (UnityEngine.UI): ScrollRect, the layout groups
// with their padding (UnityEngine.RectOffset) and LayoutRebuilder. Nothing is laid out or drawn:
// the components hold the values set on them, and ScrollRect raises onValueChanged when its
// position is set to a new value.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// Margins of a rectangle, as a layout group's padding.
    [Serializable]
    public class RectOffset
    {
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
    }
}

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        Vector2 position_ = new Vector2(0f, 1f);
        ScrollRectEvent onValueChanged_ = new ScrollRectEvent();

        public ScrollRectEvent onValueChanged { get { return onValueChanged_; } set { onValueChanged_ = value; } }

        /// The scroll position, 0 to 1 on each axis (0,0 at the bottom left; it starts at the top).
        public Vector2 normalizedPosition
        {
            get { return position_; }
            set
            {
                Vector2 v = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y));
                if (v == position_) return;
                position_ = v;
                onValueChanged_.Invoke(v);
            }
        }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
        public Vector2 spacing { get; set; }
        public Constraint constraint { get; set; }
        public int constraintCount { get; set; } = 2;
    }

    public static class LayoutRebuilder
    {
        /// Nothing is laid out.
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }
}
