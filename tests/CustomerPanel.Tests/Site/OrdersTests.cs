/*
 * Checks listing, details and states of the seeded orders, the demo-mode refusal of placing and
 * confirming, and closing and removing with and without the anti-forgery header. The abstract
 * class holds the tests, and the subclasses run them once on each flavour's shared site, so the
 * order closed here stays closed for later tests in that collection.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CustomerPanel.Tests.Site
{
    /// <summary>The orders of DEMO: 1 (new, JAN), 2 (in progress, ANNA), 3 (closed).</summary>
    public abstract class OrdersTests
    {
        /// <summary>
        /// The same query tail as DocumentsTests.Range.
        /// </summary>
        private const string Dates = "dateFrom=2026-01-01&dateTo=2026-12-31&skip=0&top=20&getFilter=false&updateFilter=false&controlDate=false";
        private readonly SiteFixture _site;

        protected OrdersTests(SiteFixture site)
        {
            _site = site;
        }

        [Fact]
        public async Task ListPendingDetailsAndStates()
        {
            var client = await _site.SignedInClient();
            var list = JObject.Parse(await client.GetStringAsync("api/Orders?filter=&stateId=1&" + Dates));
            Assert.Equal(new[] { "ZS/1/2026" }, list.SelectTokens("$..set1[*].number").Select(t => (string)t));

            var pending = JObject.Parse(await client.GetStringAsync("api/Orders?filter=&" + Dates)).SelectTokens("$..set1[*].documentId").Select(t => (int)t).ToList();
            // Without a state, order 1 yields two set1 rows and the closed order 3 none.
            Assert.Equal(2, pending.Count(id => id == 1));
            Assert.DoesNotContain(3, pending);

            var details = JObject.Parse(await client.GetStringAsync("api/Orders/1"));
            Assert.Equal(new[] { "498.00", "105.00" }, details["set5"].Select(l => (string)l["netValue"]));
            // An unknown order answers an empty line set, not an error.
            Assert.Empty(JObject.Parse(await client.GetStringAsync("api/Orders/99"))["set5"]);

            Assert.Equal(3, JArray.Parse(await client.GetStringAsync("api/Orders/states?getDescription=false")).Count);
            Assert.Equal(4, JArray.Parse(await client.GetStringAsync("api/Orders/filterStates")).Count);
        }

        [Fact]
        public async Task PlacingAndConfirmingAnswerTheDemoText()
        {
            var client = await _site.SignedInClient();
            // The answer of the cart post is not checked; only the order's refusal matters.
            await client.PostAsync("api/Carts/items", CartsTests.Json("[{\"Id\":3,\"ArticleId\":1,\"Quantity\":1}]"));
            var placed = await client.PostAsync("api/Orders/addOrder", CartsTests.Json("3"));
            Assert.Equal(HttpStatusCode.BadRequest, placed.StatusCode);
            Assert.Contains("demo mode", await placed.Content.ReadAsStringAsync());
            Assert.Contains("demo mode", await (await client.PostAsync("api/Orders/confirm/1", null)).Content.ReadAsStringAsync());
            // Cart 3 survives the refused order. It is deleted next so that it does not linger in
            // the shared site.
            Assert.NotNull(await CartsTests.Cart(client, 3));
            await client.DeleteAsync("api/Carts/3");
        }

        [Fact]
        public async Task CloseButRemoveNoClosedOrder()
        {
            var client = await _site.SignedInClient();
            // Signed in, but without the anti-forgery header, so both of its posts must fail with
            // 400.
            var withoutHeader = await _site.SignedInClient(false);
            Assert.Equal(HttpStatusCode.BadRequest, (await withoutHeader.PostAsync("api/Orders/close/2", null)).StatusCode);
            Assert.Equal(HttpStatusCode.BadRequest, (await withoutHeader.PostAsync("api/Orders/remove/1", null)).StatusCode);
            Assert.Equal("true", await (await client.PostAsync("api/Orders/close/2", null)).Content.ReadAsStringAsync());
            // Once order 2 is closed it can no longer be removed, and neither can the closed order
            // 3.
            Assert.Equal("false", await (await client.PostAsync("api/Orders/remove/2", null)).Content.ReadAsStringAsync());
            Assert.Equal("false", await (await client.PostAsync("api/Orders/remove/3", null)).Content.ReadAsStringAsync());
        }
    }

    [Collection("XL site")]
    public class XlOrdersTests : OrdersTests
    {
        public XlOrdersTests(XlSiteFixture site) : base(site) { }
    }

    [Collection("Altum site")]
    public class AltumOrdersTests : OrdersTests
    {
        public AltumOrdersTests(AltumSiteFixture site) : base(site) { }
    }
}
