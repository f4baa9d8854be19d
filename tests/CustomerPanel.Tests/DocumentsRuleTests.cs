/*
 * Rule tests for quotes, complaints and inquiries made from carts, each over its own seed copy
 * with optional cart rows added. Erp writes the changed seed to a uniquely named temporary file.
 * Flavour rewrites ApplicationId in the process-wide AppSettings, which chooses between the XL and
 * Altum paths, and tests reset it to null afterwards. The inquiry tests share these settings and
 * ConfigurationHolder, so they sit in a collection that never runs in parallel.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Web;
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Configuration.Concrete;
using CustomerPanel.Data.Infrastructure.Generic.Const;
using CustomerPanel.Data.Repositories.Altum;
using CustomerPanel.Data.Repositories.XL;
using CustomerPanel.Data.Infrastructure.Languages.Concrete;
using CustomerPanel.Security;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CustomerPanel.Tests
{
    public class DocumentsRuleTests
    {
        /// <summary>A connection manager over a fresh copy of the seed, with the cart rows (JSON objects) added to
        /// its tables "carts" and "cartItems".</summary>
        internal static ErpDatabase.ErpConnectionManager Erp(string cart = null, params string[] cartItems)
        {
            var seed = JObject.Parse(File.ReadAllText(ErpDatabase.ErpConnectionManager.DefaultSeedPath()));
            // The seed must already hold the "carts" and "cartItems" arrays, because the rows are
            // appended to them.
            if (cart != null)
                ((JArray)seed["carts"]).Add(JObject.Parse(cart));
            foreach (var item in cartItems)
                ((JArray)seed["cartItems"]).Add(JObject.Parse(item));
            // A Guid in the file name keeps every test's database apart.
            var path = Path.Combine(Path.GetTempPath(), "seed-" + Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(path, seed.ToString());
            return new ErpDatabase.ErpConnectionManager(path);
        }

        /// <summary>Under Mono a request context makes the settings those of a web site, which the test process has
        /// not: a site in the temporary folder, its ERP flavour (ApplicationId) given here; null removes it.</summary>
        internal static void Flavour(int? applicationId)
        {
            AppDomain.CurrentDomain.SetData(".appPath", Path.GetTempPath());
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            var settings = ConfigurationManager.AppSettings;
            // AppSettings is read-only by default. Clearing the internal IsReadOnly flag through
            // reflection allows editing it in place, and the change lasts for the whole process.
            typeof(NameObjectCollectionBase).GetProperty("IsReadOnly", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(settings, false);
            // Removing the key first means null leaves no ApplicationId at all, instead of an
            // empty value.
            settings.Remove("ApplicationId");
            if (applicationId.HasValue)
                settings["ApplicationId"] = applicationId.ToString();
        }

        /// <summary>
        /// State -1 means any state, so all four quotes of customer 1 in the range are listed: 102,
        /// 5, 6 and 101. State 1 keeps 102 and 5. The narrower range keeps 5 and 6, and state 3
        /// matches nothing there.
        /// </summary>
        [Theory]
        [InlineData(-1, "2026-01-01", "2026-12-31", new[] { 102, 5, 6, 101 })]
        [InlineData(1, "2026-01-01", "2026-12-31", new[] { 102, 5 })]
        [InlineData(-1, "2026-09-01", "2026-11-10", new[] { 5, 6 })]
        [InlineData(3, "2026-09-01", "2026-12-31", new int[0])]
        public async Task QuotesAreFilteredByStateAndDays(int stateId, string dateFrom, string dateTo, int[] quotes)
        {
            var list = await new QuotesRepositoryXL(Erp(), null).GetQuoteList(1, 1, 1, "", stateId, false, DateTime.Parse(dateFrom), DateTime.Parse(dateTo), 0, 20, false, false, false);
            // Serializing the list to JSON lets the ids be read by the path State.Set1 without
            // naming the result type.
            Assert.Equal(quotes, JToken.FromObject(list).SelectTokens("State.Set1[*].Id").Select(i => (int)i));
        }

        /// <summary>
        /// Quote 5 waits in state 1. Accepting it (2) needs no reason and rejecting it (3) needs
        /// reason 1. A missing reason, unknown reason 9 or target state 1 leaves it at 1. Quote 6
        /// stays at 2, and quote 103 of customer 2 stays at 1.
        /// </summary>
        [Theory]
        [InlineData(5, 2, null, true, 2)]
        [InlineData(5, 3, (short)1, true, 3)]
        [InlineData(5, 3, null, false, 1)]
        [InlineData(5, 3, (short)9, false, 1)]
        [InlineData(5, 1, null, false, 1)]
        [InlineData(6, 3, (short)1, false, 2)]
        [InlineData(103, 2, null, false, 1)]
        public async Task OnlyAWaitingQuoteOfTheCustomerIsAcceptedOrRejectedWithAReason(int quoteId, short stateId, short? reasonId, bool saved, int state)
        {
            var erp = Erp();
            Assert.Equal(saved, await new QuotesRepositoryXL(erp, null).UpdateQuoteState(1, quoteId, "N-1", stateId, reasonId));
            // Quote 103 is read back under its own customer, 2, because customer 1's list does not
            // include it.
            var customer = quoteId == 103 ? 2 : 1;
            var list = await new QuotesRepositoryXL(erp, null).GetQuoteList(1, customer, 1, "", -1, false, new DateTime(2026, 1, 1), new DateTime(2026, 12, 31), 0, 20, false, false, false);
            Assert.Equal(state, (int)JToken.FromObject(list).SelectToken("State.Set1[?(@.Id == " + quoteId + ")].StateId"));
        }

        [Theory]
        [InlineData(106, (short)1, 2, 1, 1, true)]
        [InlineData(106, (short)1, 2, 2, 1, false)]
        [InlineData(106, (short)1, 3, 1, 1, false)]
        [InlineData(109, (short)1, 1, 1, 1, false)]
        [InlineData(106, (short)1, 2, 1, 7, false)]
        public async Task AComplaintIsAboutAnArticleTheCustomerBought(int documentId, short no, int articleId, decimal quantity, int request, bool added)
        {
            var complaints = new ComplaintsRepositoryAltum(Erp(), null);
            // FirstOrDefault yields null when no number comes back. The list of today's complaints
            // must then be empty, or hold exactly the returned number.
            var number = (await complaints.AddComplaint(1, 1, "", "", 2033, documentId, no, quantity, "", request, "", articleId)).Set1.Cast<string>().FirstOrDefault();
            JToken list = JToken.FromObject((object)await complaints.GetComplaintList(1, 1, 1, "", 1, DateTime.Today, DateTime.Today, 0, 20, false, false, false));
            Assert.Equal(added ? new[] { number } : new string[0], list.SelectTokens("Complaints.Set1[*].Number").Select(n => (string)n));
        }
    }

    /// <summary>Alone: the settings, the configuration holder and the Altum API stand-in are shared by the process.</summary>
    [Collection("Inquiries from carts")]
    public class InquiryFromCartRuleTests
    {
        /// <summary>
        /// Cart 2 of customer 1 with source number ZAP-7. The item is 2 units of article 3 at 185,
        /// so the inquiry's net value is 2 × 185 = 370.
        /// </summary>
        private const string Cart = "{\"HeaderId\":1,\"CustomerId\":1,\"ContactId\":1,\"CustomerGroupId\":1,\"CartId\":2,\"WarehouseId\":1,\"PaymentFormId\":null,\"PaymentDate\":null,\"DeliveryMethodId\":null,"
            + "\"AddressId\":null,\"Description\":\"Pilne\",\"SourceNumber\":\"ZAP-7\",\"ReceiptDate\":null,\"CompletionEntirely\":false}";
        private const string CartItem = "{\"ItemId\":1,\"CustomerId\":1,\"ContactId\":1,\"CustomerGroupId\":1,\"CartId\":2,\"ArticleId\":3,\"UnitNo\":1,\"Quantity\":2,\"Price\":185.0,\"WarehouseId\":1,"
            + "\"Features\":\"\",\"Description\":\"\",\"FromQuote\":null}";

        [Fact]
        public async Task XlMakesAnInquiryOfTheCart()
        {
            var erp = DocumentsRuleTests.Erp(Cart, CartItem);
            // ApplicationId 0 selects the XL path while the inquiry is added. It is removed again
            // before listing, so later tests do not inherit it.
            DocumentsRuleTests.Flavour(0);
            SignedInRequest.Start();
            var configurations = new ConfigurationRepositoryXL(erp);
            // The global configuration from the seed is put into the process-wide
            // ConfigurationHolder before the provider and repositories are built.
            ConfigurationHolder.SetGlobalConfiguration(await configurations.GetGlobalConfiguration());
            // No mail server is configured: the inquiry is made and no mail is sent (the answer is then null).
            ConfigurationHolder.SetEmailConfiguration(null);
            var provider = new ConfigurationProviderXL(new ConfigurationSetter(configurations));
            // The cart repository supplies the cart rows that InquiriesRepositoryXL turns into an
            // inquiry.
            var repository = new InquiriesRepositoryXL(erp, new CartRepositoryXL(erp, provider, null), provider);
            await repository.AddInquiryFromCart(1, 1, 1, 2);
            DocumentsRuleTests.Flavour(null);
            JToken list = JToken.FromObject((object)await repository.GetInquiryList(1, 1, 1, "", 1, DateTime.Today, DateTime.Today, 0, 20, false, false, false));
            // The net value is 2 units × 185 = 370.
            Assert.Equal(2 * 185m, (decimal)list.SelectToken("list.Set1[0].NetValue"));
            Assert.Contains("[KLU-13]", (string)list.SelectToken("list.Set1[0].Description"));
        }

        [Fact]
        public async Task AltumMakesAnInquiryOfTheCartThroughItsApi()
        {
            var erp = DocumentsRuleTests.Erp(Cart, CartItem);
            // ApplicationId 1 selects the Altum path. The result's ResponseContent holds the new
            // inquiry number as its first element.
            DocumentsRuleTests.Flavour(1);
            SignedInRequest.Start();
            var repository = new InquiriesRepositoryAltum(erp, null, null);
            var added = await repository.AddInquiryFromCart(1, 1, 1, 2);
            DocumentsRuleTests.Flavour(null);
            Assert.Equal(GenericResponseStatus.Success, added.Status);
            JToken list = JToken.FromObject((object)await repository.GetInquiryList(1, 1, 1, "", 1, DateTime.Today, DateTime.Today, 0, 20, false, false, false));
            // The listed inquiry must carry the returned number, and the cart's source number and
            // value must carry over.
            Assert.Equal(((object[])added.ResponseContent)[0], (string)list.SelectToken("data.Set1[0].Number"));
            Assert.Equal("ZAP-7", (string)list.SelectToken("data.Set1[0].SourceNumber"));
            Assert.Equal(2 * 185m, (decimal)list.SelectToken("data.Set1[0].NetValue"));
        }
    }

    /// <summary>
    /// DisableParallelization stops this collection from running alongside any other test, since
    /// Flavour edits settings shared by the whole process.
    /// </summary>
    [CollectionDefinition("Inquiries from carts", DisableParallelization = true)]
    public class InquiriesFromCartsCollection { }
}
