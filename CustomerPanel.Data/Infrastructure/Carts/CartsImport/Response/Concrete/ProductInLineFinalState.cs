/*
 * Immutable pairing of a product id with the ProductFinalEnum state it ended in.
 */
using CustomerPanel.Data.Infrastructure.Carts.CartsImport.Response.Const;

namespace CustomerPanel.Data.Infrastructure.Carts.CartsImport.Response.Concrete
{
    public class ProductInLineFinalState
    {
        public ProductInLineFinalState(int productId, ProductFinalEnum finalState)
        {
            ProductId = productId;
            FinalState = finalState;
        }

        public int ProductId { get; private set; }
        public ProductFinalEnum FinalState { get; private set; }
    }
}
