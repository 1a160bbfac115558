// Stand-in for UnityEngine.EventSystems.PointerEventData: where a pointer (touch or mouse) is and where it was pressed; the caller fills it in.
namespace UnityEngine.EventSystems
{
    public class PointerEventData : BaseEventData
    {
        internal enum InputButton
        {
            Left = 0
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }

        public Vector2 pressPosition { get; set; }

        internal InputButton button { get; set; }

        public Camera pressEventCamera { get; set; }
    }
}
