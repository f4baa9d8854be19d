using System.Net;
using System.Threading.Tasks;
using System.Net.Http;
using Xunit;

namespace CustomerPanel.Tests.Site
{
    [Collection("XL site")]
    public class StartTests
    {
        private readonly XlSiteFixture _site;

        public StartTests(XlSiteFixture site)
        {
            _site = site;
        }

        [Fact]
        public async Task IndexPageCarriesTheTextsOfTheRequestedLanguage()
        {
            var client = _site.NewClient();
            client.DefaultRequestHeaders.Add("Accept-Language", "pl-PL");
            var page = await client.GetStringAsync("");
            Assert.Contains("<title>Panel klienta</title>", page);
            Assert.Contains("\"fieldRequired\": \"Pole wymagane\"", page);
            Assert.Contains("var isAltum = false;", page);
        }

        [Fact]
        public async Task ActiveLanguagesAreListed()
        {
            var languages = await _site.NewClient().GetStringAsync("Languages/GetActive");
            Assert.Contains("\"LanguageCode\":\"pl-PL\",\"IsDefault\":true", languages);
            Assert.Contains("\"LanguageCode\":\"en-US\"", languages);
            Assert.DoesNotContain("de-DE", languages);
        }

        [Fact]
        public async Task AreaPagesNeedASignedInUser()
        {
            var client = _site.NewClient();
            client.DefaultRequestHeaders.Add("Accept", "text/html");
            var response = await client.GetAsync("Settings");
            Assert.Equal(HttpStatusCode.Found, response.StatusCode);
            Assert.EndsWith("/?ReturnUrl=%2fSettings", response.Headers.Location.OriginalString);
        }
    }

    [Collection("Altum site")]
    public class AltumStartTests
    {
        private readonly AltumSiteFixture _site;

        public AltumStartTests(AltumSiteFixture site)
        {
            _site = site;
        }

        [Fact]
        public async Task IndexPageRunsTheAltumFlavour()
        {
            Assert.Contains("var isAltum = true;", await _site.NewClient().GetStringAsync(""));
        }
    }
}
