// Stand-in for the game engine: UnityEngine.EventSystems event data (BaseEventData, PointerEventData).
// The host (or a test) fills a PointerEventData and hands it to ExecuteEvents.Execute.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        internal BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        // Screen position of the pointer, in pixels.
        public Vector2 position { get; set; }
        // Movement since the last event, in pixels.
        public Vector2 delta { get; set; }
        public Vector2 scrollDelta { get; set; }
        public InputButton button { get; set; }
        // The camera of the canvas that was pressed (null for a screen-space overlay canvas).
        public Camera pressEventCamera { get; set; }
    }
}
