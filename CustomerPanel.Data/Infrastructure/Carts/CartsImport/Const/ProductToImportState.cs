/*
 * Lists the stages of a single imported product, from being found with or without its unit to the
 * final import result.
 */
namespace CustomerPanel.Data.Infrastructure.Carts.CartsImport.Const
{
    public enum ProductToImportState
    {
        ProductFound,
        ProductWithUnitFound,
        UnableToFoundUnit,
        ProductUnableToImport,
        ReadyToImport,
        ImportError,
        ImportDone
    }
}
