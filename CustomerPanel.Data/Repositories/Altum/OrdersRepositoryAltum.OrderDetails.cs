/*
 * Loads one order's details as eight dynamic result sets and reshapes the rows in place before
 * returning them. The connection call supplies the rows. For Czech and Slovak, named text columns
 * in Set1, Set4 and Set5 are converted from ANSI to Unicode. Each Set2 row gains a hash from the
 * attachment hash generator. Set5 rows get their prices and values formatted, and lose Code when
 * the first Set4 row's ShowCode flag is off. The first Set4 row, if any, also gains two values
 * read from app settings.
 */
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Attachments.Abstract;
using CustomerPanel.Data.Infrastructure.Attachments.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Const;
using CustomerPanel.Data.Infrastructure.Objects.Const.Altum;
using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.Data.Security;
using Insight.Database;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Threading.Tasks;

namespace CustomerPanel.Data.Repositories.Altum
{
    public partial class OrdersRepositoryAltum : OrdersRepositoryBase
    {
        public override async Task<Results<dynamic, dynamic, dynamic, dynamic, dynamic, dynamic, dynamic, dynamic>> GetOrderDetails(byte languageId, int customerId, int contactId, int orderId)
        {
            // The query gets the ERP id of the requested language, the ERP id of the default
            // language and the current identity's customer group.
            var results = await Manager.Connection.GetOrderDetails(languageId, customerId, contactId, orderId, ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage)languageId),
                ActiveLanguagesHolder.GetErpIdFromDefaultLanguageId(), IdentityService.GetIdentity().CustomerGroupId);
            // An order that gives no Set4 row (no such order) has no lines to show codes of.
            dynamic showCode = results.Set4.Count > 0 && Convert.ToBoolean(results.Set4[0]["ShowCode"]);

            // Only these two languages get the ANSI to Unicode conversion; for any other language
            // the text columns stay as the query returned them.
            if (languageId == (byte)ApplicationLanguage.Czech || languageId == (byte)ApplicationLanguage.Slovak)
            {
                foreach (dynamic catalog in results.Set1)
                {
                    catalog["Name"] = AnsiToUnicode.ConvertAnsiToUnicode(catalog["Name"]);
                    catalog["Value"] = AnsiToUnicode.ConvertAnsiToUnicode(catalog["Value"]);
                }
                foreach (dynamic payment in results.Set4)
                {
                    payment["PaymentForm"] = AnsiToUnicode.ConvertAnsiToUnicode(payment["PaymentForm"]);
                    payment["DeliveryMethod"] = AnsiToUnicode.ConvertAnsiToUnicode(payment["DeliveryMethod"]);
                    payment["Description"] = AnsiToUnicode.ConvertAnsiToUnicode(payment["Description"]);
                }
                foreach (dynamic line in results.Set5)
                {
                    line["Feature"] = AnsiToUnicode.ConvertAnsiToUnicode(line["Feature"]);
                    line["AuxiliaryUnit"] = AnsiToUnicode.ConvertAnsiToUnicode(line["AuxiliaryUnit"]);
                    line["UnitConversion"] = AnsiToUnicode.ConvertAnsiToUnicode(line["UnitConversion"]);
                    line["Name"] = AnsiToUnicode.ConvertAnsiToUnicode(line["Name"]);
                    line["Description"] = AnsiToUnicode.ConvertAnsiToUnicode(line["Description"]);
                }
            }
            
            foreach (dynamic attachment in results.Set2)
            {
                var attachmentId = (int)attachment["Id"];
                // The hash is built from the attachment id, the current identity, the order id,
                // the Order object type and the language. When generation fails the row is left
                // without CustomerData.
                var attachmentHash = _getAttachmentHashGenerator.GenerateHash(new GetAttachmentHashGenerateAltumRequest(attachmentId, IdentityService.GetIdentity(), orderId, (int)ObjectType.Order, languageId));
                if (attachmentHash.Success)
                {
                    // The dynamic row is viewed as a dictionary so that CustomerData can be added
                    // to it as a new key.
                    IDictionary<string, dynamic> values = attachment;
                    values.Add("CustomerData", attachmentHash.Hash);
                }
            }
            foreach(dynamic line in results.Set5)
            {
                // showCode was read once from the first Set4 row. When it is false, Code is
                // removed from every line, not just blanked.
                if(!showCode)
                {
                    IDictionary<string, dynamic> values = line;
                    values.Remove("Code");
                }
                // Precision picks how many decimals Price gets. Any dot is first swapped for the
                // culture's separator, then the value is parsed and formatted in the current
                // culture. For example, with Precision 2 and an en-US culture, 1234.5 becomes
                // "1,234.50". Precision values outside 1 to 4 leave Price unchanged.
                switch ((short)Convert.ToInt16(line["Precision"]))
                {
                    case 1:
                        line["Price"] = string.Format("{0:n1}", Convert.ToDecimal(line["Price"].ToString().Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)));
                        break;
                    case 2:
                        line["Price"] = string.Format("{0:n2}", Convert.ToDecimal(line["Price"].ToString().Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)));
                        break;
                    case 3:
                        line["Price"] = string.Format("{0:n3}", Convert.ToDecimal(line["Price"].ToString().Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)));
                        break;
                    case 4:
                        line["Price"] = string.Format("{0:n4}", Convert.ToDecimal(line["Price"].ToString().Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)));
                        break;
                }
                // NetValue and GrossValue always get two decimals, whatever Precision says.
                line["NetValue"] = string.Format("{0:n2}", Convert.ToDecimal(line["NetValue"].ToString().Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)));
                line["GrossValue"] = string.Format("{0:n2}", Convert.ToDecimal(line["GrossValue"].ToString().Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)));
                // A non-null FromBinary is replaced by its string form; a null one stays null.
                if (line["FromBinary"] != null)
                    line["FromBinary"] = Convert.ToString(line["FromBinary"]);
            }
            // Without a Set4 row nothing is added. A missing setting reaches Convert.ToByte as
            // null and gives 0.
            if (results.Set4.Count > 0)
            {
                ((IDictionary<string, dynamic>)results.Set4[0]).Add("CartCount", Convert.ToByte(ConfigurationManager.AppSettings["CartCount"]));
                ((IDictionary<string, dynamic>)results.Set4[0]).Add("ApplicationId", Convert.ToByte(ConfigurationManager.AppSettings["ApplicationId"]));
            }
            return results;
        }
    }
}
