using System;
using System.Collections.Generic;

using Insight.Database;

using CustomerPanel.Data.Repositories.Base;


namespace CustomerPanel.Data.Repositories.Altum
{
    public partial class ItemsRepositoryAltum : ItemsRepositoryBase
    {
        /// <summary>
        /// Treats the detail query as empty when its first result set has no rows; the other nine
        /// result sets are not consulted.
        /// </summary>
        private static Boolean ProductDetailsAreEmpty(Results<dynamic, dynamic, dynamic, dynamic, dynamic, dynamic, dynamic, dynamic, dynamic, dynamic> items)
        {
            // Set1 holds the article's row, so a single returned row is enough to count as a found
            // product.
            return items.Set1.Count == 0;
        }

    }
}
