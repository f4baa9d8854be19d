using System;
using CustomerPanel.Data.Infrastructure.Article.GettingPriceAndStockLevel.Abstract;

namespace CustomerPanel.Data.Infrastructure.Article.GettingPriceAndStockLevel.Concrete
{
    /// <summary>
    /// Prices and stock of one article; the price-list flag comes as read from the row.
    /// </summary>
    public class GetArticlePriceAndStockLevelResponse : IGetArticlePriceAndStockLevelResponse
    {
        public GetArticlePriceAndStockLevelResponse(object items, object itemExistsInCurrentPriceList)
        {
            Items = items;
            ItemExistsInCurrentPriceList = Convert.ToBoolean(itemExistsInCurrentPriceList);
        }

        public bool ItemExistsInCurrentPriceList { get; }

        public object Items { get; }
    }
}
