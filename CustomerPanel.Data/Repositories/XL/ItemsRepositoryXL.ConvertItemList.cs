/*
 * Trims and adds to a two-set query result before it is returned: each first-set row loses columns
 * its flags turn off and may have its name re-encoded, and the first second-set row gets two
 * settings read from configuration.
 */
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Languages.Const;
using CustomerPanel.Data.Model;
using CustomerPanel.Data.Repositories.Base;
using Insight.Database;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Web;

namespace CustomerPanel.Data.Repositories.XL
{
    public partial class ItemsRepositoryXL : ItemsRepositoryBase
    {
        /// <summary>
        /// Works on the passed result in place and returns that same object.
        /// </summary>
        private static Results<dynamic, dynamic> ConvertItems(Results<dynamic, dynamic> items, byte languageId, bool showCode, bool showImages, bool calculateDiscount)
        {
            foreach (var item in items.Set1)
            {
                if (!showCode)
                    ((IDictionary<string, object>)item).Remove("Code");
                if (!showImages)
                    ((IDictionary<string, object>)item).Remove("ImageId");
                if (languageId == (byte)ApplicationLanguage.Czech || languageId == (byte)ApplicationLanguage.Slovak)
                {
                    item["Name"] = AnsiToUnicode.ConvertAnsiToUnicode(item["Name"].ToString());
                }

                if (!calculateDiscount)
                    ((IDictionary<string, object>)item).Remove("ReverseCharge");
            }
            // An empty second set gets a blank row so the two Adds below have a row to write into.
            if (items.Set2.Count == 0)
                items.Set2.Add(new Dictionary<string, object>());
            ((IDictionary<string, object>)items.Set2[0]).Add("CartCount", Convert.ToByte(ConfigurationManager.AppSettings["CartCount"]));
            ((IDictionary<string, object>)items.Set2[0]).Add("ApplicationId", Convert.ToByte(ConfigurationManager.AppSettings["ApplicationId"]));
            return items;
        }
    }
}
