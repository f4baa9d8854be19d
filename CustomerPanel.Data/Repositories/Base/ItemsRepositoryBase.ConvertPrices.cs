/*
 * Rewrites a row's NetPrice and GrossPrice in place as display strings with as many decimals as
 * its Precision column says. Each price is read as text, its dot is swapped for the current
 * culture's decimal separator, and it is parsed to decimal and formatted with "n", which rounds
 * and adds group separators.
 */
using System;
using System.Data.SqlClient;
using Insight.Database;
using CustomerPanel.Data.Model;
using System.Data.Common;
using System.Reflection.Emit;
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Repositories.Base;

namespace CustomerPanel.Data.Repositories.Base
{
    public abstract partial class ItemsRepositoryBase
    {
        
        protected static void ConvertPrices(dynamic row)
        {
            // Precision values other than 1 to 4 match no case, so both prices keep their original
            // value and type.
            switch ((short)Convert.ToInt16(row["Precision"]))
            {
                case 1:
                    // The dot swap lets text like "12.34" parse under cultures whose decimal
                    // separator is a comma. With precision 1 in en-US, "12.34" becomes "12.3".
                    row["NetPrice"] = String.Format("{0:n1}", Convert.ToDecimal(row["NetPrice"].ToString().Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)));
                    row["GrossPrice"] = String.Format("{0:n1}", Convert.ToDecimal(row["GrossPrice"].ToString().Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)));
                    break;
                case 2:
                    // With precision 2 in en-US, "1234.5" becomes "1,234.50".
                    row["NetPrice"] = String.Format("{0:n2}", Convert.ToDecimal(row["NetPrice"].ToString().Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)));
                    row["GrossPrice"] = String.Format("{0:n2}", Convert.ToDecimal(row["GrossPrice"].ToString().Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)));
                    break;
                case 3:
                    row["NetPrice"] = String.Format("{0:n3}", Convert.ToDecimal(row["NetPrice"].ToString().Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)));
                    row["GrossPrice"] = String.Format("{0:n3}", Convert.ToDecimal(row["GrossPrice"].ToString().Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)));
                    break;
                case 4:
                    // With precision 4 in en-US, "0.5" becomes "0.5000".
                    row["NetPrice"] = String.Format("{0:n4}", Convert.ToDecimal(row["NetPrice"].ToString().Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)));
                    row["GrossPrice"] = String.Format("{0:n4}", Convert.ToDecimal(row["GrossPrice"].ToString().Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)));
                    break;
            }
        }
    }
}
