/*
 * Reads email, global and customer-group settings through the shared connection manager, each from
 * the first row of the first result set. Email settings become an EmailConfiguration, or null when
 * no row exists or reading fails. Global settings have two color fields rewritten as HTML color
 * strings. Group settings are returned as a read-only dictionary as they come. An empty result set
 * gives an empty dictionary for the global and group settings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Threading.Tasks;
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Configuration.Concrete;
using CustomerPanel.Data.Repositories.Base;

namespace CustomerPanel.Data.Repositories.XL
{
	public class ConfigurationRepositoryXL : ConfigurationRepositoryBase
	{
		#region Constructors

		public ConfigurationRepositoryXL(ISqlConnectionManager manager)
			: base(manager)
		{
		}

		#endregion


		#region Public methods

		public override async Task<EmailConfiguration> GetEmailConfiguration()
		{
			try
			{
				var result = await Manager.Connection.GetEmailConfiguration(600);
				if (result.Set1.Count == 0)
				{
					return null;
				}

				// Only the first row is read. A missing key, or a value whose boxed type is not
				// exactly bool or byte for the unboxing casts below, throws, and the catch turns
				// that into null.
				var parameters = new Dictionary<string, object>(result.Set1[0]);

				return new EmailConfiguration(
					parameters["ServerSMTP"].ToString(),
					parameters["UserSMTP"].ToString(),
					parameters["PasswordSMTP"].ToString(),
					parameters["SenderAddressSMTP"].ToString(),
					parameters["SenderNameSMTP"].ToString(),
					parameters["ConfirmAddressSMTP"].ToString(),
					parameters["PortSMTP"].ToString(),
					(bool)parameters["AnonymousLoginSMTP"],
					(byte)parameters["ProtocolSMTP"],
					(bool)parameters["SendToCustomer"],
					(bool)parameters["SendToContact"],
					(bool)parameters["SendToSupervision"],
					(bool)parameters["SendToCanvasser"]);
			}
			catch (Exception err)
			{
				// Errors are logged and swallowed, so callers see the same null for a failed read
				// as for a missing row.
				Logger.Log(err, true);
				return null;
			}
		}


		public async override Task<IReadOnlyDictionary<string, object>> GetGlobalConfiguration()
		{
			// A blank or whitespace-only setting is sent as null rather than as an empty string.
			var resourceKeyOfLoginConfirmation = String.IsNullOrWhiteSpace(AppSettings.ResourceKeyOfLoginConfirmation) ? (string)null : AppSettings.ResourceKeyOfLoginConfirmation;
			var result = await Manager.Connection.GetGlobalConfiguration(resourceKeyOfLoginConfirmation, 600);

			if (result.Set1.Count == 0)
			{
				return new ReadOnlyDictionary<string, object>(new Dictionary<string, object>());
			}

			var parameters = new Dictionary<string, object>(result.Set1[0]);
			// FromOle reads the integer in OLE byte order (red in the low byte), so 255 becomes
			// "#FF0000" and 65280 becomes "#00FF00". A null value converts to 0, giving "#000000".
			// Unlike the email method, exceptions here propagate to the caller.
			parameters["StateAvailableColor"] = ColorTranslator.ToHtml(ColorTranslator.FromOle(Convert.ToInt32(parameters["StateAvailableColor"])));
			parameters["StateNoneColor"] = ColorTranslator.ToHtml(ColorTranslator.FromOle(Convert.ToInt32(parameters["StateNoneColor"])));

			return new ReadOnlyDictionary<string, object>(parameters);
		}


		public async override Task<IReadOnlyDictionary<string, object>> GetCustomerGroupConfiguration(int customerGroupId)
		{
			var result = await Manager.Connection.GetCustomerGroupConfiguration(customerGroupId, 600);

			if (result.Set1.Count == 0)
			{
				return new ReadOnlyDictionary<string, object>(new Dictionary<string, object>());
			}

			// No fields are converted here, unlike the global settings.
			return new ReadOnlyDictionary<string, object>(result.Set1[0]);
		}

		#endregion
	}
}
