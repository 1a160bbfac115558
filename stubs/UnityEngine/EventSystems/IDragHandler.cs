// Stand-in for UnityEngine.EventSystems.IDragHandler: called when the pointer moves during a drag.
namespace UnityEngine.EventSystems
{
    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }
}
