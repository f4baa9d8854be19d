/*
 * Provides cart data access: headers, items, discounts, delivery and payment options, attributes,
 * quote state and permissions. Most members return dynamic rows or Insight.Database Results, one
 * list per result set, so column names are checked only at run time. Where a cart is addressed,
 * cartId is a byte, which limits it to 0 to 255.
 */
namespace CustomerPanel.Data.Repositories.Interfaces
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using CustomerPanel.Data.Infrastructure.Article.Responses;
    using CustomerPanel.Data.Infrastructure.CartImportPermission.Abstract;
    using CustomerPanel.Data.Model;
    using DatabaseAdditionalTypes;
    using Insight.Database;

    public interface ICartRepository
    {
        /// <summary>
        /// Returns a single dynamic object; skip and take page the items, so with ten per page,
        /// skip 20 and take 10 ask for the third page.
        /// </summary>
        Task<dynamic> GetCartDetails(byte languageId, int customerId, int contactId, string filter, byte cartId,
            byte selectedDocument, bool onlyItems, int skip, int take);

        /// <summary>
        /// Every parameter after cartId defaults to null, so the shortest call passes only
        /// customer, contact and cart.
        /// </summary>
        Task<Results<dynamic>> CheckDiscount(int customerId, int contactId, byte cartId, int? articleId = null,
            bool? calculateDiscount = null, short? unitNo = null);

        /// <summary>
        /// A four-argument AddCartHeader call always binds to this overload, because the other
        /// overload has no default values.
        /// </summary>
        Task<Results<dynamic>> AddCartHeader(int customerId, int contactId, byte cartId, int? warehouseId,
            int? fromQuote = null);

        /// <summary>
        /// Takes the same delivery, payment, VAT and company unit arguments as
        /// IDiscountRepository.CalculateHeaderDiscount.
        /// </summary>
        Task<Results<dynamic>> AddCartHeader(int customerId, int contactId, byte cartId, int? warehouseId,
            int deliveryMethodId, short paymentFormId, int paymentDate, int vatExport, string companyUnitPath, byte vatDirection);

        /// <summary>
        /// Takes ready discount amounts, finalPrice, kgoValue, a nullable itemId and a
        /// List&lt;Feature&gt;, and returns an int.
        /// </summary>
        Task<int> AddCartItems(byte languageId, int headerId, int? itemId, int customerId, int articleId, decimal quantity, short basePriceNo,
            decimal? finalPrice, string vatDirection, byte vatExport, string currency, decimal discount, decimal discountPromotion, decimal discountCorrection,
            int promotions, decimal? kgoValue, List<Feature> features, int? fromQuote, short unitDefault, string description);

        /// <summary>
        /// Replaces those amounts with delivery, payment, cost and calculation switches that
        /// largely match the inputs of IDiscountRepository.CalculateItemDiscount.
        /// </summary>
        Task<int> AddCartItems(byte languageId, int headerId, int customerId, int articleId, decimal quantity, short basePriceNo,
            string vatDirection, byte vatExport, string currency, List<Feature> features, int? fromQuote, short unitDefault,
            int deliveryMethodId, short paymentFormId, int paymentDate, double purchaseCost, string companyUnitPath,
            int priceWithoutKgo, int warehouseId, int reverseCharge, byte vatDirectionDiscount, int precision, int quantityPriceValue,
            int priceCalculatedDiscount, int calculateFromAccountantValues, int revenue, int discountRevenue);

        Task<IEnumerable<dynamic>> GetCartsSummary(int customerId, int contactId);
        Task<Results<dynamic>> GetEmailParameters(int customerId, int contactId);

        Task<bool> RemoveCart(int customerId, int contactId, byte cartId);

        /// <summary>
        /// Takes the same filter, cart and paging arguments as GetCartDetails, plus the item id,
        /// and likewise returns one dynamic object.
        /// </summary>
        Task<dynamic> RemoveCartItem(byte languageId, int customerId, int contactId, string filter, byte cartId,
            int itemId,
            int skip, int take);

        Task<IEnumerable<dynamic>> GetPaymentForms(byte languageId, int customerId, int contactId, byte cartId);

        Task<IEnumerable<dynamic>> GetShippingAddresses(int customerId, int contactId, byte cartId);
        Task<IEnumerable<dynamic>> GetDeliveryMethods(byte languageId, int customerId, int contactId, byte cartId);

        Task<Results<dynamic>> GetAttributesToFill(int dictionaryLangId, int customerId, int contactId, byte cartId,
            int documentTypeId, int itemId);

        Task<Results<dynamic, dynamic, dynamic>> GetCartItemDetails(byte languageId, int customerId, int contactId,
            byte cartId, int itemId);

        /// <summary>
        /// Returns a sequence of three-set Results. Here paymentFormId is a nullable byte holding 0
        /// to 255, while AddCartHeader takes it as a short.
        /// </summary>
        Task<IEnumerable<Results<dynamic, dynamic, dynamic>>> UpdateCartHeader(int customerId, int contactId,
            byte cartId, int skip, int take,
            byte changedField, int addressId, byte? completionEntirely, DateTime? receiptDate, string description,
            string descriptionSI, string deliveryMethod, string sourceNumber,
            string sourceNumberSI, byte? paymentFormId, DateTime? paymentDate, int?  warehouseId);

        Task<Results<dynamic>> GetCartItemsWithExceededStates(byte languageId, int customerId, int contactId,
            byte cartId);

        /// <summary>
        /// Receives the feature as one string, unlike the List&lt;Feature&gt; that AddCartItems
        /// takes.
        /// </summary>
        Task UpdateCartItem(int itemId, string feature, string description);

        Task UpdateAttribute(int headerId, int itemId, int attributeClassId, string value, byte documentId);

        Task<Results<dynamic, dynamic>> GetArticlesToCart(byte languageId, int customerId, int documentTypeId,
            int documentId);

        Task<bool> UpdateQuoteState(int customerId, int quoteId, string sourceNumber, short stateId, short? reasonForRejectionId);

        Task<Results<dynamic, dynamic, dynamic, dynamic>>
            UpdateItemQuantity(int customerId, int contactId, byte cartId, int itemId, decimal quantity);

        Task<Results<dynamic>> CheckUnits(int customerId, int contactId, byte cartId, int documentTypeId);

        Task<Results<dynamic>> GetDocumentAttributes(int headerId, byte languageId, int customerId, int contactId,
            byte cartId, byte documentId, int itemId);

        /// <summary>
        /// Returns the same response type as ProcessCheckPermissionToArticlesResults, the only
        /// synchronous member, which takes dynamic rows instead.
        /// </summary>
        Task<CheckArticlesPermissionsResponse> CheckArticlesPermissions(List<ArticleWithCartPosition> articelsIdList);
        CheckArticlesPermissionsResponse ProcessCheckPermissionToArticlesResults(IList<dynamic> set);
        Task<ICartImportPermission> CheckCartImportPermission(int customerId, int contactId, int? customerGroupId);
    }
}
