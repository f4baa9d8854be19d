/*
 * Wraps a single boolean cart import permission value set by the constructor.
 */
namespace CustomerPanel.Data.Infrastructure.CartImportPermission.Concrete
{
    using Abstract;

    internal class CartImportPermission : ICartImportPermission
    {
        public CartImportPermission(bool value)
        {
            Value = value;
        }

        public bool Value { get; private set; }
    }
}
