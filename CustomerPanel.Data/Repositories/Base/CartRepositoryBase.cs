/*
 * Defines the cart repository contract shared by two back ends. Derived classes must implement the
 * abstract members for cart headers, items, payment forms, quantity updates and import
 * permissions. The virtual members are shared defaults that pass their arguments to same-named
 * calls on Manager.Connection and return the result as is. Two of them turn the application
 * language id into an ERP language id before the call, and two turn a byte document flag into a
 * document type from Dictionary.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using CustomerPanel.Data.Model;
using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.Data.Repositories.Interfaces;
using CustomerPanel.Data.Helpers;
using Insight.Database;
using CustomerPanel.Data.Infrastructure.Configuration.Abstract;
using CustomerPanel.Data.Infrastructure.CartImportPermission.Abstract;
using CustomerPanel.Data.Infrastructure.Languages.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Const;
using CustomerPanel.Data.Infrastructure.Article.Responses;
using CustomerPanel.Data.DatabaseAdditionalTypes;

namespace CustomerPanel.Data.Repositories.Base
{
    public abstract class CartRepositoryBase : RepositoryBase, ICartRepository
    {
        /// <summary>
        /// Protected so that derived repositories can use the configuration provider and discount
        /// repository set up by this constructor.
        /// </summary>
        protected readonly IConfigurationProvider _configurationProvider;
        protected readonly IDiscountRepository _discountRepository;

        //do nadpisania
        public abstract Task<object> GetCartDetails(byte languageId, int customerId, int contactId, string filter, byte cartId, byte selectedDocument, bool onlyItems, int skip, int take);
        /// <summary>
        /// fromQuote is optional, so callers that are not starting from a quote can leave it out
        /// and pass null.
        /// </summary>
        public abstract Task<Results<object>> AddCartHeader(int customerId, int contactId, byte cartId, int? warehouseId, int? fromQuote = null);
        public abstract Task<Results<object>> AddCartHeader(int customerId, int contactId, byte cartId, int? warehouseId, int deliveryMethodId, short paymentFormId, int paymentDate, int vatExport, string companyUnitPath, byte vatDirection);
        public abstract Task<int> AddCartItems(byte languageId, int headerId, int? itemId,
            int customerId, int articleId, decimal quantity, short basePriceNo, decimal? finalPrice, string vatDirection, byte vatExport, string currency,
            decimal discount, decimal discountPromotion, decimal discountCorrection, int promotions, decimal? kgoValue, List<Feature> features,
            int? fromQuote, short unitDefault, string description);
        public abstract Task<int> AddCartItems(byte languageId, int headerId, int customerId, int articleId, decimal quantity, short basePriceNo,
            string vatDirection, byte vatExport, string currency, List<Feature> features,
            int? fromQuote, short unitDefault, int deliveryMethodId, short paymentFormId, int paymentDate, double purchaseCost,
            string companyUnitPath, int priceWithoutKgo, int warehouseId, int reverseCharge, byte vatDirectionDiscount, int precision, int quantityPriceValue,
            int priceCalculatedDiscount, int calculateFromAccountantValues, int revenue, int discountRevenue);
        public abstract Task<object> RemoveCartItem(byte languageId, int customerId, int contactId, string filter, byte cartId, int itemId, int skip, int take);
        public abstract Task<IEnumerable<object>> GetPaymentForms(byte languageId, int customerId, int contactId, byte cartId);
        public abstract Task<Results<object, object, object>> GetCartItemDetails(byte languageId, int customerId, int contactId, byte cartId, int itemId);
        public abstract Task<IEnumerable<Results<object, object, object>>> UpdateCartHeader(int customerId, int contactId, byte cartId, int skip, int take, byte changedField, int addressId, byte? completionEntirely, DateTime? receiptDate,
            string description, string descriptionSI, string deliveryMethod, string sourceNumber, string sourceNumberSI, byte? paymentFormId, DateTime? paymentDate, int? warehouseId);
        public abstract Task<Results<object, object, object, object>> UpdateItemQuantity(int customerId, int contactId, byte cartId, int itemId, decimal quantity);
        public abstract Task<Results<object>> GetCartItemsWithExceededStates(byte languageId, int customerId, int contactId, byte cartId);
        public abstract Task<Results<object, object>> GetArticlesToCart(byte languageId, int customerId, int documentTypeId, int documentId);
        /// <summary>
        /// Protected, so configuration lookup is reachable only from inside the repository
        /// hierarchy and not through ICartRepository.
        /// </summary>
        protected abstract Task<IReadOnlyDictionary<string, object>> GetConfiguration();
        public abstract Task<ICartImportPermission> CheckCartImportPermission(int customerId, int contactId, int? customerGroupId);

        //metody wspólne dla b1 i altum
        public CartRepositoryBase(ISqlConnectionManager manager, IConfigurationProvider configurationProvider, IDiscountRepository discountRepository) : base(manager)
        {
            // base(manager) supplies the Manager whose Connection every shared method below uses;
            // the other two dependencies are only stored here.
            _configurationProvider = configurationProvider;
            _discountRepository = discountRepository;
        }

        /// <summary>
        /// The nullable articleId, calculateDiscount and unitNo go through unchanged, so a null
        /// reaches the database call as null and not as a default value.
        /// </summary>
        public virtual async Task<Results<object>> CheckDiscount(int customerId, int contactId, byte cartId, int?articleId, bool? calculateDiscount, short? unitNo)
        {
            return await Manager.Connection.CheckDiscount(customerId, contactId, cartId, articleId, calculateDiscount, unitNo);
        }

        public virtual async Task<IEnumerable<object>> GetCartsSummary(int customerId, int contactId)
        {
            // The first argument is null and both flags are false for every caller. Only Set1 of
            // the multi-set result is returned, and any other result sets are dropped.
            var results = await Manager.Connection.GetCartSummary(null, customerId, contactId, false, false);
            return results.Set1;
        }

        public virtual async Task<Results<object>> GetEmailParameters(int customerId, int contactId)
        {
            // Returns the database result as is, with no filtering or mapping here.
            return await Manager.Connection.GetEmailParameters(customerId,contactId);
        }

        public virtual async Task<bool> RemoveCart(int customerId, int contactId, byte cartId)
        {
            // The bool comes straight from the connection call, so its meaning is whatever that
            // call reports for the customer, contact and cart.
            return await Manager.Connection.RemoveCart(customerId, contactId, cartId);
        }

        public virtual async Task<IEnumerable<object>> GetShippingAddresses(int customerId, int contactId, byte cartId)
        {
            return await Manager.Connection.GetShippingAddresses(customerId,contactId,cartId);
        }
            
        public virtual async Task<IEnumerable<object>> GetDeliveryMethods(byte languageId, int customerId, int contactId, byte cartId)
        {
            // The procedure receives both ids. For example, a languageId of 2 is cast to
            // ApplicationLanguage and then mapped to its ERP id. The cast to the enum does not
            // check that the byte matches a defined member.
            return (await Manager.Connection.GetDeliveryMethods(languageId, customerId, contactId, cartId, ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage)languageId)));
        }

        public virtual async Task<Results<object>> GetAttributesToFill(int dictionaryLangId, int customerId, int contactId, byte cartId, int documentTypeId, int itemId)
        {
            // Unlike GetDeliveryMethods, the language id here is passed as dictionaryLangId with
            // no ERP mapping.
            return (await Manager.Connection.GetAttributesToFill(dictionaryLangId, customerId, contactId, cartId, documentTypeId, itemId));
        }

        public virtual async Task UpdateCartItem(int itemId, string feature, string description)
        {
            // The item is identified only by itemId. The feature and description strings are
            // passed on unchanged.
            await Manager.Connection.UpdateCartItem(itemId, feature, description);
        }

        public virtual async Task<KeyValuePair<decimal[], bool>> UpdateCartItem(int customerId, int contactId, byte cartId, int itemId, decimal quantity, byte? paymentFormId)
        {
            return new KeyValuePair<decimal[], bool>();
        }

        public virtual async Task UpdateAttribute(int headerId, int itemId, int attributeClassId, string value, byte documentId)
        {
            // The byte flag selects the document type. 0 gives SalesOrderType and any other value,
            // for example 1, gives InquiryType. The type is passed second, between headerId and
            // itemId.
            await Manager.Connection.UpdateAttribute(headerId, documentId == 0 ? Dictionary.SalesOrderType : Dictionary.InquiryType, itemId, attributeClassId, value);
        }

        public virtual async Task<bool> UpdateQuoteState(int customerId, int quoteId, string sourceNumber, short stateId, short? reasonForRejectionId)
        {
            // A null reasonForRejectionId is passed on as null, and the bool result is returned
            // without change.
            return await Manager.Connection.UpdateQuoteState(customerId, quoteId, sourceNumber, stateId, reasonForRejectionId);
        }

        public virtual async Task<Results<object>> CheckUnits(int customerId, int contactId, byte cartId, int documentTypeId)
        {
            return null;
        }

        public virtual async Task<Results<object>> GetDocumentAttributes(int headerId, byte languageId, int customerId, int contactId, byte cartId, byte documentId, int itemId)
        {
            // Combines both conversions used above. documentId 0 maps to SalesOrderType and any
            // other value maps to InquiryType, while languageId is passed raw and also as its ERP
            // id from ActiveLanguagesHolder.
            return (await Manager.Connection.GetDocumentAttributes(headerId, languageId, customerId, contactId, cartId, documentId == 0 ? Dictionary.SalesOrderType : Dictionary.InquiryType, itemId, ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage)languageId)));
        }

        #region Import produktów do koszyka

        public virtual async Task<CheckArticlesPermissionsResponse> CheckArticlesPermissions(List<ArticleWithCartPosition> articelsIdList)
        {
            return new CheckArticlesPermissionsResponse();
        }

        public virtual CheckArticlesPermissionsResponse ProcessCheckPermissionToArticlesResults(IList<object> set)
        {
            return new CheckArticlesPermissionsResponse();
        }

        #endregion
    }
}
