// Stand-in for UnityEngine.Purchasing.ProductDefinition: a product's id and type; equal when the ids are equal.
namespace UnityEngine.Purchasing
{
    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type) : this(id, id, type)
        {
        }

        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        internal string id { get; private set; }

        internal string storeSpecificId { get; private set; }

        internal ProductType type { get; private set; }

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
