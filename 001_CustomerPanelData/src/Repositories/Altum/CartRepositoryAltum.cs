using System.Collections.Generic;
using System.Threading.Tasks;
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Configuration.Abstract;
using CustomerPanel.Data.Infrastructure.Languages.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Const;
using CustomerPanel.Data.Model;
using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.Data.Repositories.Interfaces;
using CustomerPanel.Data.Security;
using Insight.Database;

namespace CustomerPanel.Data.Repositories.Altum
{
    public partial class CartRepositoryAltum : CartRepositoryBase
    {
        #region Constructor
        public CartRepositoryAltum(ISqlConnectionManager manager,
                                        IConfigurationProvider configurationProvider,
                                        IDiscountRepository discountRepository) : base(manager, configurationProvider, discountRepository)
        {
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Creates a cart header with the two numeric slots set to 0, optionally linked to a quote.
        /// </summary>
        public override async Task<Results<object>> AddCartHeader(int customerId, int contactId, byte cartId, int? warehouseId, int? fromQuote = null)
        {
            // The customer group always comes from the current identity, so the header is bound to
            // the caller's group, not to an argument.
            return await Manager.Connection.AddCartHeader(customerId, contactId, cartId, warehouseId, 0, 0, fromQuote, IdentityService.GetIdentity().CustomerGroupId);
        }

        public override async Task<Results<object>> AddCartHeader(int customerId, int contactId, byte cartId, int? warehouseId, int deliveryMethodId, short paymentFormId, int paymentDate, int vatExport, string companyUnitPath, byte vatDirection)
        {
            // Only customer, contact, cart and warehouse reach the call; the delivery, payment,
            // VAT and company unit arguments are not passed, and the two numeric slots get 0 as in
            // the shorter overload.
            return await Manager.Connection.AddCartHeader(customerId, contactId, cartId, warehouseId, 0, 0, null, IdentityService.GetIdentity().CustomerGroupId);
        }

        public override async Task<int> AddCartItems(byte languageId, int headerId, int? itemId, int customerId, int articleId, decimal quantity, short basePriceNo, decimal? finalPrice, string vatDirection, byte vatExport, string currency, decimal discount, decimal discountPromotion, decimal discountCorrection, int promotions, decimal? kgoValue, List<Feature> features, int? fromQuote, short unitDefault, string description)
        {
            // The ERP interface must be initialized before items are added; it is set up once, on
            // first use, from the company unit of the current customer group.
            if (!AltumApi.IsInitialized)
            {
                AltumApi.InitializeAltumApi(await Manager.Connection.GetCompanyUnitId(IdentityService.GetIdentity().CustomerGroupId));
            }

            // The language id is cast to ApplicationLanguage, so it must match a defined language
            // for the ERP language lookup to resolve.
            return await Manager.Connection.AddCartItems(languageId, headerId, itemId, customerId, articleId, quantity, basePriceNo, finalPrice, vatDirection, vatExport, currency, discount, discountPromotion, discountCorrection, promotions, kgoValue, features, fromQuote, unitDefault, description, ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage)languageId), IdentityService.GetIdentity().CustomerGroupId);
        }

        public override async Task<int> AddCartItems(byte languageId, int headerId, int customerId, int articleId, decimal quantity, short basePriceNo, string vatDirection, byte vatExport, string currency, List<Feature> features, int? fromQuote, short unitDefault, int deliveryMethodId, short paymentFormId, int paymentDate, double purchaseCost, string companyUnitPath, int priceWithoutKgo, int warehouseId, int reverseCharge, byte vatDirectionDiscount, int precision, int quantityPriceValue, int priceCalculatedDiscount, int calculateFromAccountantValues, int revenue, int discountRevenue)
        {
            if (!AltumApi.IsInitialized)
            {
                AltumApi.InitializeAltumApi(await Manager.Connection.GetCompanyUnitId(IdentityService.GetIdentity().CustomerGroupId));
            }

            // Of this overload's arguments only those shown are forwarded; pricing, discount, cost
            // and revenue values are dropped, item id, final price and KGO value go as null, the
            // four discount and promotion values as 0, and the description as an empty string.
            return await Manager.Connection.AddCartItems(languageId, headerId, null, customerId, articleId, quantity, basePriceNo, null, vatDirection, vatExport, currency, 0, 0, 0, 0, null, features, fromQuote, unitDefault, string.Empty, ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage)languageId), IdentityService.GetIdentity().CustomerGroupId);
        }

        public override async Task<IEnumerable<object>> GetCartsSummary(int customerId, int contactId)
        {
            // Only the first result set of the summary is returned; any further sets are
            // discarded.
            return (await Manager.Connection.GetCartSummary(null, customerId, contactId, false, false, IdentityService.GetIdentity().CustomerGroupId)).Set1;
        }

        /// <summary>
        /// Removal is scoped by customer, contact, cart number and the caller's customer group.
        /// </summary>
        public override async Task<bool> RemoveCart(int customerId, int contactId, byte cartId)
        {
            return await Manager.Connection.RemoveCart(customerId, contactId, cartId, IdentityService.GetIdentity().CustomerGroupId);
        }
        #endregion
    }
}
