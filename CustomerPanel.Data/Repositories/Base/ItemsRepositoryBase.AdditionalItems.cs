/*
 * Trims and formats dynamic item records in place for display, treating each record as a
 * string-keyed dictionary. Flags decide which columns are dropped, prices go through
 * ConvertPrices, and stock levels are reformatted. For Czech and Slovak, text fields are converted
 * from ANSI to Unicode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using Insight.Database;

using CustomerPanel.Data.Repositories.Base;


using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Languages.Const;

namespace CustomerPanel.Data.Repositories.Base
{
	public abstract partial class ItemsRepositoryBase
	{
        protected static void FormatAdditionalItemsDisplay(IList<dynamic> set, bool showCode, bool showImages, bool showState, byte languageId, byte source)
        {
            foreach (var record in set)
            {
                if (!showCode)
                    ((IDictionary<string, object>)record).Remove("Code");
                if (!showImages)
                    ((IDictionary<string, object>)record).Remove("ImageId");

                ConvertPrices(record);
				if (showState)
                {
                    var stockLevelAsDouble = Convert.ToDouble(record["StockLevel"].ToString().Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));
                    // Non-unit totals get four decimals ("n4": 12.5 becomes "12.5000", grouped per
                    // culture), while unit totals are floored, so 12.9 becomes "12".
                    if (!Convert.ToBoolean(record["IsUnitTotal"]))
                        record["StockLevel"] = String.Format("{0:n4}", stockLevelAsDouble);
                    else
                        record["StockLevel"] = String.Format("{0}", Math.Floor(Convert.ToDecimal(stockLevelAsDouble)));
                }
                else
                {
                    ((IDictionary<string, object>)record).Remove("StockLevel");
                    ((IDictionary<string, object>)record).Remove("Type");
                }
                ((IDictionary<string, object>)record).Remove("Denominator");
                ((IDictionary<string, object>)record).Remove("Numerator");

                // Convert to unicode
                if (languageId == (byte)ApplicationLanguage.Czech || languageId == (byte)ApplicationLanguage.Slovak)
                {
                    // Name is converted only when source is 1, but BasicUnit is converted for
                    // every source.
                    if (source == 1)
                    {
                        record["Name"] = AnsiToUnicode.ConvertAnsiToUnicode(record["Name"].ToString());
                    }
                    record["BasicUnit"] = AnsiToUnicode.ConvertAnsiToUnicode(record["BasicUnit"].ToString());
                }

                ((IDictionary<string, object>)record).Remove("ReverseCharge");
                ((IDictionary<string, object>)record).Remove("BasePriceNo");
                ((IDictionary<string, object>)record).Remove("PurchasePrice");

            }
        }
    }
}
