/*
 * Drives the documents endpoints over HTTP as a signed-in client and checks the JSON answers by
 * JSON path. The abstract class holds the tests, and the two subclasses at the end bind them to
 * the XL and Altum site collections, so xUnit runs every test once per flavour. One site fixture
 * is shared by all classes of a collection, so a change a test makes, such as a rejected quote or
 * a removed inquiry, stays in that site for later tests.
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
    /// <summary>Quotes, inquiries, complaints, payments and deliveries as the client calls them, for each ERP flavour.</summary>
    public abstract class DocumentsTests
    {
        /// <summary>
        /// Shared query tail: a one-year date window, the first page of 20 rows and the three flags
        /// off. PrintTests builds its list URLs from it as well.
        /// </summary>
        internal const string Range = "dateFrom=2026-01-01&dateTo=2026-12-31&skip=0&top=20&getFilter=false&updateFilter=false&controlDate=false";

        private readonly SiteFixture _site;

        protected DocumentsTests(SiteFixture site)
        {
            _site = site;
        }

        [Fact]
        public async Task RejectingAQuoteChangesItsStateOnce()
        {
            var client = await _site.SignedInClient();
            var reasons = await Json(client, "api/Quotes/reasonForRejection");
            // The first rejection reason's id is spliced in as the token's text, so it must be
            // numeric for the body to stay valid JSON. StateId 3 is the same state the list below
            // filters on.
            var answer = "{\"DocumentId\":102,\"SourceNumber\":\"N-1\",\"StateId\":3,\"ReasonForRejectionId\":" + reasons[0]["id"] + "}";
            Assert.Equal(HttpStatusCode.OK, (await client.PostAsync("api/Quotes/saveChanges", Body(answer))).StatusCode);
            // The identical answer sent a second time must be refused with 409, so the quote's
            // state changes once.
            Assert.Equal(HttpStatusCode.Conflict, (await client.PostAsync("api/Quotes/saveChanges", Body(answer))).StatusCode);
            // The '$..' descent finds set1 at any depth, so the check does not depend on the
            // property that wraps the list.
            var rejected = (await Json(client, "api/Quotes?filter=&stateId=3&valid=false&" + Range)).SelectTokens("$..set1[*].id").Select(i => (int)i);
            Assert.Contains(102, rejected);
            Assert.Equal("Rejected", (string)(await Json(client, "api/Quotes/102")).SelectToken("set4[0].state"));
        }

        [Fact]
        public async Task InquiriesAreListedRemovedAndNotAddedWithoutLicence()
        {
            var client = await _site.SignedInClient();
            Assert.Equal("ZO/1/2026", (string)(await Json(client, "api/inquiries/7")).SelectToken("set4[0].number"));
            var added = await client.PostAsync("api/inquiries/addInquiry", Body("1"));
            Assert.Contains("The panel runs in demo mode", await added.Content.ReadAsStringAsync());
            // Removal answers a bare true or false. Inquiry 7 is removed, 8 is refused, and the
            // list afterwards holds ZO/2 and ZO/3 in that order.
            Assert.Equal("true", await (await client.DeleteAsync("api/inquiries/remove/7")).Content.ReadAsStringAsync());
            Assert.Equal("false", await (await client.DeleteAsync("api/inquiries/remove/8")).Content.ReadAsStringAsync());
            var left = (await Json(client, "api/inquiries?filter=&stateId=-1&" + Range)).SelectTokens("$..set1[*].number").Select(n => (string)n);
            Assert.Equal(new[] { "ZO/2/2026", "ZO/3/2026" }, left);
        }

        [Fact]
        public async Task AComplaintAddedIsListed()
        {
            var client = await _site.SignedInClient();
            // Lists the articles of source document 106. The first article supplies the no and id
            // that are spliced into the complaint below.
            var article = (await Json(client, "api/Complaints?filter=&documentId=106&dateFrom=2026-01-01&dateTo=2026-12-31&skip=0&top=20")).SelectToken("result.set1[0]");
            var body = "{\"SourceNumber\":\"R-9\",\"Description\":\"Pęknięta obudowa\",\"SourceDocumentTypeId\":2033,\"SourceDocumentId\":106,\"SourceDocumentNo\":" + article["no"]
                + ",\"Quantity\":1,\"Reason\":\"Pęknięta\",\"Request\":1,\"AdditionalInformation\":\"\",\"ArticleId\":" + article["id"] + "}";
            // The PUT answers the new complaint's number at set1[0]. The filter below quotes it
            // with single quotes, so the number must not contain one.
            var number = (string)JToken.Parse(await (await client.PutAsync("api/Complaints/addComplaint", Body(body))).Content.ReadAsStringAsync()).SelectToken("set1[0]");
            var listed = await Json(client, "api/Complaints?filter=&stateId=1&" + Range);
            Assert.Equal("FS/2/2026", (string)listed.SelectToken("complaints.set1[?(@.number == '" + number + "')].sourceDocuments[0].number"));
        }

        [Fact]
        public async Task PaymentsShowWhatIsDuePerCurrency()
        {
            var client = await _site.SignedInClient();
            // The list shows FSK/1/2026 before FS/1/2026, and set2 holds the per-currency summary
            // whose remaining amount is checked.
            var list = await Json(client, "api/Payments?filter=&currencyId=0&currencyName=PLN&stateId=1&paymentTypeId=-1&" + Range);
            Assert.Equal(new[] { "FSK/1/2026", "FS/1/2026" }, list.SelectTokens("$..set1[*].number").Select(n => (string)n));
            Assert.Equal(684.74m, (decimal)list.SelectToken("$..set2[0].remaining"));
            // The details path is id/type, with the type read from FS/1/2026's list row.
            // Formatting with the invariant culture to two places turns 641.6900 into "641.69" on
            // any machine.
            Assert.Equal("641.69", ((decimal)(await Json(client, "api/Payments/105/" + list.SelectToken("$..set1[?(@.number == 'FS/1/2026')].type"))).SelectToken("set7[0].remaining")).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture));
            Assert.Equal(new[] { "EUR", "PLN" }, (await Json(client, "api/Payments/paymentCurrency")).Select(c => (string)c["name"]));
        }

        [Fact]
        public async Task DeliveriesShowTheirWaybillAndLines()
        {
            var client = await _site.SignedInClient();
            var list = await Json(client, "api/Delivery?filter=&stateId=3&" + Range);
            Assert.Equal("https://tracking.example/00340011112222", (string)list.SelectToken("result.set1[0].waybillLink"));
            var package = await Json(client, "api/Delivery?id=112&skip=0&top=1");
            Assert.Equal("WIE-100", (string)package.SelectToken("$..set5[0].code"));
            Assert.Equal(new[] { "Prepared", "On the way", "Delivered" }, (await Json(client, "api/Delivery/states")).Select(s => (string)s["name"]));
        }

        /// <summary>
        /// Asserts 200 before parsing, so a failing endpoint reports its status rather than a parse
        /// error.
        /// </summary>
        private static async Task<JToken> Json(HttpClient client, string url)
        {
            var response = await client.GetAsync(url);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return JToken.Parse(await response.Content.ReadAsStringAsync());
        }

        private static StringContent Body(string json)
        {
            return new StringContent(json, Encoding.UTF8, "application/json");
        }
    }

    /// <summary>
    /// Each subclass only chooses the collection, and with it the flavour's site fixture, for the
    /// inherited tests.
    /// </summary>
    [Collection("XL site")]
    public class XlDocumentsTests : DocumentsTests
    {
        public XlDocumentsTests(XlSiteFixture site) : base(site) { }
    }

    [Collection("Altum site")]
    public class AltumDocumentsTests : DocumentsTests
    {
        public AltumDocumentsTests(AltumSiteFixture site) : base(site) { }
    }
}
