// Stand-in for UnityEngine.UI.Selectable: the base of UI controls that can be switched off with interactable.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;

        internal virtual bool IsInteractable()
        {
            return interactable;
        }
    }
}
