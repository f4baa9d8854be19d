/*
 * Answers item queries for the current customer by loading that customer's configuration and
 * passing its settings to database calls on Manager.Connection. GetConfiguration looks up the
 * customer from the current identity, and the public methods read the optional keys "ShowFeatures"
 * and "DefaultTwrGroup" from its result. A missing value becomes null rather than a default. Each
 * public method maps the application language id to an ERP language id through
 * ActiveLanguagesHolder before calling the database.
 */
using CustomerPanel.Data.Infrastructure.Carts.CartsImport.Response.Concrete;
using CustomerPanel.Data.DatabaseAdditionalTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Insight.Database;
using CustomerPanel.Data.Security;
using System.Transactions;
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Configuration.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Concrete;
using System.Net.Mail;
using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.Data.Infrastructure.DiscountPermission.Concrete;
using CustomerPanel.Data.Infrastructure.Article.GettingUnitConverter.Concrete;

namespace CustomerPanel.Data.Repositories.XL
{
    public partial class ItemsRepositoryXL : ItemsRepositoryBase
    {
        /// <summary>
        /// A null "ShowFeatures" is passed through as null, and any other value goes through
        /// Convert.ToBoolean. The default language and customer group arguments are always null,
        /// and the command timeout is 600 seconds.
        /// </summary>
        public async override Task<IEnumerable<dynamic>> GetClassesParameters(byte languageId, bool onlyAvailable)
        {
            var configuration = await GetConfiguration();
            bool? showFeatures = configuration["ShowFeatures"] == null ? (bool?)null  : Convert.ToBoolean(configuration["ShowFeatures"]);

            return await Manager.Connection.GetClassesParameters(languageId, onlyAvailable, showFeatures: showFeatures, erpLanguageId: ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((Infrastructure.Languages.Const.ApplicationLanguage)languageId), defaultLanguageId: null, customerGroupId: null, commandTimeout : 600);
        }

        /// <summary>
        /// Uses the same DefaultTwrGroup conversion as GetUnitsIdAndCheckProductAvailability: null
        /// stays null, and anything else goes through Convert.ToInt32. Both argument slots after
        /// languageErpId are passed as null.
        /// </summary>
        public async override Task<Results<dynamic, dynamic>> GetTree(byte languageId, int customerId, int groupId)
        {
            int? languageErpId = ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((Infrastructure.Languages.Const.ApplicationLanguage)languageId);
            var configuration = await GetConfiguration();
            int? defaultTwrGroup = configuration["DefaultTwrGroup"] == null ? (int?)null : Convert.ToInt32(configuration["DefaultTwrGroup"]);

            return await Manager.Connection.GetTree(languageId, customerId, groupId, languageErpId, null, null, defaultTwrGroup, commandTimeout : 600);
        }

        /// <summary>
        /// The CustomerIdentifier takes only the identity's CustomerId; its second argument is
        /// null.
        /// </summary>
        protected async override Task<IReadOnlyDictionary<string, object>> GetConfiguration()
        {
            var currentIdentity = IdentityService.GetIdentity();

            return await _configurationProvider.GetConfiguration(customerIdentifier: new CustomerIdentifier(currentIdentity.CustomerId, null));
        }

        /// <summary>
        /// Checks the flags in the order calculateDiscount, showCode, showState, showImages, so
        /// only the first null one is reported. For example, with showCode and showImages both
        /// null, only "ShowCode parameter has null value" is logged and thrown. Each message is
        /// logged before the exception is thrown.
        /// </summary>
        private async Task LogMessageThrowExceptionIfRequired(bool? calculateDiscount, bool? showImages, bool? showCode, bool? showState)
        {
            if (!calculateDiscount.HasValue)
            {
                Logger.Log("CalculateDiscount parameter has null value", true);
                throw new Exception("CalculateDiscount parameter has null value");
            }

            if (!showCode.HasValue)
            {
                Logger.Log("ShowCode parameter has null value", true);
                throw new Exception("ShowCode parameter has null value");
            }

            if (!showState.HasValue)
            {
                Logger.Log("ShowState parameter has null value", true);
                throw new Exception("ShowState parameter has null value");
            }

            if (!showImages.HasValue)
            {
                Logger.Log("ShowImages parameter has null value", true);
                throw new Exception("ShowImages parameter has null value");
            }
        }

        public async override Task<GetUnitsIdAndCheckProductAvailabilityResponse> GetUnitsIdAndCheckProductAvailability(List<ProductIdWithUnit> productIdWithUnits, int languageId, List<int> productsId, int customerId, int contactId)
        {
            // Duplicates are removed using ProductIdWithUnit equality, which is also the key
            // equality for the dictionary built from Set1.
            var productIdWithUnitWithoutDuplicates = productIdWithUnits.Distinct().ToList();
            var productsIdWithoutDuplicates = productsId.Distinct().Select(x => new IntegerDatabase(x)).ToList();
            var configuration = await GetConfiguration();
            int? defaultTwrGroup = configuration["DefaultTwrGroup"] == null ? (int?)null : Convert.ToInt32(configuration["DefaultTwrGroup"]);

            var resultDataFromDatabase = await Manager.Connection.ImportFromCsvCheckUnitsAndProductsAvailability(languageId, productIdWithUnitWithoutDuplicates, productsIdWithoutDuplicates, customerId, ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((Infrastructure.Languages.Const.ApplicationLanguage)languageId), contactId, IdentityService.GetIdentity().CustomerGroupId, defaultTwrGroup);

            // The first result set is keyed by (ProductId, UnitName), and its "No" column becomes
            // the value. A DBNull "No" gives a null entry, so the pair is present but has no
            // number. If the database returns two rows with the same pair, ToDictionary throws.
            var productNameAndUnitIdsAndErpUnitIdsInOwnUnits = new Dictionary<ProductIdWithUnit, int?>(resultDataFromDatabase.Set1.ToDictionary(row => new ProductIdWithUnit(row["ProductId"], row["UnitName"]), row => Convert.IsDBNull(row["No"]) ? null : (int?)row["No"]));
            // The second result set maps each product id ("Value") to its availability flag
            // ("Result"). A repeated product id makes ToDictionary throw.
            var productsIdAvailability = new ReadOnlyDictionary<int, bool>(resultDataFromDatabase.Set2.ToDictionary(x => (int)x["Value"], x => (bool)x["Result"]));

            return new GetUnitsIdAndCheckProductAvailabilityResponse(productNameAndUnitIdsAndErpUnitIdsInOwnUnits, productsIdAvailability);
        }
    }
}
