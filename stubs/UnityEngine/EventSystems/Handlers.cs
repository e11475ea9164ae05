// Stand-in for UnityEngine.EventSystems' pointer handler interfaces that the EventSystem calls.
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Unlike Unity's handler interfaces, these do not extend IEventSystemHandler.
    /// </summary>
    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }
}
