/*
 * Holds unit converter rows as an untyped sequence under the singular name Item, with a current
 * price list flag.
 */
namespace CustomerPanel.Data.Infrastructure.Article.GettingUnitConverter.Abstract
{
    using System.Collections.Generic;

    public interface IGetUnitConverterResponse
    {
        IEnumerable<object> Item { get; }
        bool ItemExistsInCurrentPriceList { get; }
    }
}
