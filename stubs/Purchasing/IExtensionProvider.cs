// Stand-in for UnityEngine.Purchasing.IExtensionProvider: store-specific extensions (none here).
namespace UnityEngine.Purchasing
{
    public interface IExtensionProvider
    {
    }
}
