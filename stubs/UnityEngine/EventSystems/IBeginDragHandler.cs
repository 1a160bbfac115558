// Stand-in for UnityEngine.EventSystems.IBeginDragHandler: called when a drag starts.
namespace UnityEngine.EventSystems
{
    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }
}
