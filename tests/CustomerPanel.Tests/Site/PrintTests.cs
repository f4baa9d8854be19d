/*
 * Prints documents through PrintHandler.axd and looks for the document's marker text in the
 * answer. PrintListed finds a row by number on a list page and passes the row's id and type to the
 * handler. Both flavours print a payment and a package this way. Only XL also prints a payment
 * that is given by id alone, taking its type from the page, while Altum answers "Print failed".
 */
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CustomerPanel.Tests.Site
{
    [Collection("XL site")]
    public class PrintTests
    {
        private readonly XlSiteFixture _site;

        public PrintTests(XlSiteFixture site)
        {
            _site = site;
        }

        /// <summary>The answer of PrintHandler.axd for a document of the order list page (2).</summary>
        internal static async Task<HttpResponseMessage> Print(HttpClient client, int documentId)
        {
            // Page 2 is fixed, with no document type.
            return await client.GetAsync("PrintHandler.axd?pageId=2&documentId=" + documentId);
        }

        /// <summary>
        /// Lists every payment and delivery of the one-year window, so the numbers looked up below
        /// appear on them.
        /// </summary>
        internal const string Payments = "api/Payments?filter=&currencyId=0&currencyName=&stateId=-1&paymentTypeId=-1&" + DocumentsTests.Range;
        internal const string Deliveries = "api/Delivery?filter=&stateId=-1&" + DocumentsTests.Range;

        /// <summary>The answer's text for the document of that number on the list at listUrl of the page, printed
        /// with the type that its list row gives.</summary>
        internal static async Task<string> PrintListed(HttpClient client, int pageId, string listUrl, string number)
        {
            // Picks the row by its number with a JSON path filter and sends that row's id and
            // type.
            var row = JToken.Parse(await client.GetStringAsync(listUrl)).SelectToken("$..set1[?(@.number == '" + number + "')]");
            var response = await client.GetAsync("PrintHandler.axd?pageId=" + pageId + "&documentId=" + row["id"] + "&documentTypeId=" + row["type"]);
            // The bytes are decoded as ASCII because the answer may be a binary PDF. Bytes above
            // 127 become '?', and the ASCII marker text can still be found.
            return Encoding.ASCII.GetString(await response.Content.ReadAsByteArrayAsync());
        }

        [Fact]
        public async Task PaymentsAndDeliveriesPrintWithTheTypeOfTheirRowAndOfTheirPage()
        {
            var client = await _site.SignedInClient();
            Assert.Contains("(Payment FSK/1/2026)", await PrintListed(client, 7, Payments, "FSK/1/2026"));
            Assert.Contains("(Package WZ/2/2026)", await PrintListed(client, 3, Deliveries, "WZ/2/2026"));
            // XL accepts pageId 7 without a type and prints payment 105 as FS/1/2026.
            Assert.Contains("(Payment FS/1/2026)", await (await client.GetAsync("PrintHandler.axd?pageId=7&documentId=105")).Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task ASeededOrderPrintsToAPdfWithItsNumber()
        {
            var response = await Print(await _site.SignedInClient(), 1);
            Assert.Equal("application/pdf", response.Content.Headers.ContentType.MediaType);
            var pdf = Encoding.ASCII.GetString(await response.Content.ReadAsByteArrayAsync());
            Assert.StartsWith("%PDF-", pdf);
            // The marker sits in the PDF as a literal string in parentheses, readable without
            // decompressing.
            Assert.Contains("(Order ZS/1/2026)", pdf);
        }

        [Fact]
        public async Task AnOrderOfAnotherCustomerIsNotPrinted()
        {
            var response = await Print(await _site.SignedInClient(), 4);
            // A refused print answers an HTML page, not a PDF.
            Assert.Equal("text/html", response.Content.Headers.ContentType.MediaType);
            Assert.Contains("Print failed", await response.Content.ReadAsStringAsync());
        }
    }

    [Collection("Altum site")]
    public class AltumPrintTests
    {
        private readonly AltumSiteFixture _site;

        public AltumPrintTests(AltumSiteFixture site)
        {
            _site = site;
        }

        [Fact]
        public async Task ASeededOrderPrintsThroughTheAltumServices()
        {
            var response = await PrintTests.Print(await _site.SignedInClient(), 1);
            Assert.Contains("(Order ZS/1/2026)", Encoding.ASCII.GetString(await response.Content.ReadAsByteArrayAsync()));
        }

        [Fact]
        public async Task PaymentsAndDeliveriesPrintWithTheTypeOfTheirRowButNotOfTheirPage()
        {
            var client = await _site.SignedInClient();
            Assert.Contains("(Payment FSK/1/2026)", await PrintTests.PrintListed(client, 7, PrintTests.Payments, "FSK/1/2026"));
            Assert.Contains("(Package WZ/2/2026)", await PrintTests.PrintListed(client, 3, PrintTests.Deliveries, "WZ/2/2026"));
            // The same request without a type fails on Altum.
            Assert.Contains("Print failed", await (await client.GetAsync("PrintHandler.axd?pageId=7&documentId=105")).Content.ReadAsStringAsync());
        }
    }
}
