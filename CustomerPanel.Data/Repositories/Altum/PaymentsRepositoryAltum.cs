/*
 * Serves payment documents from the Altum database. Each query runs through the connection manager
 * and is limited to the current identity's customer group. The list call can first narrow results
 * with a full-text index search. It reports whether another page exists when the query returns
 * more rows than requested. The details call reshapes the returned row sets in place before
 * returning them. It converts text for some languages, adds attachment hashes, hides product codes
 * when the header row forbids them, and formats money values as strings.
 */
using System;
using System.Threading.Tasks;
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Configuration.Abstract;
using CustomerPanel.Data.Infrastructure.Configuration.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Concrete;
using CustomerPanel.Data.Model;
using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.Data.Security;
using CustomerPanel.IndexServiceInterface;
using CustomerPanel.Security;
using System.Collections.Generic;
using CustomerPanel.Data.Infrastructure.Attachments.Concrete;

namespace CustomerPanel.Data.Repositories.Altum
{
    public class PaymentsRepositoryAltum : PaymentsRepositoryBase
    {
        /// <summary>
        /// Hands its dependencies to the base class, which exposes the Manager,
        /// _getAttachmentHashGenerator and _configurationProvider used below.
        /// </summary>
        public PaymentsRepositoryAltum(ISqlConnectionManager manager,
            Infrastructure.Attachments.Abstract.IGetAttachmentHashGenerator getAttachmentHashGenerator, IConfigurationProvider configurationProvider)
            : base(manager, getAttachmentHashGenerator, configurationProvider)
        {
        }

        public override async Task<IEnumerable<object>> GetPaymentCurrency(int customerId)
        {
            // Currencies are limited both by the given customer and by the customer group of the
            // signed-in identity.
            return await Manager.Connection.GetPaymentCurrency(customerId, IdentityService.GetIdentity().CustomerGroupId, 600);
        }

        public override async Task<object> GetPaymentList(byte languageId, int customerId, int contactId, string document, IdText currency,
            short stateId, short paymentTypeId, DateTime dateFrom, DateTime dateTo, int skip, int take, bool getFilter, bool updateFilter, bool controlDate)
        {
            var documentList = new List<ResultIds>();
            var isFiltered = false;

            if (!string.IsNullOrWhiteSpace(document))
            {
                int totalCount;
                // When the search text is set, matching ids come from the index and isFiltered
                // tells the list query how to use them; an empty list with no text means no
                // document filter.
                documentList = FilterHelper.SearchLucene(document, Category.Payments, out totalCount, out isFiltered);
            }

            // Both dates are cut to midnight with Date, so any time of day passed in is ignored.
            // The application language is mapped to its ERP language id. The currency argument
            // must not be null, since its Text is read here.
            var output = await Manager.Connection.GetPaymentList(documentList, languageId, customerId,
                currency.Text, stateId, paymentTypeId, dateFrom.Date, dateTo.Date, skip, take, ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((Infrastructure.Languages.Const.ApplicationLanguage)languageId),
                IdentityService.GetIdentity().CustomerGroupId, isFiltered, 600);

            var count = output.Set1.Count;
            // A result longer than take means another page exists, and the surplus last row is
            // dropped. For example, with take 20 and 21 rows returned, HasMore is true and 20 rows
            // remain. With 20 or fewer rows, HasMore is false.
            var hasMore = count > take;

            if (hasMore)
            {
                output.Set1.RemoveAt(count - 1);
            }

            // The caller gets the whole result object, trimmed first row set included, wrapped
            // with the HasMore flag.
            return new
            {
                output,
                HasMore = hasMore
            };
        }

        public override async Task<Insight.Database.Results<object, object, object, object, object, object, object>> GetPaymentDetails(byte languageId, int customerId, int contactId,
            int documentType, int documentId)
        {
            var data =
                    await
                        Manager.Connection.GetPaymentDetails(languageId, customerId, contactId, documentType,
                            documentId, ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((Infrastructure.Languages.Const.ApplicationLanguage)languageId),
                            ActiveLanguagesHolder.GetErpIdFromDefaultLanguageId(), IdentityService.GetIdentity().CustomerGroupId,
                            commandTimeout: 600);

            // Set4 is read as the document header and must hold at least one row, or this indexer
            // throws.
            var showCode = Convert.ToBoolean(data.Set4[0]["ShowCode"]);

            // For Russian and Hungarian only, text columns are passed through AnsiToUnicode and
            // overwritten in place. Other languages keep the values as returned.
            if (languageId == (byte)Infrastructure.Languages.Const.ApplicationLanguage.Russian || languageId == (byte)Infrastructure.Languages.Const.ApplicationLanguage.Hungarian)
            {
                foreach (var payment in data.Set1)
                {
                    payment["Name"] = AnsiToUnicode.ConvertAnsiToUnicode(payment["Name"]);
                    payment["Value"] = AnsiToUnicode.ConvertAnsiToUnicode(payment["Value"]);
                }

                foreach (var document in data.Set4)
                {
                    document["DeliveryMethod"] = AnsiToUnicode.ConvertAnsiToUnicode(document["DeliveryMethod"]);
                    document["Description"] = AnsiToUnicode.ConvertAnsiToUnicode(document["Description"]);
                }
            }

            // Each attachment row in Set2 gets a CustomerData hash built from its id, the identity
            // and the document. If generation fails, the row is left without that key rather than
            // aborting the call.
            foreach (var entry in data.Set2)
            {
                int attachmentId = (int)entry["Id"];

                var attachmentResponse = _getAttachmentHashGenerator.GenerateHash(
                    new GetAttachmentHashGenerateAltumRequest(attachmentId, IdentityService.GetIdentity(), documentId, documentType, languageId));

                if (attachmentResponse.Success)
                {
                    ((IDictionary<string, object>)entry).Add("CustomerData", attachmentResponse.Hash);
                }
            }

            foreach (var product in data.Set5)
            {
                // When the header's ShowCode is false, the Code column is removed from every
                // product row, not just blanked.
                if (!showCode)
                {
                    ((IDictionary<string, object>)product).Remove("Code");
                }

                // Each value's text has '.' swapped for the current culture's decimal separator,
                // then is parsed and reformatted with group separators. For example, precision 3
                // and "12.5" under a comma culture becomes "12,5", then 12.5, then "12,500".
                // Precision values other than 1 to 4 leave Price untouched.
                switch (Convert.ToInt32(product["Precision"]))
                {
                    case 1:
                        product["Price"] =
                            string.Format("{0:n1}", Convert.ToDecimal(product["Price"].ToString().Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)));
                        break;
                    case 2:
                        product["Price"] =
                            string.Format("{0:n2}", Convert.ToDecimal(product["Price"].ToString().Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)));
                        break;
                    case 3:
                        product["Price"] =
                            string.Format("{0:n3}", Convert.ToDecimal(product["Price"].ToString().Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)));
                        break;
                    case 4:
                        product["Price"] =
                            string.Format("{0:n4}", Convert.ToDecimal(product["Price"].ToString().Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)));
                        break;
                }

                // Net and gross values are always shown with two decimals, whatever the row's
                // Precision.
                product["NetValue"] =
                    string.Format("{0:n2}", Convert.ToDecimal(product["NetValue"].ToString().Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)));
                product["GrossValue"] =
                    string.Format("{0:n2}", Convert.ToDecimal(product["GrossValue"].ToString().Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)));

                // This repeats the Russian and Hungarian text conversion for product name and unit
                // columns.
                if (languageId == (byte)Infrastructure.Languages.Const.ApplicationLanguage.Russian || languageId == (byte)Infrastructure.Languages.Const.ApplicationLanguage.Hungarian)
                {
                    product["Name"] = AnsiToUnicode.ConvertAnsiToUnicode(product["Name"]);
                    product["Unit"] = AnsiToUnicode.ConvertAnsiToUnicode(product["Unit"]);
                    product["UnitConversion"] = AnsiToUnicode.ConvertAnsiToUnicode(product["UnitConversion"]);
                }
            }

            ((IDictionary<string, object>)data.Set4[0]).Remove("Precision");
            ((IDictionary<string, object>)data.Set4[0]).Add("CartCount", Convert.ToByte(System.Configuration.ConfigurationManager.AppSettings["CartCount"]));

            // Before returning, the header row loses its Precision column and gains CartCount from
            // app settings as a byte. A missing setting converts to 0.
            return data;
        }

        protected override async Task<IReadOnlyDictionary<string, object>> GetConfiguration()
        {
            var identity = IdentityService.GetIdentity();

            // Configuration is keyed by both the customer id and the customer group of the current
            // identity.
            return await _configurationProvider.GetConfiguration(new CustomerIdentifier(identity.CustomerId, identity.CustomerGroupId));
        }
    }
}
