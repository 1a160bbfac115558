// Stand-in for UnityEngine.IExposedPropertyTable: named references that ExposedReference<T> resolves through (names are plain strings here).
namespace UnityEngine
{
    public interface IExposedPropertyTable
    {
        void SetReferenceValue(string id, Object value);

        Object GetReferenceValue(string id, out bool idValid);

        void ClearReferenceValue(string id);
    }
}
