using System;
using System.Collections.Generic;
using CustomerPanel.Data.Infrastructure.Article.GettingUnitConverter.Abstract;

namespace CustomerPanel.Data.Infrastructure.Article.GettingUnitConverter.Concrete
{
    /// <summary>
    /// Unit conversion rows of one article; the price-list flag comes as read from the row.
    /// </summary>
    public class GetUnitConverterResponse : IGetUnitConverterResponse
    {
        public GetUnitConverterResponse(IEnumerable<object> item, object itemExistsInCurrentPriceList)
        {
            Item = item;
            ItemExistsInCurrentPriceList = Convert.ToBoolean(itemExistsInCurrentPriceList);
        }

        public IEnumerable<object> Item { get; }

        public bool ItemExistsInCurrentPriceList { get; }
    }
}
