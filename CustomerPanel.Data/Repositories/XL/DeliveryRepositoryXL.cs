/*
 * Returns one page of package detail rows, mapping the UI language to an ERP language id. It reads
 * show-code and show-images flags from the signed-in customer's configuration. Rows in Set5 are
 * trimmed to the page size, names are converted for Russian and Ukrainian, and each row gets an
 * empty FromBinary field. The result is wrapped in an anonymous object with a HasMore flag.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Configuration.Abstract;
using CustomerPanel.Data.Infrastructure.Configuration.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Const;
using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.Data.Security;
using CustomerPanel.Security;

namespace CustomerPanel.Data.Repositories.XL
{
	public class DeliveryRepositoryXL : DeliveryRepositoryBase
	{
		#region Consctructors

		public DeliveryRepositoryXL(ISqlConnectionManager manager, IConfigurationProvider configurationProvider)
			: base(manager, configurationProvider)
		{ }

		#endregion


		#region Public methods
		
		public async override Task<object> GetPackageDetails(byte languageId, int customerId, int packageId, int skip, int take)
		{
			var erpLanguageId = ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage)languageId);

			var configuration = await GetConfiguration();
			// Absent keys throw. A key present with a null value becomes a null flag.
			var showCode = configuration["ShowCode"] == null ? null : (bool?)Convert.ToBoolean(configuration["ShowCode"]);
			var showImages = configuration["ShowImages"] == null ? null : (bool?)Convert.ToBoolean(configuration["ShowImages"]);

			var result = await Manager.Connection.GetPackageDetails(languageId, customerId, packageId, skip, take, erpLanguageId, null, showImages, showCode, 600);

			var resultsCount = result.Set5.Count;
			// With take 20 and 21 rows returned, HasMore is true and the last row is dropped,
			// leaving 20.
			var hasNextPage = resultsCount > take;

			if (hasNextPage)
			{
				result.Set5.RemoveAt(resultsCount - 1);
			}

			// This runs after trimming, so the dropped row is never converted or extended.
			foreach (var item in result.Set5)
			{
				// Only Russian and Ukrainian names are converted; other languages keep the name as
				// returned.
				if (languageId == (byte)CustomerPanel.Data.Infrastructure.Languages.Const.ApplicationLanguage.Russian || languageId == (byte)CustomerPanel.Data.Infrastructure.Languages.Const.ApplicationLanguage.Ukrainian)
				{
					item["Name"] = AnsiToUnicode.ConvertAnsiToUnicode(item["Name"]);
				}

				((IDictionary<string, object>)item).Add("FromBinary", String.Empty);
			}


			return new
			{
				Data = result,
				HasMore = hasNextPage
			};
		}

		#endregion


		#region Overrides

		protected async override Task<System.Collections.Generic.IReadOnlyDictionary<string, object>> GetConfiguration()
		{
			var identity = IdentityService.GetIdentity();
			var identifier = new CustomerIdentifier(identity.CustomerId, null);

			return await _configurationProvider.GetConfiguration(identifier);
		}

		#endregion
	}
}
