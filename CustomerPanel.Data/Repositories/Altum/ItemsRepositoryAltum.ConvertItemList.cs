/*
 * Reshapes a two-set query result in place and returns it: the first set's rows lose columns
 * depending on the flags, and their FromBinary values become strings. The first row of the second
 * set then gets two values read from app settings.
 */
using CustomerPanel.Data.Repositories.Base;
using Insight.Database;
using System;
using System.Collections.Generic;
using System.Configuration;

namespace CustomerPanel.Data.Repositories.Altum
{
    public partial class ItemsRepositoryAltum : ItemsRepositoryBase
    {
        private static Results<dynamic, dynamic> ConvertItemList(Results<dynamic, dynamic> items, bool showCode, bool showImages)
        {
            foreach (var item in items.Set1)
            {
                if(!showCode)
                    ((IDictionary<string, object>)item).Remove("Code");

                if (!showImages)
                    ((IDictionary<string, object>)item).Remove("ImageId");

                ((IDictionary<string, object>)item).Remove("ReverseCharge");
                // Rows without the column, or with a null value, are left as they are.
                if (((IDictionary<string, object>)item).ContainsKey("FromBinary") && item["FromBinary"] != null)
                    item["FromBinary"] = Convert.ToString(item["FromBinary"]);
            }

            // An empty second set gets one row, so the Add calls below always have a target.
            if (items.Set2.Count == 0)
                items.Set2.Add(new Dictionary<string, object>());

            ((IDictionary<string, object>)items.Set2[0]).Add("CartCount", Convert.ToByte(ConfigurationManager.AppSettings["CartCount"]));
            ((IDictionary<string, object>)items.Set2[0]).Add("ApplicationId", Convert.ToByte(ConfigurationManager.AppSettings["ApplicationId"]));
            return items;
        }
    }
}
