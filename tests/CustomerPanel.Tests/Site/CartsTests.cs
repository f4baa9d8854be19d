/*
 * Runs the same cart scenarios over HTTP against both the XL and the Altum test site. The abstract
 * CartsTests holds the tests, and each subclass only binds them to its site's fixture and
 * collection. Each test works on its own cart number and either removes its cart or never creates
 * one, so tests sharing a site do not see each other's lines.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using CustomerPanel.Data.Infrastructure.Carts.CartsImport.Response.Const;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CustomerPanel.Tests.Site
{
    /// <summary>The carts of JAN of DEMO: cart 1 for adding and editing, 2 for copying, 3 for importing.</summary>
    public abstract class CartsTests
    {
        private readonly SiteFixture _site;

        protected CartsTests(SiteFixture site)
        {
            _site = site;
        }

        internal static StringContent Json(string json)
        {
            return new StringContent(json, Encoding.UTF8, "application/json");
        }

        /// <summary>The summary row of a cart (null when the contact has no such cart).</summary>
        internal static async Task<JToken> Cart(HttpClient client, int cartId)
        {
            // SelectToken gives null when no summary row has the cart id and throws if more than
            // one does.
            return JArray.Parse(await client.GetStringAsync("api/Carts")).SelectToken($"[?(@.cartId == {cartId})]");
        }

        [Fact]
        public async Task AddChangeAndRemove()
        {
            var client = await _site.SignedInClient();
            // A batch with one allowed and one forbidden article is refused as a whole: nothing is
            // added and cart 1 is not even created.
            var refused = await client.PostAsync("api/Carts/items", Json("[{\"Id\":1,\"ArticleId\":1,\"Quantity\":1},{\"Id\":1,\"ArticleId\":6,\"Quantity\":1}]"));
            Assert.Equal(HttpStatusCode.Forbidden, refused.StatusCode);
            Assert.Null(await Cart(client, 1));

            (await client.PostAsync("api/Carts/items", Json("[{\"Id\":1,\"ArticleId\":1,\"Quantity\":2}]"))).EnsureSuccessStatusCode();
            // CartsApi answers with the new line's id, which the edits and the removal below
            // address.
            var itemId = (int)JToken.Parse(await (await client.PostAsync("api/CartsApi", Json("{\"Id\":1,\"ArticleId\":4,\"Quantity\":2,\"UnitDefault\":1}"))).Content.ReadAsStringAsync());
            // 2 drills and 2 packs make 568 net; raising the packs to 5 adds 3 × 35, giving 673.
            Assert.Equal(568m, (decimal)(await Cart(client, 1))["netAmount"]);

            (await client.PutAsync("api/Carts/updateItemQuantity", Json($"{{\"CartId\":1,\"ItemId\":{itemId},\"Quantity\":5}}"))).EnsureSuccessStatusCode();
            Assert.Equal(673m, (decimal)(await Cart(client, 1))["netAmount"]);
            (await client.PutAsync("api/Carts/updateCartItem", Json($"{{\"CartId\":1,\"ItemId\":{itemId},\"Features\":\"\",\"Description\":\"Na budowę\"}}"))).EnsureSuccessStatusCode();
            Assert.Equal("Na budowę", (string)JObject.Parse(await client.GetStringAsync($"api/Carts/cartItemDetails?cartId=1&itemId={itemId}"))["set1"][0]);

            (await client.DeleteAsync($"api/Carts/removeCartItem?filter=&cartId=1&itemId={itemId}&skip=0&top=20")).EnsureSuccessStatusCode();
            // Removing the pack line leaves the drill line, and deleting the cart answers true and
            // drops its summary row.
            Assert.Equal(1, (int)(await Cart(client, 1))["count"]);
            Assert.Equal("true", await (await client.DeleteAsync("api/Carts/1")).Content.ReadAsStringAsync());
            Assert.Null(await Cart(client, 1));
        }

        [Fact]
        public async Task AnotherCustomersCartIsNotChanged()
        {
            var client = await _site.SignedInClient();
            // Item 50 and header 50 belong to another customer's cart, so both edits are refused
            // with 403 even though the cart id sent is the contact's own.
            Assert.Equal(HttpStatusCode.Forbidden, (await client.PutAsync("api/Carts/updateCartItem", Json("{\"CartId\":1,\"ItemId\":50,\"Features\":\"\",\"Description\":\"x\"}"))).StatusCode);
            var attribute = "{\"HeaderId\":50,\"ItemId\":0,\"AttributeClassId\":1,\"Value\":\"x\",\"DocumentId\":0,\"Type\":1}";
            Assert.Equal(HttpStatusCode.Forbidden, (await client.PutAsync("api/Carts/attributeChanged", Json(attribute))).StatusCode);
        }

        [Fact]
        public async Task CopyAQuoteButNotAnotherCustomersOrder()
        {
            var client = await _site.SignedInClient();
            // Document 4 under page 2 belongs to another customer and is refused, while quote 5
            // under page 5 is copied into cart 2 with its 2 lines worth 1485 net.
            var foreign = await client.PostAsync("api/Carts/AddCart", Json("{\"CartId\":2,\"PageId\":2,\"DocumentId\":4}"));
            Assert.Equal(HttpStatusCode.Forbidden, foreign.StatusCode);

            (await client.PostAsync("api/Carts/AddCart", Json("{\"CartId\":2,\"PageId\":5,\"DocumentId\":5}"))).EnsureSuccessStatusCode();
            var cart = await Cart(client, 2);
            Assert.Equal(2, (int)cart["count"]);
            Assert.Equal(1485m, (decimal)cart["netAmount"]);
            // Cart 2 is deleted so that later runs start without it.
            await client.DeleteAsync("api/Carts/2");
        }

        [Fact]
        public async Task ImportReportsTheBadLines()
        {
            var client = await _site.SignedInClient();
            // The client from SignedInClient(false) is refused with 400 for an otherwise valid
            // import.
            var withoutHeader = await _site.SignedInClient(false);
            Assert.Equal(HttpStatusCode.BadRequest, (await withoutHeader.PostAsync("api/Carts/importFromCsv/3", new StringContent("CODE;QUANTITY;UNIT\nKLU-13;1;szt\n"))).StatusCode);
            var response = await client.PostAsync("api/Carts/importFromCsv/3", new StringContent("CODE;QUANTITY;UNIT\n;2;szt\nKLU-13;abc;szt\n"));
            var lines = JObject.Parse(await response.Content.ReadAsStringAsync())["lineSummary"];
            // One line lacks its code and the other has a quantity that is not a number. Both are
            // reported in order, and with no good line, cart 3 is never created.
            Assert.Equal(new[] { (int)LineErrorEnum.CodeEmpty, (int)LineErrorEnum.CouldNotParseQuantity }, lines.Select(l => (int)l["lineError"]));
            Assert.Null(await Cart(client, 3));
        }
    }

    [Collection("XL site")]
    public class XlCartsTests : CartsTests
    {
        public XlCartsTests(XlSiteFixture site) : base(site) { }
    }

    [Collection("Altum site")]
    public class AltumCartsTests : CartsTests
    {
        public AltumCartsTests(AltumSiteFixture site) : base(site) { }
    }
}
