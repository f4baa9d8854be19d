/*
 * Places real orders from a filled cart through the XL and Altum order repositories, and checks
 * the order permission procedure, against an in-memory ERP read from a seed file. Each test
 * instance copies the build's seed.json to its own temp file, so orders, carts and edited tables
 * start fresh per test. The nested PlacingOrders classes run only the steps of AddOrder that
 * follow its licence check and expose them as Place. FillCart must run first, since both placing
 * and the permission check read cart 1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Web;
using CustomerPanel.Data.DatabaseAdditionalTypes;
using CustomerPanel.Data.Infrastructure.Attachments.Concrete;
using CustomerPanel.Data.Infrastructure.Configuration.Abstract;
using CustomerPanel.Data.Infrastructure.Configuration.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Concrete;
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Model;
using CustomerPanel.Data.Repositories.Altum;
using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.Data.Repositories.Interfaces;
using CustomerPanel.Data.Repositories.XL;
using CustomerPanel.IndexServiceInterface;
using CustomerPanel.Security;
using Insight.Database;
using Xunit;

namespace CustomerPanel.Tests
{
    /// <summary>Placing an order from a cart behind the licence check (the code AddOrder runs after it), and the
    /// outcomes of the order permission check. JAN (contact 1) of DEMO (customer 1) fills cart 1 of a fresh seed.</summary>
    public class OrdersRuleTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this file name, and the seed copy behind
        /// it, is unique per test.
        /// </summary>
        private readonly string _seed = Path.Combine(Path.GetTempPath(), "seed-" + Guid.NewGuid().ToString("N") + ".json");
        private readonly ISqlConnectionManager _manager;
        private readonly IConfigurationProvider _xlConfiguration;

        public OrdersRuleTests()
        {
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.json"), _seed);
            _manager = new ErpDatabase.ErpConnectionManager(_seed);
            var setter = new ConfigurationSetter(new ConfigurationRepositoryXL(_manager));
            // The global configuration is put in its holder and the active languages are set
            // before the XL provider is built from the same setter; Wait blocks the constructor
            // until the load ends.
            setter.SetGlobalConfigurationInHolder().Wait();
            ActiveLanguagesHolder.SetActiveLanguages(null);
            _xlConfiguration = new ConfigurationProviderXL(setter);
        }

        /// <summary>Cart 1 with 2 drills (article 1) and 3 packs of 100 screws (article 4, unit 1; 300 base units).</summary>
        private static async Task FillCart(CartRepositoryBase carts, int otherArticleId = 4, short otherUnit = 1)
        {
            // The new cart's id comes back in the first row of the first result set and ties the
            // two lines below to it.
            var headerId = Convert.ToInt32(((dynamic)(await carts.AddCartHeader(1, 1, 1, null)).Set1[0])["HeaderId"]);
            await carts.AddCartItems(1, headerId, null, 1, 1, 2m, 0, null, "N", 0, "PLN", 0, 0, 0, 0, null, new List<Feature>(), null, 0, "");
            // The second line is entered as 300 in unit 1; with the default article 4 it becomes 3
            // packs of 100 on the order.
            await carts.AddCartItems(1, headerId, null, 1, otherArticleId, 300m, 0, null, "N", 0, "PLN", 0, 0, 0, 0, null, new List<Feature>(), null, otherUnit, "");
        }

        private async Task<FastExpando> NewOrder()
        {
            // Only orders dated today are listed, and Single requires the fresh seed to hold
            // exactly the one just placed.
            var orders = await _manager.Connection.GetOrderList(new List<ResultIds>(), 1, 1, 1, -1, DateTime.Today, DateTime.Today, 0, 20);
            return Assert.Single(orders.Set1);
        }

        private async Task AssertPlaced(Results<object> placed)
        {
            var order = await NewOrder();
            Assert.Equal(Convert.ToInt32(((dynamic)placed.Set1[0])["Id"]), Convert.ToInt32(order["Id"]));
            Assert.StartsWith("ZS/", (string)order["Number"]);
            // The carts tests give 568 net for 2 drills and 2 packs and 673 for 5 packs, so a pack
            // costs 35 and a drill 249; here 2×249 + 3×35 = 603.
            Assert.Equal(603m, (decimal)order["NetValue"]);
            var lines = (await _manager.Connection.GetOrderDetails(1, 1, 1, Convert.ToInt32(order["Id"]))).Set5;
            Assert.Equal(new[] { "WIE-100:2", "SRU-M6:3" }, lines.Select(l => l["Code"] + ":" + Convert.ToDecimal(l["Quantity"])));
            // Placing the order must empty the cart, so its summary comes back with no rows.
            Assert.Empty((await _manager.Connection.GetCartSummary(null, 1, 1, false, false)).Set1);
        }

        [Fact]
        public async Task XlWritesTheOrderOfTheCartThroughTheXlApi()
        {
            SignedInRequest.Start();
            var carts = new CartRepositoryXL(_manager, _xlConfiguration, new DiscountRepositoryXL());
            await FillCart(carts);
            var orders = new PlacingOrdersXL(_manager, carts, _xlConfiguration);
            await AssertPlaced(await orders.Place(1));
        }

        [Fact]
        public async Task AltumWritesTheOrderOfTheCart()
        {
            SignedInRequest.Start();
            var configuration = new ConfigurationProviderAltum(new ConfigurationSetter(new ConfigurationRepositoryAltum(_manager)));
            var carts = new CartRepositoryAltum(_manager, configuration, new DiscountRepositoryAltum());
            await FillCart(carts);
            var placed = await new PlacingOrdersAltum(_manager, carts, configuration).Place(1);
            // A new signed-in request is begun before the checks read the order back.
            SignedInRequest.Start();
            await AssertPlaced(placed);
        }

        [Theory]
        [InlineData("hidden", 1, false, false)]
        [InlineData("no payment form", 0, true, false)]
        [InlineData("no stock", 0, false, true)]
        public async Task OrderPermission(string change, int forbidden, bool parametersMissing, bool stockExceeded)
        {
            SignedInRequest.Start();
            // Unit 0 is passed instead of packs. The "no stock" case swaps article 4 for article 5
            // so that the stock check has something to exceed.
            await FillCart(new CartRepositoryXL(_manager, _xlConfiguration, new DiscountRepositoryXL()), change == "no stock" ? 5 : 4, 0);
            // The store is found by the seed's full path, and these table edits happen after the
            // cart is filled, just before the permission check reads them.
            var erp = Erp.ErpStore.Find(Path.GetFullPath(_seed));
            if (change == "hidden")
                erp.Table("articles").First(a => (int)a["Id"] == 4)["HiddenFromCustomers"] = new List<object> { 1 };
            if (change == "no payment form")
                erp.Table("carts").Single()["PaymentFormId"] = null;
            // The second position names the same article as the cart's second line, 4 or 5.
            var articles = new List<ArticleWithCartPosition> { new ArticleWithCartPosition(1, 1), new ArticleWithCartPosition(2, change == "no stock" ? 5 : 4) };

            // Set1 lists the forbidden positions, Set2 flags a missing delivery method and payment
            // form, and Set3 flags exceeded stock with ordering blocked; each case trips exactly
            // one of them.
            var result = await _manager.Connection.CheckOrderPermission(1, 1, 1, articles);
            Assert.Equal(forbidden, result.Set1.Count);
            Assert.Equal(parametersMissing, (bool)((dynamic)result.Set2[0])["DeliveryMethodAndPaymentFormAreEmpty"]);
            Assert.Equal(stockExceeded, (bool)result.Set3[0]["ExceededStockLevelAndOrderingIsBlocked"]);
        }

        /// <summary>What XL's AddOrder does after the licence check: the API parameters, then the order through the XL API.</summary>
        private class PlacingOrdersXL : OrdersRepositoryXL
        {
            public PlacingOrdersXL(ISqlConnectionManager manager, ICartRepository carts, IConfigurationProvider configuration)
                : base(manager, carts, configuration, new GetAttachmentHashGenerator())
            {
            }

            /// <summary>
            /// Builds the API parameters for customer and contact 1, passing the XL configuration,
            /// and then writes the order of the given cart with them.
            /// </summary>
            public async Task<Results<object>> Place(byte cartId)
            {
                var parameters = await AddOrderOrGetApiParameters(1, 1, 1, cartId, await GetConfiguration());
                return await AddApiOrder(1, 1, 1, cartId, parameters);
            }
        }

        /// <summary>What Altum's AddOrder does after the licence check.</summary>
        private class PlacingOrdersAltum : OrdersRepositoryAltum
        {
            public PlacingOrdersAltum(ISqlConnectionManager manager, ICartRepository carts, IConfigurationProvider configuration)
                : base(manager, carts, configuration, new GetAttachmentHashGenerator())
            {
            }

            public async Task<Results<object>> Place(byte cartId)
            {
                // Unlike XL, Altum builds the parameters without the configuration.
                var parameters = await AddOrderOrGetApiParameters(1, 1, 1, cartId);
                return await AddApiOrder(1, 1, 1, cartId, parameters);
            }
        }
    }
}
