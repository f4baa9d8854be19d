/*
 * Loads one payment document's details for the signed-in customer and reshapes the returned result
 * sets before handing them back. GetConfiguration reads display settings for the current
 * customer's identity. GetPaymentDetails passes those settings to a database call, then edits the
 * rows in place: it attaches attachment hashes to the second set, runs text columns through
 * ConvertAnsiToUnicode for English and Czech, formats prices in the fifth set, and adjusts the
 * first row of the fourth set. A null ShowCode setting ends the call with an exception, but only
 * after the database call and the first conversions.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Threading.Tasks;
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Attachments.Abstract;
using CustomerPanel.Data.Infrastructure.Attachments.Concrete;
using CustomerPanel.Data.Infrastructure.Configuration.Abstract;
using CustomerPanel.Data.Infrastructure.Configuration.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Const;
using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.Data.Security;
using Insight.Database;

namespace CustomerPanel.Data.Repositories.XL
{
    public class PaymentsRepositoryXL : PaymentsRepositoryBase
    {
        public PaymentsRepositoryXL(ISqlConnectionManager manager, IGetAttachmentHashGenerator getAttachmentHashGenerator, IConfigurationProvider configurationProvider) : base(manager, getAttachmentHashGenerator, configurationProvider)
        {
        }

        /// <summary>
        /// Returns the same Results object the database call produced, with its dynamic rows
        /// changed in place rather than copied.
        /// </summary>
        public override async Task<Results<dynamic, dynamic, dynamic, dynamic, dynamic, dynamic, dynamic>> GetPaymentDetails(byte languageId, int customerId, int contactId, int documentTypeId, int documentId)
        {
            var erpLanguageId = ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage) languageId);
            var configuration = await GetConfiguration();
            // A null setting stays null here instead of getting a default; ShowCode is checked for
            // null further down, while null ShowImages and PriceMode go to the database as null.
            var showCode = configuration["ShowCode"] is null ? (bool?) null : Convert.ToBoolean(configuration["ShowCode"]);
            var showImages = configuration["ShowImages"] is null ? (bool?) null : Convert.ToBoolean(configuration["ShowImages"]);
            var priceMode = configuration["PriceMode"] is null ? (int?) null : Convert.ToInt32(configuration["PriceMode"]);
            var sysCurrency = configuration["SysCurrency"]?.ToString();

            // The command timeout is 600, and the default language and customer group are always
            // sent as null.
            var result = await Manager.Connection.GetPaymentDetails(
                languageId: languageId,
                customerId: customerId,
                contactId: contactId,
                documentTypeId: documentTypeId,
                documentId: documentId,
                erpLanguageId: erpLanguageId,
                defaultLanguageId: (int?) null,
                customerGroupId: (int?) null,
                showImages: showImages,
                sysCurrency: sysCurrency,
                showCode: showCode,
                priceMode: priceMode,
                commandTimeout: 600);

            foreach (var paymentLine in result.Set2)
            {
                // The cast unboxes, so it throws unless the Id column holds a boxed int.
                var documentElementId = (int) paymentLine["Id"];
                var getAttachmentHashGenerationRequest = new GetAttachmentHashGenerateXlRequest(
                    attachmentId: documentElementId,
                    identity: IdentityService.GetIdentity(),
                    objectId: documentId,
                    objectTypeId: documentTypeId,
                    languageId: languageId
                );

                var generateHashResponse = _getAttachmentHashGenerator.GenerateHash(getAttachmentHashGenerationRequest);
                // CustomerData is added only when hash generation succeeds, so readers of these
                // rows must handle lines without it; Add also throws if the row already has that
                // key.
                if (generateHashResponse.Success)
                    ((IDictionary<string, object>) paymentLine).Add("CustomerData", generateHashResponse.Hash);
            }

            // Text conversion applies only to English and Czech; rows for any other language keep
            // their columns unchanged.
            if (languageId == (byte) ApplicationLanguage.English || languageId == (byte) ApplicationLanguage.Czech)
            {
                foreach (var record in result.Set1)
                {
                    record["Name"] = AnsiToUnicode.ConvertAnsiToUnicode(record["Name"]);
                    record["Value"] = AnsiToUnicode.ConvertAnsiToUnicode(record["Value"]);
                }

                foreach (var record in result.Set4)
                {
                    record["DeliveryMethod"] = AnsiToUnicode.ConvertAnsiToUnicode(record["DeliveryMethod"]);
                    record["Description"] = AnsiToUnicode.ConvertAnsiToUnicode(record["Description"]);
                }
            }

            // The check comes after the database call and the conversions, so that work is already
            // done when it throws; the message is logged before the exception.
            if (showCode is null)
            {
                Logger.Log("ShowCode parameter has null value", true);
                throw new Exception("ShowCode parameter has null value");
            }

            foreach (var paymentValueLine in result.Set5)
            {
                if (!showCode.Value)
                    ((IDictionary<string, object>) paymentValueLine).Remove("Code");

                // Convert.ToByte accepts any numeric or string value in the byte range and throws
                // otherwise.
                var precision = Convert.ToByte(paymentValueLine["Precision"]);
                // A precision of 2 gives two decimals and any other value gives four. For example,
                // price "12.5" with precision 2 under a comma-decimal culture becomes "12,5",
                // parses as 12.5 and is formatted as "12,50".
                var priceFormat = precision == 2 ? "{0:n2}" : "{0:n4}";

                // The dot is swapped for the current culture's separator because Convert.ToDecimal
                // parses with the current culture.
                paymentValueLine["Price"] = string.Format(priceFormat,
                    Convert.ToDecimal(paymentValueLine["Price"].ToString().Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator))
                );

                // Net and gross values always use two decimals, whatever Precision says.
                paymentValueLine["NetValue"] = string.Format("{0:n2}",
                    Convert.ToDecimal(paymentValueLine["NetValue"].ToString().Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator))
                );

                paymentValueLine["GrossValue"] = string.Format("{0:n2}",
                    Convert.ToDecimal(paymentValueLine["GrossValue"].ToString().Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator))
                );

                ((IDictionary<string, object>) paymentValueLine).Add("FromBinary", string.Empty);

                if (languageId == (byte) ApplicationLanguage.English || languageId == (byte) ApplicationLanguage.Czech)
                {
                    paymentValueLine["Name"] = AnsiToUnicode.ConvertAnsiToUnicode(paymentValueLine["Name"]);
                    paymentValueLine["Unit"] = AnsiToUnicode.ConvertAnsiToUnicode(paymentValueLine["Unit"]);
                    paymentValueLine["UnitConversion"] = AnsiToUnicode.ConvertAnsiToUnicode(paymentValueLine["UnitConversion"]);
                }
            }

            ((IDictionary<string, object>) result.Set4[0]).Remove("Precision");
            ((IDictionary<string, object>) result.Set4[0]).Add("CartCount", Convert.ToByte(ConfigurationManager.AppSettings["CartCount"]));

            return result;
        }

        /// <summary>
        /// Passes a null customer group, so settings are resolved from the customer id of the
        /// current identity alone.
        /// </summary>
        protected override async Task<IReadOnlyDictionary<string, object>> GetConfiguration()
        {
            var identity = IdentityService.GetIdentity();

            return await _configurationProvider.GetConfiguration(new CustomerIdentifier(
                customerId: identity.CustomerId,
                customerGroupId: null
            ));
        }
    }
}
