/*
 * Fetches header parameters for a customer and contact, using currency, tolerance and price-mode
 * values from the signed-in customer's configuration. That configuration is keyed by the
 * identity's customer id, not by the customerId argument. The first returned row gains an
 * ApplicationId entry read from app settings.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Threading.Tasks;
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Attachments.Abstract;
using CustomerPanel.Data.Infrastructure.Configuration.Abstract;
using CustomerPanel.Data.Infrastructure.Configuration.Concrete;
using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.Data.Security;

namespace CustomerPanel.Data.Repositories.XL
{
	public class CustomerRepositoryXL : CustomerRepositoryBase
	{
		#region Constructors

		public CustomerRepositoryXL(ISqlConnectionManager manager, IGetAttachmentHashGenerator getAttachmentHashGenerator, IConfigurationProvider configurationProvider)
			: base(manager, getAttachmentHashGenerator, configurationProvider)
		{ }

		#endregion


		#region Methods

		public async override Task<Insight.Database.Results<dynamic, dynamic, dynamic, dynamic, dynamic>> GetHeaderParameters(int customerId, int contactId)
		{
			var configuration = await GetConfiguration();

			// The indexer throws if a key is absent. Only a key that is present with a null value
			// is passed on as a null parameter.
			var sysCurrency = configuration["SysCurrency"] != null ? configuration["SysCurrency"].ToString() : null;
			var tolerance = configuration["Tolerance"] == null ? null : (int?)Convert.ToInt32(configuration["Tolerance"]);
			var priceMode = configuration["PriceMode"] == null ? null : (int?)Convert.ToInt32(configuration["PriceMode"]);

			// The next line assumes Set1 has at least one row that does not already hold
			// ApplicationId, because Add throws on a duplicate key. A missing ApplicationId
			// setting converts to 0.
			var result = await Manager.Connection.GetHeaderParameters(customerId, contactId, null, sysCurrency, tolerance, priceMode, 600);
			((IDictionary<string, object>)result.Set1[0]).Add("ApplicationId", Convert.ToByte(ConfigurationManager.AppSettings["ApplicationId"]));

			return result;
		}

		protected async override Task<IReadOnlyDictionary<string, object>> GetConfiguration()
		{
			// The configuration always comes from the current identity, so it can differ from the
			// customer passed to the public methods.
			var identity = IdentityService.GetIdentity();
			var identifier = new CustomerIdentifier(identity.CustomerId, null);

			return await _configurationProvider.GetConfiguration(identifier);
		}

		#endregion
	}
}
