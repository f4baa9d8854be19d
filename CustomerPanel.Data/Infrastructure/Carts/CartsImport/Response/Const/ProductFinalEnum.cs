/*
 * Gives the final import outcome for each product, numbered from 1 so the default 0 names none.
 */
namespace CustomerPanel.Data.Infrastructure.Carts.CartsImport.Response.Const
{
    public enum ProductFinalEnum
    {
        UnitNotFound = 1,
        UnableToImportProduct,
        ImportError,
        ImportDone
    }
}
