using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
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
            return await client.GetAsync("PrintHandler.axd?pageId=2&documentId=" + documentId);
        }

        [Fact]
        public async Task ASeededOrderPrintsToAPdfWithItsNumber()
        {
            var response = await Print(await _site.SignedInClient(), 1);
            Assert.Equal("application/pdf", response.Content.Headers.ContentType.MediaType);
            var pdf = Encoding.ASCII.GetString(await response.Content.ReadAsByteArrayAsync());
            Assert.StartsWith("%PDF-", pdf);
            Assert.Contains("(Order ZS/1/2026)", pdf);
        }

        [Fact]
        public async Task AnOrderOfAnotherCustomerIsNotPrinted()
        {
            var response = await Print(await _site.SignedInClient(), 4);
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
    }
}
