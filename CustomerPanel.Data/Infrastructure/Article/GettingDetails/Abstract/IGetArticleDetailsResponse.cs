/*
 * Describes the result of an article details lookup: ten untyped Insight.Database result sets plus
 * three access and price-list flags.
 */
namespace CustomerPanel.Data.Infrastructure.Article.GettingDetails.Abstract
{
    using Insight.Database;

    public interface IGetArticleDetailsResponse
    {
        Results<object, object, object, object, object, object, object, object, object, object> Items { get; }
        bool HaveAccess { get; }
        bool IsAccessible { get; }
        bool ItemExistsInCurrentPriceList { get; }
    }
}
