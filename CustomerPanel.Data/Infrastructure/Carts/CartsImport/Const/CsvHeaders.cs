/*
 * Holds the header names for cart import CSV files; CsvParserResponseEnum expects them in the
 * order code, quantity, unit.
 */
namespace CustomerPanel.Data.Infrastructure.Carts.CartsImport.Const
{
    public static class CsvHeaders
    {
        public const string Code = "CODE";
        public const string Quantity = "QUANTITY";
        public const string Unit = "UNIT";
    }
}
