/*
 * Immutable pair of an article id and an optional cart position, both fixed by the constructor; a
 * null CartPosition means no position is given.
 */
namespace CustomerPanel.Data.DatabaseAdditionalTypes
{
    /// <summary>
    /// Nie używane - sekwencje uniemożliwiają wyświetlanie "podpowiedzi" z pgmGlobalAutoComplete.aspx dla procedur składowanych, brak tej odpowiedniej
    /// opcji w Insighcie
    /// </summary>
    public class ArticleWithCartPosition
    {
        public ArticleWithCartPosition(int? cartPosition, int articleId)
        {
            CartPosition = cartPosition;
            ArticleId = articleId;
        }

        public int? CartPosition { get; }

        public int ArticleId { get; }
    }
}
