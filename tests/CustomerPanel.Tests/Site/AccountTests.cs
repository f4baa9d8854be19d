using System.Net;
using System.Threading.Tasks;
using Xunit;

namespace CustomerPanel.Tests.Site
{
    [Collection("XL site")]
    public class AccountTests
    {
        private readonly XlSiteFixture _site;

        public AccountTests(XlSiteFixture site)
        {
            _site = site;
        }

        [Fact]
        public async Task SignInWithTheRightPassword()
        {
            var client = await _site.SignedInClient();
            Assert.Equal("true", await client.GetStringAsync("Account/IsLoggedIn"));
        }
    }
}
