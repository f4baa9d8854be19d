/*
 * Fetches one quote's details through a database call on the shared connection, then reshapes the
 * returned result sets for display. GetQuoteDetails loads the configuration of the customer in the
 * current identity and turns its entries into typed, mostly nullable settings. It passes them to
 * the connection call and, once results return, requires the three display flags to be set. It
 * then edits rows in place: it removes hidden columns, turns numbers into culture-formatted
 * strings, converts Czech and Slovak text, and adds two app settings to the first Set4 row.
 */
using CustomerPanel.Data.Helpers;
using Insight.Database;
using System;
using System.Configuration;
using System.Threading.Tasks;
using CustomerPanel.Data.Infrastructure.Configuration.Abstract;
using CustomerPanel.Data.Infrastructure.Languages.Concrete;
using CustomerPanel.Data.Repositories.Base;
using System.Collections.Generic;
using System.Globalization;
using CustomerPanel.Security;
using CustomerPanel.Data.Infrastructure.Configuration.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Const;
using CustomerPanel.Data.Security;

namespace CustomerPanel.Data.Repositories.XL
{
	public class QuotesRepositoryXL : QuotesRepositoryBase
	{
		public QuotesRepositoryXL(ISqlConnectionManager manager, IConfigurationProvider configurationProvider) : base(manager, configurationProvider)
		{
		}

		public override async Task<Results<dynamic, dynamic, dynamic, dynamic, dynamic, dynamic>> GetQuoteDetails(byte languageId,
			int customerId, int contactId, int quoteId)
		{
			var erpLanguageId = ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage)languageId);

			var configuration = await GetConfiguration();

			// A missing entry becomes null rather than a default, so the query receives null; a
			// present value such as "5" becomes 5.
			int? companyUnitId = configuration["CompanyUnitId"] == null ? (int?)null : System.Convert.ToInt32(configuration["CompanyUnitId"]);

			bool? stockFunctionXl = configuration["StockFunctionXl"] == null ? (bool?)null : System.Convert.ToBoolean(configuration["StockFunctionXl"]);
			bool? stockFromWarehouse = configuration["StockFromWarehouse"] == null ? (bool?)null : System.Convert.ToBoolean(configuration["StockFromWarehouse"]);
			// Unlike the nullable settings, a missing WarehouseId is not checked here:
			// Convert.ToInt32 turns null into 0.
			int warehouseId = System.Convert.ToInt32(configuration["WarehouseId"]);
			bool? showCode = configuration["ShowCode"] == null ? (bool?)null : System.Convert.ToBoolean(configuration["ShowCode"]);
			bool? showState = configuration["ShowState"] == null ? (bool?)null : System.Convert.ToBoolean(configuration["ShowState"]);
			bool? showImages = configuration["ShowImages"] == null ? (bool?)null : System.Convert.ToBoolean(configuration["ShowImages"]);
			int? priceMode = configuration["PriceMode"] == null ? (int?)null : System.Convert.ToInt32(configuration["PriceMode"]);
			bool? getDeliveryCost = configuration["GetDeliveryCost"] == null ? (bool?)null : System.Convert.ToBoolean(configuration["GetDeliveryCost"]);
			bool? stateMode = configuration["StateMode"] == null ? (bool?)null : System.Convert.ToBoolean(configuration["StateMode"]);
			// Both color values also fall back to 0 when their entries are missing, because
			// Convert.ToInt64 maps null to 0.
			long stateAvailableColor = System.Convert.ToInt64(configuration["StateAvailableColorRaw"]);
			long stateNoneColor = System.Convert.ToInt64(configuration["StateNoneColorRaw"]);

			// The arguments are positional, so their order must match the parameter list of the
			// connection method exactly.
			var results = await Manager.Connection.GetQuoteDetails(
				languageId,
				customerId,
				contactId,
				quoteId,
				erpLanguageId,
				null,
				null,
				getDeliveryCost,
				warehouseId,
				null,
				companyUnitId,
				stockFunctionXl,
				null,
				stockFromWarehouse,
				showImages,
				showCode,
				showState,
				stateMode,
				priceMode,
				stateAvailableColor,
				stateNoneColor,
				600);

			// This check runs only after the query has completed. It throws if any display flag is
			// null, so the .Value reads further down always see a value.
			await LogMessageThrowExceptionIfRequired(
				showImages,
				showCode,
				showState);

			// Set4 must hold at least one row, because its first row takes the color fields or
			// loses them.
			if (showState.Value)
			{
				results.Set4[0]["StateAvailableColor"] = stateAvailableColor;
				results.Set4[0]["StateNoneColor"] = stateNoneColor;
			}
			else
			{
				((IDictionary<string, object>)results.Set4[0]).Remove("StateAvailableColor");
				((IDictionary<string, object>)results.Set4[0]).Remove("StateNoneColor");
			}

			// For Czech and Slovak, the text columns in Set1 and Set4 are converted from ANSI; the
			// Set5 rows are converted inside the loop below.
			if (languageId == (byte)ApplicationLanguage.Czech || languageId == (byte)ApplicationLanguage.Slovak)
			{
				foreach (var unit in results.Set1)
				{
					unit["Name"] = AnsiToUnicode.ConvertAnsiToUnicode(unit["Name"]);
					unit["Value"] = AnsiToUnicode.ConvertAnsiToUnicode(unit["Value"]);
				}

				foreach (var paymentForm in results.Set4)
				{
					paymentForm["PaymentForm"] = AnsiToUnicode.ConvertAnsiToUnicode(paymentForm["PaymentForm"]);
					paymentForm["DeliveryMethod"] = AnsiToUnicode.ConvertAnsiToUnicode(paymentForm["DeliveryMethod"]);
					paymentForm["Description"] = AnsiToUnicode.ConvertAnsiToUnicode(paymentForm["Description"]);
				}
			}

			foreach (var row in results.Set5)
			{
				if (!showCode.Value)
				{
					((IDictionary<string, object>)row).Remove("Code");
				}

				// A precision of 2 selects two decimals; any other value selects four.
				var precision = System.Convert.ToByte(row["Precision"]);
				string priceFormat = precision == 2 ? "{0:n2}" : "{0:n4}";

				// Replacing "." with the current decimal separator lets Convert.ToDecimal parse
				// under the current culture. For example, with precision 2 and a comma separator,
				// "12.5" becomes "12,5", then 12.5m, then "12,50". The price is now a string.
				row["Price"] =
					string.Format(priceFormat, System.Convert.ToDecimal(row["Price"].ToString().Replace(".",
						CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)));

				row["NetValue"] =
					string.Format("{0:n2}", System.Convert.ToDecimal(row["NetValue"].ToString().Replace(".",
						CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)));

				row["GrossValue"] =
					string.Format("{0:n2}", System.Convert.ToDecimal(row["GrossValue"].ToString().Replace(".",
						CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)));

				if (showState.Value)
				{
					var StockLevel = System.Convert.ToDouble(row["StockLevel"].ToString().Replace(".",
						CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));

					// Unit totals are floored and printed without decimals, so 7.9 becomes "7";
					// other stock levels keep four decimals, so 7.9 becomes "7.9000" in the
					// current culture.
					row["StockLevel"] = System.Convert.ToBoolean(row["IsUnitTotal"]) ? string.Format("{0}", Math.Floor(System.Convert.ToDecimal(StockLevel))) : string.Format("{0:n4}", StockLevel);
				}
				else
				{
					((IDictionary<string, object>)row).Remove("StockLevel");
					((IDictionary<string, object>)row).Remove("Type");
				}

				if (languageId == (byte)ApplicationLanguage.Czech || languageId == (byte)ApplicationLanguage.Slovak)
				{
					row["Name"] = AnsiToUnicode.ConvertAnsiToUnicode(row["Name"]);
					row["Unit"] = AnsiToUnicode.ConvertAnsiToUnicode(row["Unit"]);
					row["UnitConversion"] = AnsiToUnicode.ConvertAnsiToUnicode(row["UnitConversion"]);
				}
			}

			((IDictionary<string, object>)results.Set4[0]).Remove("Precision");

			((IDictionary<string, object>)results.Set4[0]).Add(
				"CartCount", System.Convert.ToByte(ConfigurationManager.AppSettings["CartCount"]));

			((IDictionary<string, object>)results.Set4[0]).Add(
				"ApplicationId", System.Convert.ToByte(ConfigurationManager.AppSettings["ApplicationId"]));

			// Set4[0] now also holds CartCount and ApplicationId, read from app settings as bytes.
			return results;
		}

		/// <summary>
		/// The configuration is keyed by the customer of the current identity, not by the
		/// customerId passed to GetQuoteDetails.
		/// </summary>
		protected override async Task<IReadOnlyDictionary<string, object>> GetConfiguration()
		{
			var cpIdentity = IdentityService.GetIdentity();
			var configuration = await _configurationProvider.GetConfiguration(
			     new CustomerIdentifier(cpIdentity.CustomerId));
			return configuration;
		}

		/// <summary>
		/// The flags are checked in the order code, state, images. The first null one is logged and
		/// then thrown as an Exception, so later flags go unchecked.
		/// </summary>
		private async Task LogMessageThrowExceptionIfRequired(bool? showImages, bool? showCode, bool? showState)
		{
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
	}
}
