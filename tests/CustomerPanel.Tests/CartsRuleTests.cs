/*
 * Calls two stored procedures of the ERP repository, each over a fresh seed copy. One finds the
 * cart articles a customer may not add. The other matches CSV import rows to units and products.
 * Each test asserts on the rows of the Set1 and Set2 result sets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CustomerPanel.Data.DatabaseAdditionalTypes;
using CustomerPanel.Data.Repositories.Interfaces;
using Xunit;

namespace CustomerPanel.Tests
{
    public class CartsRuleTests
    {
        /// <summary>The procedures over a fresh copy of the seed.</summary>
        internal static ISqlRepository Erp()
        {
            // A unique file name per call means no two tests write to the same copy.
            var seed = Path.Combine(Path.GetTempPath(), "seed-" + Guid.NewGuid().ToString("N") + ".json");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.json"), seed);
            return new ErpDatabase.ErpConnectionManager(seed).Connection;
        }

        [Theory]
        [InlineData(1, new[] { 6, 99 })]
        [InlineData(2, new[] { 99 })]
        public async Task UnknownAndHiddenArticlesAreForbidden(int customerId, int[] forbidden)
        {
            // Articles 1, 6 and 99 are offered. Customer 1 is refused 6 and 99, and customer 2
            // only 99, so article 6 is hidden from customer 1 alone.
            var articles = new List<ArticleWithCartPosition> { new ArticleWithCartPosition(1, 1), new ArticleWithCartPosition(2, 6), new ArticleWithCartPosition(3, 99) };
            var result = await Erp().CheckPermissionToAddArticlesToCart(articles, customerId);
            Assert.Equal(forbidden, result.Set1.Select(r => (int)r["ArticleId"]));
        }

        [Fact]
        public async Task ImportCheckFindsUnitsByNameAndRefusesHiddenArticles()
        {
            var units = new List<ProductIdWithUnit> { new ProductIdWithUnit(4, "opak"), new ProductIdWithUnit(4, ""), new ProductIdWithUnit(4, "kg") };
            var result = await Erp().ImportFromCsvCheckUnitsAndProductsAvailability(1, units, new List<IntegerDatabase> { new IntegerDatabase(4), new IntegerDatabase(6) }, 1, null, 1, 1);
            // The unit "opak" resolves to number 1, the empty name to 0 and "kg" to no number
            // (null). Products 4 and 6 give true and false, as 6 is refused.
            Assert.Equal(new int?[] { 1, 0, null }, result.Set1.Select(r => (int?)r["No"]));
            Assert.Equal(new[] { true, false }, result.Set2.Select(r => (bool)r["Result"]));
        }
    }
}
