/*
 * Tracks a product id through querying, permission refusal and the outcome of adding it to the
 * cart.
 */
namespace CustomerPanel.Data.Infrastructure.Carts.CartsImport.Const
{
    public enum ProductIdState
    {
        Queried,
        NoPermission,
        AddFailed,
        Added
    }
}
