/*
 * Creates shopping cart headers and items and checks article permissions and discounts for the XL
 * variant. Each public method reads settings through GetConfiguration and passes them, with its
 * own arguments, to a database call on Manager.Connection. Optional numeric settings are passed as
 * null when their config value is null. The richer AddCartHeader and AddCartItems overloads first
 * compute discounts in code, through the discount repository or
 * ItemsRepositoryXL.CalculateArticleDiscount. The simpler overloads take the figures as given.
 * CheckArticlesPermissions hands its result rows to ProcessCheckPermissionToArticlesResults for
 * mapping.
 */
namespace CustomerPanel.Data.Repositories.XL
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using CustomerPanel.Data.DatabaseAdditionalTypes;
    using CustomerPanel.Data.Helpers;
    using CustomerPanel.Data.Infrastructure.Article.Responses;
    using CustomerPanel.Data.Infrastructure.Configuration.Abstract;
    using CustomerPanel.Data.Infrastructure.DiscountPermission.Concrete;
    using CustomerPanel.Data.Infrastructure.Languages.Concrete;
    using CustomerPanel.Data.Infrastructure.Languages.Const;
    using CustomerPanel.Data.Model;
    using CustomerPanel.Data.Repositories.Base;
    using CustomerPanel.Data.Repositories.Interfaces;
    using CustomerPanel.Data.Security;

    using Insight.Database;

    /// <summary>
    /// This repository create xl shopping cart.
    /// </summary>
    public partial class CartRepositoryXL : CartRepositoryBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CartRepositoryXL"/> class.
        /// </summary>
        /// <param name="manager"> The manager <see cref="ISqlConnectionManager"/>. </param>
        /// <param name="configurationProvider"> The configuration provider. </param>
        /// <param name="discountRepository"> The discount Repository. </param>
        public CartRepositoryXL(ISqlConnectionManager manager, IConfigurationProvider configurationProvider, IDiscountRepository discountRepository)
            : base(manager, configurationProvider, discountRepository)
        {
        }

        /// <inheritdoc/>
        public override async Task<Results<object>> AddCartHeader(int customerId, int contactId, byte cartId, int? warehouseId, int? fromQuote = null)
        {
            var config = await this.GetConfiguration();

            // A null CompanyUnitId stays null, so the database receives no company unit instead of
            // 0. WarehouseId has no such guard, and Convert.ToInt32 turns a null object into 0.
            var cUnitId = config["CompanyUnitId"] == null ? default(int?) : Convert.ToInt32(config["CompanyUnitId"]);
            var whDefault = Convert.ToInt32(config["WarehouseId"]);

            // This overload writes the header with both discount arguments set to 0 and passes the
            // two nulls and the trailing number as fixed values.
            return await this.Manager.Connection.AddCartHeader(customerId, contactId, cartId, warehouseId, 0, 0, null, null, cUnitId, whDefault, 600);
        }

        /// <inheritdoc/>
        public override async Task<Results<object>> AddCartHeader(int customerId, int contactId, byte cartId, int? warehouseId, int deliveryMethodId, short paymentFormId, int paymentDate, int vatExport, string companyUnitPath, byte vatDirection)
        {
            var config = await this.GetConfiguration();

            var cUnitId = config["CompanyUnitId"] == null ? default(int?) : Convert.ToInt32(config["CompanyUnitId"]);
            var whDefault = Convert.ToInt32(config["WarehouseId"]);

            // The header discount depends on delivery method, payment form, payment date, the VAT
            // export flag, company unit path and VAT direction. The returned collection must hold
            // at least two entries, because they are read by position below.
            var discounts = this._discountRepository.CalculateHeaderDiscount(customerId, deliveryMethodId, paymentFormId, paymentDate, vatExport, companyUnitPath, vatDirection);
            // Index 0 goes in as the discount and index 1 as the discount amount, in the same
            // argument slots the other overload fills with 0.
            var discount = discounts[0];
            var discountAmount = discounts[1];

            return await this.Manager.Connection.AddCartHeader(customerId, contactId, cartId, warehouseId, discount, discountAmount, null, null, cUnitId, whDefault, 600);
        }

        /// <inheritdoc/>
        public override async Task<int> AddCartItems(byte languageId, int headerId, int? itemId, int customerId, int articleId, decimal quantity, short basePriceNo, decimal? finalPrice, string vatDirection, byte vatExport, string currency, decimal discount, decimal discountPromotion, decimal discountCorrection, int promotions, decimal? kgoValue, List<Feature> features, int? fromQuote, short unitDefault, string description)
        {
            // The application language id is cast to ApplicationLanguage and translated to the ERP
            // language id. Both ids are then passed to the database.
            var erpLanguageId = ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage)languageId);

            // get default company unit
            var config = await this.GetConfiguration();

            // A null DefaultTwrGroup is passed as null, while a null IsReverseCharge becomes false
            // through Convert.ToBoolean.
            var defaultTwrGroup = config["DefaultTwrGroup"] == null ? default(int?) : Convert.ToInt32(config["DefaultTwrGroup"]);
            var isReverseCharge = Convert.ToBoolean(config["IsReverseCharge"]);

            // Caller-supplied price and discount figures are stored unchanged. Only the ERP
            // language and the two settings are added here.
            return await this.Manager.Connection.AddCartItems(languageId, headerId, itemId, customerId, articleId, quantity, basePriceNo, finalPrice, vatDirection, vatExport, currency, discount, discountPromotion, discountCorrection, promotions, kgoValue, features, fromQuote, unitDefault, description, erpLanguageId, null, defaultTwrGroup, isReverseCharge, 600);
        }

        /// <inheritdoc/>
        public override async Task<int> AddCartItems(byte languageId, int headerId, int customerId, int articleId, decimal quantity, short basePriceNo, string vatDirection, byte vatExport, string currency, List<Feature> features, int? fromQuote, short unitDefault, int deliveryMethodId, short paymentFormId, int paymentDate, double purchaseCost, string companyUnitPath, int priceWithoutKgo, int warehouseId, int reverseCharge, byte vatDirectionDiscount, int precision, int quantityPriceValue, int priceCalculatedDiscount, int calculateFromAccountantValues, int revenue, int discountRevenue)
        {
            var erpLanguageId = ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage)languageId);

            // get default company unit
            var config = await this.GetConfiguration();

            var defaultTwrGroup = config["DefaultTwrGroup"] == null ? default(int?) : Convert.ToInt32(config["DefaultTwrGroup"]);
            var isReverseCharge = Convert.ToBoolean(config["IsReverseCharge"]);
            // CalculateDiscount is kept as a nullable bool and goes, together with the database
            // permission result, into DiscountPermission.
            var calculateDiscount = config["CalculateDiscount"] == null ? default(bool?) : Convert.ToBoolean(config["CalculateDiscount"]);

            // The permission check uses the ContactId of the current identity, not a parameter, so
            // this overload needs IdentityService to return an identity.
            var discountPermission = new DiscountPermission(await this.Manager.Connection.CheckDiscountPermission(customerId, IdentityService.GetIdentity().ContactId, articleId, 600), calculateDiscount);
            // The quantity is converted from decimal to double for the calculation. The result
            // supplies the base and discount prices, currency, discount parts, promotions and
            // KgoValue stored below.
            var discount = ItemsRepositoryXL.CalculateArticleDiscount(customerId, articleId, Convert.ToDouble(quantity), currency, basePriceNo, deliveryMethodId, paymentFormId, paymentDate, vatExport, purchaseCost, companyUnitPath, priceWithoutKgo, warehouseId, reverseCharge, vatDirectionDiscount, precision, quantityPriceValue, priceCalculatedDiscount, calculateFromAccountantValues, revenue, discountRevenue, discountPermission);
            // With permission the discounted price is stored, otherwise the base price. For
            // example, with base 100 and discount price 90, the value 90 is stored only when
            // discountPermission.Value is true.
            var finalPrice = discountPermission.Value ? discount.DiscountPrice : discount.BasePrice;

            // The currency comes from the calculation result rather than the currency argument,
            // and itemId and description are passed as null.
            return await this.Manager.Connection.AddCartItems(languageId, headerId, null, customerId, articleId, quantity, basePriceNo, finalPrice, vatDirection, vatExport, discount.Currency, discount.DiscountEffective, discount.DiscountPromotion, discount.DiscountCorrection, discount.Promotions, discount.KgoValue, features, fromQuote, unitDefault, null, erpLanguageId, null, defaultTwrGroup, isReverseCharge, 600);
        }

        /// <inheritdoc/>
        public override async Task<CheckArticlesPermissionsResponse> CheckArticlesPermissions(List<ArticleWithCartPosition> articelsIdList)
        {
            // The customer is taken from the current identity, so the caller only supplies the
            // articles and their cart positions.
            var identity = IdentityService.GetIdentity();
            var config = await this.GetConfiguration();
            var defaultTwrGroup = config["DefaultTwrGroup"] == null ? default(int?) : Convert.ToInt32(config["DefaultTwrGroup"]);
            var companyUnitPath = config["CompanyUnitPath"]?.ToString();
            var calculateDiscount = config["CalculateDiscount"] == null ? default(bool?) : Convert.ToBoolean(config["CalculateDiscount"]);

            // Only the first result set, Set1, is used below.
            var results = await this.Manager.Connection.CheckPermissionToAddArticlesToCart(articelsIdList, identity.CustomerId, null, companyUnitPath, calculateDiscount, defaultTwrGroup, 600);

            return this.ProcessCheckPermissionToArticlesResults(results.Set1.ToList<object>());
        }

        /// <inheritdoc/>
        public override CheckArticlesPermissionsResponse ProcessCheckPermissionToArticlesResults(IList<object> set)
        {
            // An empty result gives a response built with the parameterless constructor rather
            // than with an empty list.
            if (set.Count == 0)
            {
                return new CheckArticlesPermissionsResponse();
            }

            // Each row provides ArticleId and CartPosition, and a database null position becomes
            // null. For example, a row with ArticleId 12 and a DBNull CartPosition maps to
            // ArticleWithCartPosition(null, 12), with the position first.
            return new CheckArticlesPermissionsResponse(((IEnumerable<dynamic>)set).Select(row => new { articleId = (int)row["ArticleId"], positionInCart = !Convert.IsDBNull(row["CartPosition"]) ? (int?)row["CartPosition"] : null }).Select(c => new ArticleWithCartPosition(c.positionInCart, c.articleId)).ToList());
        }

        ///<inheritdoc/>
        public override async Task<Results<object>> CheckDiscount(int customerId, int contactId, byte cartId, int? articleId, bool? calculateDiscount, short? unitNo)
        {
            var config = await this.GetConfiguration();

            // This configured CalculateDiscount is sent separately from the calculateDiscount
            // argument, so the database receives both the caller's value and the configured value.
            var calculateDiscountConfig = config["CalculateDiscount"] == null ? default(bool?) : Convert.ToBoolean(config["CalculateDiscount"]);
            var companyUnitPath = config["CompanyUnitPath"]?.ToString();
            var warehouseId = Convert.ToInt32(config["WarehouseId"]);
            var isReverseCharge = Convert.ToBoolean(config["IsReverseCharge"]);
            var withoutKgoId = config["WithoutKgo"] == null ? default(int?) : Convert.ToInt32(config["WithoutKgo"]);
            var precision = Convert.ToInt32(config["Precision"]);
            var priceCalculatedDiscount = config["PriceCalculatedDiscount"] == null ? default(int?) : Convert.ToInt32(config["PriceCalculatedDiscount"]);
            var quantityPriceValue = Convert.ToInt32(config["QuantityPriceValue"]);
            var cUnitId = config["CompanyUnitId"] == null ? default(int?) : Convert.ToInt32(config["CompanyUnitId"]);

            // Apart from the cart identifiers, article and unit, every discount input here comes
            // from configuration. In the richer AddCartItems overload, the caller supplies these
            // inputs instead.
            return await this.Manager.Connection.CheckDiscount(customerId, contactId, cartId, articleId, calculateDiscount, unitNo, calculateDiscountConfig, companyUnitPath, warehouseId, isReverseCharge, withoutKgoId, precision, priceCalculatedDiscount, quantityPriceValue, cUnitId, 600);
        }

        /// <inheritdoc/>
        public override async Task<Results<object, object>> GetArticlesToCart(byte languageId, int customerId, int documentTypeId, int documentId)
        {
            var config = await this.GetConfiguration();

            var calculateDiscount = config["CalculateDiscount"] == null ? default(bool?) : Convert.ToBoolean(config["CalculateDiscount"]);
            var companyUnitPath = config["CompanyUnitPath"]?.ToString();
            var warehouseId = Convert.ToInt32(config["WarehouseId"]);
            var defaultTwrGroup = config["DefaultTwrGroup"] == null ? default(int?) : Convert.ToInt32(config["DefaultTwrGroup"]);
            var isReverseCharge = Convert.ToBoolean(config["IsReverseCharge"]);

            // The query is keyed by customer, document type and document id. DefaultTwrGroup and
            // IsReverseCharge are the only settings it receives, and the other slots are null.
            return await this.Manager.Connection.GetArticlesToCart(customerId, documentTypeId, documentId, null, null, defaultTwrGroup, null, null, null, isReverseCharge, 600);
        }
    }
}
