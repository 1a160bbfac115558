// Stand-in for UnityEngine.Purchasing.InitializationFailureReason: why the store could not initialize.
namespace UnityEngine.Purchasing
{
    public enum InitializationFailureReason
    {
    }
}
