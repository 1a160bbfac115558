// Stand-in for UnityEngine.Events.UnityAction: the zero-argument callback that UnityEvent calls.
namespace UnityEngine.Events
{
    public delegate void UnityAction();
}
