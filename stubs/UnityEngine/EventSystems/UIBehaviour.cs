// Stand-in for UnityEngine.EventSystems.UIBehaviour: the base MonoBehaviour of the UI components.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        internal virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }
}
