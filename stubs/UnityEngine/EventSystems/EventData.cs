// Stand-in for UnityEngine.EventSystems' BaseEventData and PointerEventData: what a pointer event carries.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
        // Screen position of the pointer when the event was sent.
        public Vector2 position { get; set; }

        // Pointer movement since the last event (a drag's step).
        public Vector2 delta { get; set; }
    }
}
