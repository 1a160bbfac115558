// Stand-in for UnityEngine.EventSystems.BaseEventData: the data every UI event carries.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        internal BaseEventData(EventSystem eventSystem)
        {
        }
    }
}
