/*
 * Exercises the account endpoints of the running XL and Altum test sites over HTTP. It covers
 * sign-in and sign-out, refused sign-ins, lockout after repeated failures, the sign-in page's
 * language and texts, and the mailed password-reset round trip. Each class takes its site fixture
 * through an xUnit collection, so tests in one collection share the site and run one after
 * another. The fixture hands out fresh or already signed-in clients. The lockout and reset tests
 * act on contacts other than the one signed in elsewhere, because their changes last for the
 * shared site.
 */
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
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

        private static StringContent Json(string json)
        {
            return new StringContent(json, Encoding.UTF8, "application/json");
        }

        [Fact]
        public async Task SignInMakesTheContactKnownAndSignOutForgetsIt()
        {
            var client = await _site.SignedInClient();
            // While signed in, the contact is reported and the configuration is served. After
            // LogOff, the same client is reported as signed out and the configuration answers 401.
            Assert.Equal("true", await client.GetStringAsync("Account/IsLoggedIn"));
            Assert.Contains("\"warehouseName\":\"MAGAZYN\"", await client.GetStringAsync("api/Configuration"));
            Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("Account/LogUser")).StatusCode);

            Assert.Equal(HttpStatusCode.OK, (await client.PostAsync("Account/LogOff", null)).StatusCode);
            Assert.Equal("false", await client.GetStringAsync("Account/IsLoggedIn"));
            Assert.Equal(HttpStatusCode.Unauthorized, (await client.GetAsync("api/Configuration")).StatusCode);
        }

        [Theory]
        [InlineData("{\"CustomerName\":\"DEMO\",\"UserName\":\"JAN\",\"Password\":\"Haslo123\"}")]
        [InlineData("{\"CustomerName\":\"DEMO\",\"UserName\":\"JAN\"}")]
        [InlineData("{\"CustomerName\":\"DEMO\",\"UserName\":\"NOBODY\",\"Password\":\"Panel123\"}")]
        public async Task AWrongSignInIsRefusedWithTheText(string body)
        {
            var client = _site.NewClient();
            var response = await client.PostAsync("Account/Login", Json(body));
            // A wrong password, a missing password and an unknown user all get the same 401 and
            // the same text, so the answer does not tell which part was wrong.
            Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
            Assert.Equal("\"Invalid login or password\"", await response.Content.ReadAsStringAsync());
            // The refused attempt must not leave the client signed in.
            Assert.Equal("false", await client.GetStringAsync("Account/IsLoggedIn"));
        }

        [Fact]
        public async Task TooManyFailedSignInsLockTheContactOut()
        {
            var client = _site.NewClient();
            // Six failed sign-ins in a row are each refused with 401.
            for (var i = 0; i < 6; i++)
                Assert.Equal(HttpStatusCode.Unauthorized, await _site.SignIn(client, "DEMO", "ANNA", "wrong"));
            var response = await client.PostAsync("Account/Login", Json("{\"CustomerName\":\"DEMO\",\"UserName\":\"ANNA\",\"Password\":\"Anna2024\"}"));
            // Once the contact is locked, even the correct password is answered with 406 and the
            // lockout text rather than 401.
            Assert.Equal((HttpStatusCode)406, response.StatusCode);
            Assert.Contains("Too many failed sign-ins", await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task LanguageAndTextsForTheSignInPage()
        {
            var client = _site.NewClient();
            // The culture set here picks the language of resources asked for without a LanguageId;
            // LanguageId 2 asks for the English texts explicitly.
            Assert.Equal(HttpStatusCode.OK, (await client.PostAsync("Account/SetCulture", new FormUrlEncodedContent(new[] { new System.Collections.Generic.KeyValuePair<string, string>("culture", "pl-PL") }))).StatusCode);
            Assert.Contains("\"InvalidLoginOrPassword\":\"Nieprawidłowy", await client.GetStringAsync("Resources/GetByLanguageId"));
            Assert.Contains("\"InvalidLoginOrPassword\":\"Invalid login or password\"", await client.GetStringAsync("Resources/GetByLanguageId?LanguageId=2"));
            Assert.Contains("\"loginHeader\":\"Logowanie\"", await client.GetStringAsync("api/Common/resources"));
            // The XL site reports application type 0 and needs no sign-in confirmation.
            Assert.Equal("0", await client.GetStringAsync("Account/GetApplicationType"));
            Assert.Contains("\"IsLoginConfirmationRequired\":false", await client.GetStringAsync("Account/IsLoginConfirmationRequired"));
        }

        [Fact]
        public async Task AForgottenPasswordIsResetThroughTheMailedLink()
        {
            var client = _site.NewClient();
            var created = await client.PostAsync("RemindPassword/CreateReminder", Json("{\"CustomerName\":\"OTHER\",\"UserName\":\"PIOTR\"}"));
            Assert.Equal(HttpStatusCode.OK, created.StatusCode);
            string mail = null;
            // The mail may arrive after the response, so the fixture's mailbox is polled up to 50
            // times at 200 ms, about 10 seconds, before the checks fail.
            for (var i = 0; i < 50 && (mail = _site.MailTo("piotr@other.example")) == null; i++)
                await Task.Delay(200);
            Assert.StartsWith("<html>", mail);
            // The hash is cut out of the reset link, which carries the site's own port, and is
            // HTML-decoded because the link sits inside the mail's HTML.
            var hash = WebUtility.HtmlDecode(Regex.Match(mail, $"'http://localhost:{_site.BaseAddress.Port}/remindpassword/passwordreminder\\?hash=([^']+)'").Groups[1].Value);
            Assert.NotEmpty(hash);

            // The reminder page must carry the hash in its form so that it is posted back together
            // with the new password.
            Assert.Contains("name=\"Hash\" value=\"", await client.GetStringAsync("RemindPassword/PasswordReminder?hash=" + hash));
            var hashForm = new FormUrlEncodedContent(new[] { new System.Collections.Generic.KeyValuePair<string, string>("Hash", hash) });
            Assert.Equal(HttpStatusCode.OK, (await client.PostAsync("RemindPassword/CheckHashIsValid", hashForm)).StatusCode);
            var reset = await client.PostAsync("RemindPassword/ResetPassword", Json($"{{\"Hash\":\"{hash}\",\"Password\":\"Nowe2026\",\"RepeatPassword\":\"Nowe2026\"}}"));
            Assert.Equal(HttpStatusCode.OK, reset.StatusCode);

            // After the reset only the new password signs in; fresh clients keep the earlier
            // requests from carrying over.
            Assert.Equal(HttpStatusCode.Unauthorized, await _site.SignIn(_site.NewClient(), "OTHER", "PIOTR", "Piotr123"));
            Assert.Equal(HttpStatusCode.OK, await _site.SignIn(_site.NewClient(), "OTHER", "PIOTR", "Nowe2026"));
            // The hash works only once: posting it again answers 404.
            Assert.Equal(HttpStatusCode.NotFound, (await client.PostAsync("RemindPassword/ResetPassword", Json($"{{\"Hash\":\"{hash}\",\"Password\":\"Inne2026\",\"RepeatPassword\":\"Inne2026\"}}"))).StatusCode);
        }
    }

    [Collection("Altum site")]
    public class AltumAccountTests
    {
        private readonly AltumSiteFixture _site;

        public AltumAccountTests(AltumSiteFixture site)
        {
            _site = site;
        }

        [Fact]
        public async Task SignInChoosesTheCompanyGroup()
        {
            var client = _site.NewClient();
            Assert.Contains("\"Name\":\"Demo Company\"", await client.GetStringAsync("Account/GetCompanies?customerName=DEMO"));
            // On Altum a customer's companies are listed before sign-in, and sign-in succeeds only
            // with the right password.
            Assert.Equal(HttpStatusCode.Unauthorized, await _site.SignIn(client, "DEMO", "JAN", "wrong"));
            Assert.Equal(HttpStatusCode.OK, await _site.SignIn(client, "DEMO", "JAN", "Panel123"));
            Assert.Equal("true", await client.GetStringAsync("Account/IsLoggedIn"));
        }
    }
}
