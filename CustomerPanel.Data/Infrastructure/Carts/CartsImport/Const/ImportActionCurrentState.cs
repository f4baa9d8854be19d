/*
 * Lists the states a cart import action can reach, from parse errors through product lookup to
 * adding products to the cart.
 */
namespace CustomerPanel.Data.Infrastructure.Carts.CartsImport.Const
{
    public enum ImportActionCurrentState
    {
        ParseError,
        LineParsed,
        ProductsFound,
        ProductsNotFound,
        ProductsUnavailableOrUnableToFoundUnit,
        AtLeastOneProductReadyToAddToCart,
        AtLeastOneProductAddedToCart,
        ProductsToCartAddFailed
    }
}
