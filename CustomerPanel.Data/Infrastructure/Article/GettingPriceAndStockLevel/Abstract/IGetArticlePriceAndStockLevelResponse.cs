/*
 * Carries untyped price-and-stock items and a flag for whether the article is in the current price
 * list.
 */
namespace CustomerPanel.Data.Infrastructure.Article.GettingPriceAndStockLevel.Abstract
{
    public interface IGetArticlePriceAndStockLevelResponse
    {
        bool ItemExistsInCurrentPriceList { get; }
        object Items { get; }
    }
}
