/*
 * Checks over HTTP what a signed-in customer sees on the XL and Altum test sites: details,
 * contacts and header, menu, merged configuration, attachment downloads, images and the area
 * pages. AttachmentLink rebuilds a download link from the api/Customer answer, and the Altum class
 * reuses it to show that the same link works there.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CustomerPanel.Tests.Site
{
    [Collection("XL site")]
    public class CustomerTests
    {
        private readonly XlSiteFixture _site;

        public CustomerTests(XlSiteFixture site)
        {
            _site = site;
        }

        /// <summary>The link of an attachment (the first unless told) that api/Customer gives (FileHandler.ashx with its token).</summary>
        internal static async Task<string> AttachmentLink(HttpClient client, string id = null, int index = 0)
        {
            // set2 holds the attachments; index picks one, and its customerData token is escaped
            // for the query string.
            var attachment = JObject.Parse(await client.GetStringAsync("api/Customer"))["set2"][index];
            // Passing an id keeps the token of the chosen attachment, which is how a link for a
            // different id is built.
            return $"FileHandler.ashx?id={id ?? (string)attachment["id"]}&customerData={Uri.EscapeDataString((string)attachment["customerData"])}&FileName={attachment["fileName"]}";
        }

        [Fact]
        public async Task CustomerDetailsGiveTheCustomerAndAnAttachmentLinkThatDownloadsItsBytes()
        {
            var client = await _site.SignedInClient();
            var details = JObject.Parse(await client.GetStringAsync("api/Customer"));
            Assert.Equal("DEMO", (string)details["set1"][0]["code"]);
            // set4 lists the addresses, one main and two shipping, in that order.
            Assert.Equal(new[] { "main", "shipping", "shipping" }, details["set4"].Select(a => (string)a["kind"]));

            var response = await client.GetAsync(await AttachmentLink(client));
            Assert.Equal("text/plain", response.Content.Headers.ContentType.MediaType);
            Assert.StartsWith("Warunki handlowe 2026 dla Demo Trading", await response.Content.ReadAsStringAsync());
            // The second attachment is read whole to check its exact text.
            Assert.Equal("# Cennik\n", await client.GetStringAsync(await AttachmentLink(client, index: 1)));
        }

        [Fact]
        public async Task ALinkForAnotherIdIsRedirectedToTheMainPage()
        {
            var client = await _site.SignedInClient();
            // The token of attachment 0 paired with id 3 is not accepted, so the handler redirects
            // to the site root with 302 instead of serving a file.
            var response = await client.GetAsync(await AttachmentLink(client, "3"));
            Assert.Equal(HttpStatusCode.Found, response.StatusCode);
            Assert.Equal("/", response.Headers.Location.OriginalString);
        }

        [Fact]
        public async Task ContactsAndHeaderAreTheSignedInCustomers()
        {
            var client = await _site.SignedInClient();
            var contacts = JObject.Parse(await client.GetStringAsync("api/Customer/contacts"));
            // Only the signed-in customer's contacts are listed, in this order.
            Assert.Equal(new[] { "JAN", "ANNA" }, contacts["set1"].Select(c => (string)c["code"]));
            var header = JObject.Parse(await client.GetStringAsync("api/Customer/header"))["set1"][0];
            Assert.Equal("Jan Kowalski", (string)header["contactName"]);
            Assert.Equal("PLN", (string)header["sysCurrency"]);
            // The XL site reports application id 0.
            Assert.Equal(0, (int)header["applicationId"]);
        }

        [Fact]
        public async Task MenuItemsComeInOrderInThePanelLanguage()
        {
            var client = await _site.SignedInClient();
            // Accept-Language picks the language of the menu names.
            client.DefaultRequestHeaders.Add("Accept-Language", "pl-PL");
            var items = JArray.Parse(await client.GetStringAsync("api/Common/menuItems"));
            Assert.Equal(new[] { "Artykuły", "Produkcja", "Serwis", "Raporty", "Ustawienia" }, items.Select(i => (string)i["name"]));
        }

        [Fact]
        public async Task ConfigurationJoinsTheGlobalAndTheCustomersSettings()
        {
            var configuration = JObject.Parse(await (await _site.SignedInClient()).GetStringAsync("api/Configuration"));
            // pageSize and warehouseName arrive in the one configuration object.
            Assert.Equal(20, (int)configuration["pageSize"]);
            Assert.Equal("MAGAZYN", (string)configuration["warehouseName"]);
        }

        [Fact]
        public async Task ImagesComeFromTheBinaryDataOrAsThePlaceholder()
        {
            var client = await _site.SignedInClient();
            // An id with stored image data is served as image/png; with no id, the handler returns
            // the placeholder, checked here by its first two bytes.
            var image = await client.GetAsync("ImageHandler.axd?id=1");
            Assert.Equal("image/png", image.Content.Headers.ContentType.MediaType);
            Assert.Equal(0x89, (await image.Content.ReadAsByteArrayAsync())[0]);
            var placeholder = await client.GetByteArrayAsync("ImageHandler.axd");
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, placeholder.Take(2));
        }

        [Theory]
        [InlineData("Production")]
        [InlineData("Service")]
        [InlineData("Settings")]
        [InlineData("Reports")]
        public async Task AreaPagesAreShownToASignedInContact(string area)
        {
            var page = await (await _site.SignedInClient()).GetStringAsync(area);
            // Each area answers with the single-page application shell.
            Assert.Contains("<app-root></app-root>", page);
        }
    }

    [Collection("Altum site")]
    public class AltumCustomerTests
    {
        private readonly AltumSiteFixture _site;

        public AltumCustomerTests(AltumSiteFixture site)
        {
            _site = site;
        }

        [Fact]
        public async Task AttachmentLinkAndConfigurationCarryTheCustomerGroup()
        {
            var client = await _site.SignedInClient();
            Assert.StartsWith("Warunki handlowe 2026", await client.GetStringAsync(await CustomerTests.AttachmentLink(client)));
            var configuration = JObject.Parse(await client.GetStringAsync("api/Configuration"));
            // On Altum the configuration also carries the customer group, 1 for this customer.
            Assert.Equal(1, (int)configuration["customerGroupId"]);
            Assert.Equal("MAGAZYN", (string)configuration["warehouseName"]);
        }
    }
}
