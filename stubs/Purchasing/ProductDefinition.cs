// Stand-in for UnityEngine.Purchasing.ProductDefinition: a product's id; equal when the ids are equal.
namespace UnityEngine.Purchasing
{
    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
        }

        internal string id { get; private set; }

        public override bool Equals(object obj)
        {
            var other = obj as ProductDefinition;
            return other != null && other.id == id;
        }

        public override int GetHashCode()
        {
            return id == null ? 0 : id.GetHashCode();
        }
    }
}
