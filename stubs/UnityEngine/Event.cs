// Stand-in for the Unity engine's GUI events: nothing is drawn, so OnGUI is not called and
// Event.current holds no key unless a test sets one.
namespace UnityEngine
{
    public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8, Used = 12 }

    public class Event
    {
        public static Event current { get; set; } = new Event { type = EventType.Layout };
        public EventType type { get; set; }
        public KeyCode keyCode { get; set; }
        public bool shift { get; set; }
        public bool control { get; set; }
    }
}
