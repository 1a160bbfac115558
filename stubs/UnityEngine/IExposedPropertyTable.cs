// Stand-in for UnityEngine.IExposedPropertyTable: named references that ExposedReference<T> resolves through (names are plain strings here).
namespace UnityEngine
{
    public interface IExposedPropertyTable
    {
        Object GetReferenceValue(string id, out bool idValid);
    }
}
