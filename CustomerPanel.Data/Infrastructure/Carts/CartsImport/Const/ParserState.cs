/*
 * Lists the CSV parser states: start, inside a row, inside a comment, or inside a quoted string.
 */
namespace CustomerPanel.Data.Infrastructure.Carts.CartsImport.Const
{
    public enum ParserState
    {
        Start,
        Row,
        Comment,
        QuotedString
    }
}
