/*
 * Drives the XL and Altum item repositories against an in-memory ERP built from a seed file. It
 * checks how article details, article lists, the unit converter and prices answer for access and
 * price-list membership. Items builds each repository over a private copy of the default seed in
 * which article 3 has lost its prices, so every case starts from the same data. The configuration
 * is one dictionary merged from the seed's global settings and its first customer's settings, and
 * the nested Configuration class serves it for any customer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Web;
using CustomerPanel.Data.Infrastructure.Configuration.Abstract;
using CustomerPanel.Data.Infrastructure.Configuration.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Concrete;
using CustomerPanel.Data.Model;
using CustomerPanel.Data.Repositories.Altum;
using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.Data.Repositories.XL;
using CustomerPanel.Security;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CustomerPanel.Tests
{
    /// <summary>The branches the item repositories take on the procedures' answers, for JAN of DEMO (customer 1).</summary>
    public class ItemsRuleTests
    {
        /// <summary>An items repository of the flavour over a fresh copy of the seed whose article 3 has no prices
        /// (it is in no price list); the configuration is the seeded one of customer 1.</summary>
        private static ItemsRepositoryBase Items(bool altum)
        {
            var seed = JObject.Parse(File.ReadAllText(ErpDatabase.ErpConnectionManager.DefaultSeedPath()));
            // Emptying the prices of article 3 is what splits the flavours below: XL still grants
            // access to it but reports it outside the price list, while Altum refuses it outright.
            seed["articles"].First(a => (int)a["Id"] == 3)["Prices"] = new JArray();
            // A new GUID per call gives every repository its own seed file, so the change above
            // and any writes stay within one test.
            var path = Path.Combine(Path.GetTempPath(), "seed-" + Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(path, seed.ToString());
            // Global settings come first and the customer's are appended after them. ToDictionary
            // throws on a name present in both sections, and the JValue cast fails for any setting
            // whose value is an object or an array.
            var configuration = new Configuration(((JObject)seed["globalConfiguration"]).Properties()
                .Concat(((JObject)seed["customerConfigurations"][0]).Properties()).ToDictionary(p => p.Name, p => ((JValue)p.Value).Value));
            SignedInRequest.Start();
            var erp = new ErpDatabase.ErpConnectionManager(path);
            return altum ? new ItemsRepositoryAltum(erp, configuration, null) : (ItemsRepositoryBase)new ItemsRepositoryXL(erp, configuration, null);
        }

        [Theory]
        [InlineData(false, 4, true, true)]
        [InlineData(false, 6, false, false)]
        [InlineData(false, 3, true, false)]
        [InlineData(false, 999, false, false)]
        [InlineData(true, 4, true, true)]
        [InlineData(true, 6, false, false)]
        [InlineData(true, 3, false, false)]
        [InlineData(true, 999, false, false)]
        public async Task OnlyAVisibleArticleOfThePriceListIsShown(bool altum, int articleId, bool haveAccess, bool inPriceList)
        {
            // Article 4 is visible and priced, 6 is not visible, and 999 does not exist; only the
            // visible, priced article passes both checks.
            var details = await Items(altum).GetArticleDetails(1, articleId, 1, 1, 1, 1, 1, new List<Feature>());
            Assert.Equal(new[] { haveAccess, inPriceList }, new[] { details.HaveAccess, details.ItemExistsInCurrentPriceList });
        }

        [Theory]
        [InlineData(false, 99, 0, false, false, 0)]
        [InlineData(false, 0, 0, true, true, 2)]
        [InlineData(false, 5, 2, true, false, 1)]
        [InlineData(true, 99, 0, false, false, 0)]
        [InlineData(true, 0, 0, true, true, 2)]
        [InlineData(true, 5, 2, true, false, 1)]
        public async Task AnUnknownGroupIsRefusedAndAPageSaysWhetherMoreFollow(bool altum, int groupId, int warehouseId, bool haveAccess, bool hasMore, int count)
        {
            // Pages hold at most two rows here. Group 0 fills a page of two and reports more to
            // follow, group 5 in warehouse 2 gives a single row and nothing more, and unknown
            // group 99 is refused with no items.
            var list = await Items(altum).GetArticleList(1, 1, 1, 1, groupId, "", warehouseId, true, false, new List<Feature>(), new List<Feature>(), 0, 2);
            Assert.Equal(new[] { haveAccess, hasMore }, new[] { list.HaveAccess, list.HasMore });
            // Items is null on a refusal, so the row count is taken as zero then.
            Assert.Equal(count, list.Items == null ? 0 : JToken.FromObject(list.Items)["Set1"].Count());
        }

        [Theory]
        [InlineData(false, 1, true)]
        [InlineData(false, 3, false)]
        [InlineData(true, 1, true)]
        [InlineData(true, 3, false)]
        public async Task TheUnitConverterAnswersOnlyForAnArticleOfThePriceList(bool altum, int articleId, bool inPriceList)
        {
            var converted = await Items(altum).GetUnitConverter(1, 1, 1, 1, articleId, 0, new List<Feature>(), 1);
            Assert.Equal(inPriceList, converted.ItemExistsInCurrentPriceList);
        }

        [Theory]
        [InlineData(4, "opak", true, "35.00", "50")]
        [InlineData(4, "kg", false, null, null)]
        [InlineData(6, "", false, "899", "2")]
        public async Task AltumPricesAndStockAreInTheUnitAsked(int articleId, string unit, bool inPriceList, string price, string stock)
        {
            // Article 4 asked in packs answers 35.00 net with 50 in stock. Asked in a unit it does
            // not have, it still yields a row, but with no price or stock and outside the price
            // list.
            var prices = await Items(true).GetPricesAsync(1, 1, articleId, unit, new List<Feature>(), 1);
            var row = JToken.FromObject(prices.Items)["Set1"][0];
            Assert.Equal(inPriceList, prices.ItemExistsInCurrentPriceList);
            Assert.Equal(new[] { price, stock }, new[] { (string)row["NetPrice"], (string)row["StockLevel"] });
        }

        [Fact]
        public async Task XlPricesOfAnArticleOutsideThePriceListSkipTheDiscountCalculation()
        {
            // Article 6 lies outside the price list, so the answer must say so even though every
            // pricing argument is supplied.
            var prices = await Items(false).GetPricesAsync(1, 1, 6, 1, 0, 0, 0, 0, "1", 0, 1, 0, 0, 2, 0, 0, new List<Feature>(), 1);
            Assert.False(prices.ItemExistsInCurrentPriceList);
        }

        /// <summary>
        /// Serves the same merged dictionary for every customer and as the global settings, and
        /// gives no e-mail configuration.
        /// </summary>
        private class Configuration : IConfigurationProvider
        {
            private readonly IReadOnlyDictionary<string, object> _values;

            public Configuration(Dictionary<string, object> values)
            {
                _values = values;
            }

            public Task<IReadOnlyDictionary<string, object>> GetConfiguration(CustomerIdentifier customerIdentifier)
            {
                return Task.FromResult(_values);
            }

            public Data.Infrastructure.Configuration.Concrete.EmailConfiguration GetEmailConfiguration()
            {
                return null;
            }

            public IReadOnlyDictionary<string, object> GetGlobalConfiguration()
            {
                return _values;
            }
        }
    }
}
