/*
 * Gives the result of parsing one CSV line, with Ok as 0 and therefore the default value.
 */
namespace CustomerPanel.Data.Infrastructure.Carts.CartsImport.Response.Const
{
    public enum ParserResultEnum
    {
        Ok = 0,
        CodeEmpty,
        LineEmpty,
        CouldNotParseQuantity
    }
}
