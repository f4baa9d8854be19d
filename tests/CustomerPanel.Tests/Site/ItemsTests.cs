/*
 * Builds catalogue and promotion URLs and parses their answers, then checks them against the XL
 * and Altum sites in separate classes. The classes are separate because the answers differ:
 * promotions are wrapped in "results" on XL but in "list" and "promotion" on Altum, and the unit
 * converter's price has four decimals on XL but two on Altum. Each test signs in with a fresh
 * client from its collection's shared site.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CustomerPanel.Tests.Site
{
    /// <summary>The catalogue, one article, filter profiles and promotions as the client asks for them.</summary>
    internal static class ItemsRequests
    {
        /// <summary>
        /// Fixed to cart 1 and the first 10 rows, with no features or attributes. The bool is
        /// interpolated as True or False. The filter is inserted without escaping, so it must
        /// already be URL-safe.
        /// </summary>
        public static string List(int groupId, string filter, int warehouseId, bool onlyAvailable) =>
            $"api/Items?cartId=1&groupId={groupId}&filter={filter}&warehouseId={warehouseId}&onlyAvailable={onlyAvailable}&filterInGroup=false&features=&attributes=&skip=0&top=10";

        /// <summary>
        /// Filters on name and code only, across all groups, brands and warehouses, returning the
        /// first 10 rows.
        /// </summary>
        public static string Promotion(int id, string filter) =>
            $"api/Promotions/{id}?groupId=0&filter={filter}&isNameFiltered=true&isCodeFiltered=true&isProducerFiltered=false&isDescriptionFiltered=false"
            + "&isBrandFiltered=false&brandId=0&warehouseId=0&onlyAvailable=false&filterInGroup=false&features=&attributes=&skip=0&top=10&getFilter=false&updateFilter=false";

        /// <summary>
        /// GetStringAsync throws when the status is not a success, so the tests that expect a
        /// refusal call GetAsync instead.
        /// </summary>
        public static async Task<JToken> Json(this HttpClient client, string url) => JToken.Parse(await client.GetStringAsync(url));

        /// <summary>
        /// Takes each row's code in order. A row without a code gives a null entry.
        /// </summary>
        public static string[] Codes(this JToken rows) => rows.Select(r => (string)r["code"]).ToArray();
    }

    [Collection("XL site")]
    public class XlItemsTests
    {
        private readonly XlSiteFixture _site;

        public XlItemsTests(XlSiteFixture site)
        {
            _site = site;
        }

        [Fact]
        public async Task ASearchPhraseNarrowsTheCatalogueThroughTheIndex()
        {
            var client = await _site.SignedInClient();
            // The phrase is answered through the search index service that the fixture starts.
            Assert.Equal(new[] { "WIE-100", "WIE-200" }, (await client.Json(ItemsRequests.List(0, "wiertarka", 0, false)))["items"]["set1"].Codes());
            // An unmatched phrase leaves the whole items token empty, not just its set1.
            Assert.Empty((await client.Json(ItemsRequests.List(0, "nieznane", 0, false)))["items"]);
        }

        [Fact]
        public async Task AFilterProfileIsSavedReadAndRemoved()
        {
            var client = await _site.SignedInClient();
            var body = "{\"FilterId\":0,\"ProfileName\":\"Wiertarki\",\"SearchText\":\"wiert\",\"OnlyAvailable\":true,\"GroupId\":2}";
            // The id is the raw answer text. It equals the profile's filterId only while the id
            // comes back as an unquoted number.
            var id = (await (await client.PostAsync("api/Items/filters", new StringContent(body, Encoding.UTF8, "application/json"))).Content.ReadAsStringAsync());
            var profile = await client.Json("api/Items/filters/default");
            // filterName carries the profile's SearchText, not its ProfileName.
            Assert.Equal(new[] { id, "wiert" }, new[] { (string)profile["filterId"], (string)profile["filter"]["filterName"] });
            Assert.Equal("true", await (await client.DeleteAsync("api/Items/filters/remove/" + id)).Content.ReadAsStringAsync());
            // After the removal no profiles are left, so this user has none before the test.
            Assert.Empty(await client.Json("api/Items/filters"));
        }

        [Fact]
        public async Task AnArticleIsShownInTheUnitAskedAndAHiddenOneIsRefused()
        {
            var client = await _site.SignedInClient();
            var article = (await client.Json("api/Items/4?cartId=1&unitNo=1&warehouseId=1&features="))["set1"][0];
            // The string casts compare the token text, so the two-decimal formatting is part of
            // what is checked.
            Assert.Equal(new[] { "35.00", "50" }, new[] { (string)article["netPrice"], (string)article["stockLevel"] });
            Assert.Equal("35.0000", (string)(await client.Json("api/Items/unitconverter?cartId=1&id=4&unitNo=1&features=&warehouseId=1"))[0]["netPrice"]);
            Assert.Equal(HttpStatusCode.Forbidden, (await client.GetAsync("api/Items/6?cartId=1&unitNo=0&warehouseId=&features=")).StatusCode);
            var prices = "api/Items/pricesAsync?articleId=6&quantity=1&deliveryMethodId=0&paymentFormId=0&paymentDate=0&vatExport=0&companyUnitPath=1"
                + "&withoutKgo=0&warehouseId=1&reverseCharge=0&vatDirection=0&precision=2&quantityPriceValue=0&priceCalculatedDiscount=0";
            // Prices for the hidden article 6 answer 204 with no body.
            Assert.Equal(HttpStatusCode.NoContent, (await client.GetAsync(prices)).StatusCode);
        }

        [Fact]
        public async Task APromotionListsItsArticlesAtThePromotionalPrice()
        {
            var client = await _site.SignedInClient();
            Assert.Equal(1, (int)(await client.Json("api/Promotions?filter=zimowa&skip=0&top=10&getFilter=false&updateFilter=false"))["results"]["set1"][0]["id"]);
            var articles = (await client.Json(ItemsRequests.Promotion(1, "sruba")))["results"]["set5"];
            Assert.Equal(new[] { "SRU-M6" }, articles.Codes());
            // The decimal cast accepts the price whether it arrives as a number or as a string.
            Assert.Equal(0.30m, (decimal)articles[0]["netPrice"]);
        }
    }

    [Collection("Altum site")]
    public class AltumItemsTests
    {
        private readonly AltumSiteFixture _site;

        public AltumItemsTests(AltumSiteFixture site)
        {
            _site = site;
        }

        [Fact]
        public async Task AGroupListsTheArticlesInStockOfTheWarehouse()
        {
            var client = await _site.SignedInClient();
            // Group 5 in warehouse 2, limited to articles in stock, leaves only SRU-M6. Unknown
            // group 99 is refused with 403.
            Assert.Equal(new[] { "SRU-M6" }, (await client.Json(ItemsRequests.List(5, "", 2, true)))["items"]["set1"].Codes());
            Assert.Equal(HttpStatusCode.Forbidden, (await client.GetAsync(ItemsRequests.List(99, "", 0, false))).StatusCode);
        }

        [Fact]
        public async Task AnArticleIsShownInTheUnitAskedAndAHiddenOneIsRefused()
        {
            var client = await _site.SignedInClient();
            var article = (await client.Json("api/Items/4?cartId=1&unitNo=1&warehouseId=1&features="))["set1"][0];
            Assert.Equal(new[] { "35.00", "50" }, new[] { (string)article["netPrice"], (string)article["stockLevel"] });
            // Altum prices the article in the unit given by name and per warehouse. Warehouse 2
            // reports a stock of 20, where warehouse 1 reports 50.
            var prices = (await client.Json("api/Items/pricesAsyncAltum?articleId=4&unit=opak&features=&warehouseId=2"))["set1"][0];
            Assert.Equal(new[] { "35.00", "20" }, new[] { (string)prices["netPrice"], (string)prices["stockLevel"] });
            var converted = (await client.Json("api/Items/unitconverter?cartId=1&id=4&unitNo=1&features=&warehouseId=1"))[0];
            Assert.Equal(new[] { "35.00", "50" }, new[] { (string)converted["netPrice"], (string)converted["stockLevel"] });
            Assert.Equal(HttpStatusCode.Forbidden, (await client.GetAsync("api/Items/6?cartId=1&unitNo=0&warehouseId=&features=")).StatusCode);
        }

        [Fact]
        public async Task APromotionListsItsArticlesAtThePromotionalPrice()
        {
            var client = await _site.SignedInClient();
            Assert.Equal(1, (int)(await client.Json("api/Promotions?filter=&skip=0&top=10&getFilter=false&updateFilter=false"))["list"]["set1"][0]["id"]);
            Assert.Equal(new[] { "WIE-100", "WIE-200", "SRU-M6" }, (await client.Json(ItemsRequests.Promotion(1, "")))["promotion"]["set5"].Codes());
        }
    }
}
