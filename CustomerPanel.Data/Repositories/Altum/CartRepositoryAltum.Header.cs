/*
 * Forwards cart-header lookups and updates to database calls on Manager.Connection, adding values
 * the caller does not pass in. Language ids are cast to ApplicationLanguage and mapped to ERP
 * language ids through ActiveLanguagesHolder. The customer group id is read from the current
 * identity on each call that needs it. UpdateCartHeader wraps its single database result in a
 * one-item list to match the base signature.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CustomerPanel.Data.Infrastructure.Languages.Concrete;
using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.Data.Security;
using Insight.Database;

namespace CustomerPanel.Data.Repositories.Altum
{
    public partial class CartRepositoryAltum : CartRepositoryBase
    {
        /// <summary>
        /// Sends both the ERP id for the requested language and the ERP id of the default language,
        /// with the customer group of the current identity.
        /// </summary>
        public override async Task<IEnumerable<object>> GetDeliveryMethods(byte languageId, int customerId, int contactId,
            byte cartId)
        {
            return await Manager.Connection.GetDeliveryMethods(languageId, customerId, contactId, cartId,
                ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((Infrastructure.Languages.Const.ApplicationLanguage)languageId), ActiveLanguagesHolder.GetErpIdFromDefaultLanguageId(),
                IdentityService.GetIdentity().CustomerGroupId);
        }

        /// <summary>
        /// Unlike delivery methods, only the requested language's ERP id is sent, not the default
        /// language's.
        /// </summary>
        public override async Task<IEnumerable<object>> GetPaymentForms(byte languageId, int customerId, int contactId,
            byte cartId)
        {
            return await Manager.Connection.GetPaymentForms(languageId, customerId, contactId, cartId,
                ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((Infrastructure.Languages.Const.ApplicationLanguage)languageId), IdentityService.GetIdentity().CustomerGroupId);
        }

        /// <summary>
        /// All arguments pass through unchanged, with no language mapping and no identity lookup.
        /// </summary>
        public override async Task<Results<object>> GetAttributesToFill(
            int dictionaryLangId, int customerId, int contactId, byte cartId, int documentTypeId, int itemId)
        {
            return await Manager.Connection.GetAttributesToFill(dictionaryLangId, customerId, contactId, cartId,
                documentTypeId,itemId);
        }

        /// <summary>
        /// Takes no language id; only the current identity's customer group is added.
        /// </summary>
        public override async Task<IEnumerable<object>> GetShippingAddresses(int customerId, int contactId, byte cartId)
        {
            return await Manager.Connection.GetShippingAddresses(customerId, contactId, cartId,
                IdentityService.GetIdentity().CustomerGroupId);
        }

        /// <summary>
        /// For example, a paymentDate three days after today sends 3, and a past date gives a
        /// negative value. TimeSpan.Days drops any part of a day, so today plus 1.5 days sends 1. A
        /// null paymentDate sends null.
        /// </summary>
        public override async Task<IEnumerable<Results<object, object, object>>> UpdateCartHeader(int customerId, int contactId, byte cartId, int skip, int take,
            byte changedField, int addressId, byte? completionEntirely, DateTime? receiptDate, string description, string descriptionSI,
            string deliveryMethod, string sourceNumber, string sourceNumberSI, byte? paymentFormId, DateTime? paymentDate, int? warehouseId)
        {
            // The payment date goes to the database as a whole-day offset from today.
            return new List<Results<object, object, object>> { await Manager.Connection.UpdateCartHeader(customerId, contactId, cartId, skip, take, changedField, addressId, 
                completionEntirely, receiptDate, description, descriptionSI,
                deliveryMethod, sourceNumber,
                sourceNumberSI,
                paymentFormId, (paymentDate - DateTime.Today)?.Days, warehouseId) };
        }
    }
}
