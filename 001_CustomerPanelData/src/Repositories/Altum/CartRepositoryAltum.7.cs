using Comarch.B2.Core.Interfaces;
using Comarch.B2.CustomerPanel.Data.InsightSqlServer;
using Comarch.B2.CustomerPanel.Data.InsightSqlServer.DTO.Kernel;
using Comarch.B2.CustomerPanel.Data.InsightSqlServer.DTO.Kernel.Request;
using Comarch.B2.CustomerPanel.Data.InsightSqlServer.DTO.Sales.Request;
using Comarch.B2.CustomerPanel.Data.InsightSqlServer.Sql.Base.Cart;
using Comarch.B2.CustomerPanel.Data.InsightSqlServer.Sql.Kernel;
using CustomerPanel.Altum.XL.Common;
using CustomerPanel.Altum.XL.Common.Constants;
using CustomerPanel.Altum.XL.Common.Models;
using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.Models;
using CustomerPanel.Models.ApiModels.Shared.Request;
using CustomerPanel.Models.Kernel;
using Insight.Database;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CustomerPanel.Data.Repositories.Altum
{
    /// <summary>
    /// Provides method for cart-depended operations.
    /// </summary>
    public partial class CartRepositoryAltum : CartRepositoryBase
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="CartRepositoryAltum"/> class.
        /// </summary>
        /// <param name="kernelFactory">The kernel factory.</param>
        /// <param name="salesFactory">The sales factory.</param>
        public CartRepositoryAltum(IKernelDatabaseFactory<CartAltumApi> kernelFactory, ISalesDatabaseFactory<CartAltumApi> salesFactory)
            : base(kernelFactory, salesFactory)
        {
        }
        #endregion
        #region GetCartListAsync
        /// <summary>
        /// Gets cart list asynchronously.
        /// </summary>
        /// <param name="customerId">The customer id.</param>
        /// <param name="contactId">Kernel contact id.</param>
        /// <param name="cartType">Type of the cart.</param>
        /// <returns>Task with request result.</returns>
        public async Task<KernelApiResponse<List<InsightCart>>> GetCartListAsync(int customerId, int contactId, CartApiType cartType)
        {
            // Zeros and null take the base overload's unfiltered path for these arguments; only
            // the metal cart, if any, is changed afterwards, and the same response object is
            // returned.
            var cartResponse = await GetCartListAsync(customerId, contactId, 0, 0, cartType, null).ConfigureAwait(false);
            if (cartResponse.StatusCode == StatusCode.OK && cartResponse.ResponseObject != null)
            {
                // SingleOrDefault throws if more than one cart matches the metal cart id, so at
                // most one metal cart is expected per list.
                InsightCart metal = cartResponse.ResponseObject.SingleOrDefault(x => x.Info.CartId == (int)CartTypeAltumEnum.Metal);
                // Built before the metal check, so it is created even when no metal cart is
                // present; only the sales factory is passed.
                var itemRepo = new ItemRepository(null, SalesFactory);
                if (metal != null)
                {
                    // Prices are fetched only when a metal cart exists, so other carts cost no
                    // extra call.
                    var goldAndSilverPrice = await itemRepo.GetGoldAndSilverPriceAsync().ConfigureAwait(false);
                    // The price response's status is not checked here; its ResponseObject is
                    // handed on as is.
                    SetMetalPrice(metal.ItemPacks, goldAndSilverPrice.ResponseObject);
                }
            }
            // Non-OK or empty responses are returned unchanged.
            return cartResponse;
        }
        #endregion
    }
}
