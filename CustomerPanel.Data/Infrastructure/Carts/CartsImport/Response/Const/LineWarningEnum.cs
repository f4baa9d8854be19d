/*
 * Lists per-line import warnings, numbered from 1 so the default 0 names none.
 */
namespace CustomerPanel.Data.Infrastructure.Carts.CartsImport.Response.Const
{
    public enum LineWarningEnum
    {
        QuantityWarning = 1,
        UnitWarning,
        MoreThanOneProductFound
    }
}
