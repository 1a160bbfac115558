// Stand-in for UnityEngine.Purchasing.ProductType: how a product may be bought.
namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable
    }
}
