// Stand-in for UnityEngine.EventSystems.EventSystem: the UI event dispatcher; here it only names the current one (events are sent by the caller).
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
    }
}
