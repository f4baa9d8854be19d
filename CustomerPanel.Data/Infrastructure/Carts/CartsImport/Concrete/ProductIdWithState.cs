/*
 * Pairs a product id with a state that the constructor sets to Queried; neither value can change
 * from outside the class.
 */
namespace CustomerPanel.Data.Infrastructure.Carts.CartsImport.Concrete
{
    public class ProductIdWithState
    {
        public ProductIdWithState(int id)
        {
            Id = id;
            ProductIdState = Const.ProductIdState.Queried;
        }

        public int Id { get; private set; }

        public Const.ProductIdState ProductIdState { get; private set; }
    }
}
