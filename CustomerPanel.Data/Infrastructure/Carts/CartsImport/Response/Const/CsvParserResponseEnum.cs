/*
 * Lists the whole-file outcomes of CSV parsing. The values start at 1, so the default value 0
 * names no outcome, and Ok is the last value, 8.
 */
namespace CustomerPanel.Data.Infrastructure.Carts.CartsImport.Response.Const
{
    public enum CsvParserResponseEnum
    {
        FileEmpty = 1,
        FileTooMuchLines = 2,
        LessThan3Headers = 3,
        CodeShouldBeFirst = 4,
        QuantityShouldBeSecond = 5,
        UnitShouldBeThird = 6,
        HeadersOkNoProductsToImport = 7,
        Ok = 8
    }
}
