/*
 * Immutable holder that pairs the ten result sets of an article-details query with three access
 * and price-list flags; every value is set once in the constructor and only read afterwards.
 */
using CustomerPanel.Data.Infrastructure.Article.GettingDetails.Abstract;
using Insight.Database;

namespace CustomerPanel.Data.Infrastructure.Article.GettingDetails.Concrete
{
    /// <summary>
    /// Article details with the access and price-list flags.
    /// </summary>
    public class GetArticleDetailsResponse : IGetArticleDetailsResponse
    {
        /// <summary>
        /// The result sets are kept in the order the query returns them; the flags are stored as
        /// passed, with no check between them.
        /// </summary>
        public GetArticleDetailsResponse(Results<object, object, object, object, object, object, object, object, object, object> items, bool haveAccess, bool isAccessible, bool itemExistsInCurrentPriceList)
        {
            Items = items;
            HaveAccess = haveAccess;
            IsAccessible = isAccessible;
            ItemExistsInCurrentPriceList = itemExistsInCurrentPriceList;
        }

        public Results<object, object, object, object, object, object, object, object, object, object> Items { get; }

        public bool HaveAccess { get; }

        public bool IsAccessible { get; }

        public bool ItemExistsInCurrentPriceList { get; }
    }
}
