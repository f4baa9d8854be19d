/*
 * Loads the details of one order for the XL back end and reshapes the returned rows before handing
 * them back. GetOrderDetails reads optional switches from the B2B configuration and maps the panel
 * language to the ERP language. It passes both, with the caller's ids, to one database call. It
 * then edits the row sets in place: Slovak and Czech text is re-encoded, image rows get an
 * attachment hash, and order item rows get formatted amounts. The first row of set 4 also receives
 * two application settings.
 */
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Languages.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Const;
using CustomerPanel.Data.Repositories.Base;

using Insight.Database;

using System;
using System.Collections.Generic;
using System.Configuration;
using System.Threading.Tasks;

namespace CustomerPanel.Data.Repositories.XL
{
    /// <summary>
    /// Repository XL do obsługi wszystkich zapytań dotyczących zamówień.
    /// </summary>
    public partial class OrdersRepositoryXL : OrdersRepositoryBase
    {
        public override async Task<Results<dynamic, dynamic, dynamic, dynamic, dynamic, dynamic, dynamic, dynamic>> GetOrderDetails(byte languageId, int customerId, int contactId, int orderId)
        {
            /// Pobranie ID językowego z ERP.
            var erpLanguageId = ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((Infrastructure.Languages.Const.ApplicationLanguage)languageId);

            /// Pobranie konfiguracji z systemu B2B.
            var configuration = await GetConfiguration();

            // Each switch stays null when its configuration key is absent, so the database call
            // receives null rather than false or zero.
            bool? getDeliveryCost = configuration["GetDeliveryCost"] == null ? null : (bool?)Convert.ToBoolean(configuration["GetDeliveryCost"]);
            bool? showCode = configuration["ShowCode"] == null ? null : (bool?)Convert.ToBoolean(configuration["ShowCode"]);
            bool? showImages = configuration["ShowImages"] == null ? null : (bool?)Convert.ToBoolean(configuration["ShowImages"]);
            int? priceMode = configuration["PriceMode"] == null ? null : (int?)Convert.ToInt32(configuration["PriceMode"]);
            bool? showFeatures = configuration["ShowFeatures"] == null ? null : (bool?)Convert.ToBoolean(configuration["ShowFeatures"]);

            // Precision has no null check, so a missing key gives 0 because Convert.ToInt32 turns
            // null into 0.
            int precision = Convert.ToInt32(configuration["Precision"]);
            string sysCurrency = configuration["SysCurrency"] != null ? configuration["SysCurrency"].ToString() : null;

            // Each returned set is a list of rows read by column name, and the rows can be cast to
            // IDictionary<string, object>; the steps below rely on this to add new columns.
            var data = await Manager.Connection.GetOrderDetails(
                languageId,
                customerId,
                contactId,
                orderId,
                erpLanguageId, null, null,
                getDeliveryCost,
                showImages,
                showCode,
                priceMode,
                showFeatures,
                precision,
                sysCurrency,
                600
                );

            // Re-encoding runs only for Slovak and Czech, and Set5 repeats the same language test;
            // text in every other language is returned as read.
            if (languageId == (byte)ApplicationLanguage.Slovak || languageId == (byte)ApplicationLanguage.Czech)
            {
                foreach (var page in data.Set1)
                {
                    page["Name"] = CustomerPanel.Data.Helpers.AnsiToUnicode.ConvertAnsiToUnicode(page["Name"]);
                    page["Value"] = CustomerPanel.Data.Helpers.AnsiToUnicode.ConvertAnsiToUnicode(page["Value"]);
                }

                foreach (var deliveryMethod in data.Set4)
                {
                    deliveryMethod["PaymentForm"] = CustomerPanel.Data.Helpers.AnsiToUnicode.ConvertAnsiToUnicode(deliveryMethod["PaymentForm"]);
                    deliveryMethod["DeliveryMethod"] = CustomerPanel.Data.Helpers.AnsiToUnicode.ConvertAnsiToUnicode(deliveryMethod["DeliveryMethod"]);
                    deliveryMethod["Description"] = CustomerPanel.Data.Helpers.AnsiToUnicode.ConvertAnsiToUnicode(deliveryMethod["Description"]);
                }
            }

            foreach (var zdjecie in data.Set2)
            {
                // The cast requires the Id column to hold an int, otherwise it throws.
                var id = (int)zdjecie["Id"];
                // Each image hash is tied to the current identity and this order, with the XL order
                // object type (960) passed as the object type of the attachment request.
                var metadata = _getAttachmentHashGenerator.GenerateHash(new Infrastructure.Attachments.Concrete.GetAttachmentHashGenerateXlRequest(
                    id,
                    Security.IdentityService.GetIdentity(),
                    orderId,
                    (int)Infrastructure.Objects.Const.Xl.ObjectType.Order,
                    languageId));

                // When hash generation fails, the row gets no CustomerData key at all rather than
                // a null value. Add throws if the row already has that key.
                if (metadata.Success) ((IDictionary<string, object>)zdjecie).Add("CustomerData", metadata.Hash);
            }

            foreach (var item in data.Set5)
            {
                ((IDictionary<string, object>)item).Add("FromBinary", string.Empty);


                /// ~ Zmiana kodowania znaków.
                if (languageId == (byte)ApplicationLanguage.Slovak || languageId == (byte)ApplicationLanguage.Czech)
                {
                    item["Feature"] = CustomerPanel.Data.Helpers.AnsiToUnicode.ConvertAnsiToUnicode(item["Feature"]);
                    item["AuxiliaryUnit"] = CustomerPanel.Data.Helpers.AnsiToUnicode.ConvertAnsiToUnicode(item["AuxiliaryUnit"]);
                    item["UnitConversion"] = CustomerPanel.Data.Helpers.AnsiToUnicode.ConvertAnsiToUnicode(item["UnitConversion"]);
                    item["Name"] = CustomerPanel.Data.Helpers.AnsiToUnicode.ConvertAnsiToUnicode(item["Name"]);
                    item["Description"] = CustomerPanel.Data.Helpers.AnsiToUnicode.ConvertAnsiToUnicode(item["Description"]);
                }
                /// ~ Zaokrąglanie liczb.
                var itemPrecision = Convert.ToByte(item["Precision"]);
                // A Precision of exactly 2 gives two decimals for Price, and any other value gives
                // four. In en-US, a Price of 1234.5 with precision 2 becomes the string
                // "1,234.50".
                var format = itemPrecision == 2 ? "{0:n2}" : "{0:n4}";
                // A "." in the stored text is swapped for the current culture's decimal separator
                // before parsing, so Convert.ToDecimal reads it under the current culture. The
                // column changes from a number to a display string.
                item["Price"] = string.Format(format,
                    Convert.ToDecimal(item["Price"].ToString().Replace(".",
                        System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator
                    ))
                );
                // NetValue and GrossValue are always formatted to two decimals, whatever the
                // item's Precision is.
                item["NetValue"] = string.Format("{0:n2}",
                    Convert.ToDecimal(item["NetValue"].ToString().Replace(".",
                        System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator
                    ))
                );
                item["GrossValue"] = string.Format("{0:n2}",
                    Convert.ToDecimal(item["GrossValue"].ToString().Replace(".",
                        System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator
                    ))
                );
            }

            // CartCount and ApplicationId are attached only to the first row of set 4, and are
            // skipped when set 4 is empty. A missing app setting becomes 0 through Convert.ToByte.
            if (data.Set4.Count > 0)
            {
                ((IDictionary<string, object>)data.Set4[0]).Add("CartCount", Convert.ToByte(ConfigurationManager.AppSettings["CartCount"]));
                ((IDictionary<string, object>)data.Set4[0]).Add("ApplicationId", Convert.ToByte(ConfigurationManager.AppSettings["ApplicationId"]));
            }

            // The object returned is the same one the database call produced, after all the
            // in-place edits above.
            return data;
        }
    }
}
