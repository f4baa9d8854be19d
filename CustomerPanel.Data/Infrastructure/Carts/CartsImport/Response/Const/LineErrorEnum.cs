/*
 * Lists per-line import errors; Empty is 0 and is therefore the default value of the type.
 */
namespace CustomerPanel.Data.Infrastructure.Carts.CartsImport.Response.Const
{
    public enum LineErrorEnum
    {
        Empty = 0,
        CodeEmpty,
        CouldNotParseQuantity,
        LineEmpty,
        ProductNotFound
    }
}
