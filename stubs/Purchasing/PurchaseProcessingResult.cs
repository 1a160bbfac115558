// Stand-in for UnityEngine.Purchasing.PurchaseProcessingResult: whether the game finished processing a purchase.
namespace UnityEngine.Purchasing
{
    public enum PurchaseProcessingResult
    {
        Complete
    }
}
