// Stand-in for UnityEngine.Events.UnityAction<T0>: the one-argument callback that UnityEvent<T0> calls.
namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);
}
