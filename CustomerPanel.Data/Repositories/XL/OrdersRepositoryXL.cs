/*
 * Holds the order operations of OrdersRepositoryXL. It maps application language ids to dictionary
 * ids, ends API sessions, and writes document attributes by first updating them through SQL and
 * otherwise adding them through cdn_api. It also builds a paged order list with each order's
 * quotes attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Attachments.Abstract;
using CustomerPanel.Data.Infrastructure.Configuration.Abstract;
using CustomerPanel.Data.Infrastructure.Languages.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Const;
using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.Data.Repositories.Interfaces;
using cdn_api;
using Insight.Database;
using CustomerPanel.IndexServiceInterface;

namespace CustomerPanel.Data.Repositories.XL
{
	using Helpers;
	using Insight.Database;

	public partial class OrdersRepositoryXL : OrdersRepositoryBase
	{
		/// <summary>
		/// Stamped as the version on every attribute structure passed to XLDodajAtrybut.
		/// </summary>
		private const int ApiVersion = 20182;

		public OrdersRepositoryXL(ISqlConnectionManager manager, ICartRepository cartRepository, IConfigurationProvider configurationProvider, IGetAttachmentHashGenerator getAttachmentHashGenerator)
			: base(manager, cartRepository, configurationProvider, getAttachmentHashGenerator)
		{

		}

		/// <summary>
		/// Any id not listed, including 0 and 1, falls to the default of 20.
		/// </summary>
		internal static int DictionaryLangId(byte languageId)
		{
			switch (languageId)
			{
				case 2:
					return 21;
				case 3:
					return 34;
				case 4:
					return 22;
				case 5:
					return 24;
				case 6:
					return 35;
				case 7:
					return 23;
				case 8:
					return 36;
				default:
					return 20;
			}
		}
		private static void Logout(int sessionId)
		{
			var result = cdn_api.cdn_api.XLLogout(sessionId);
			// A nonzero return code is treated as failure and is put into the exception message.
			if (result != 0)
			{
				throw new Exception($"Wystąpił błąd w XLLogOut o numerze {result}");
			}
		}

		/// <summary>
		/// Runs to its end on the caller's thread, the one attached to the session (the update query on
		/// the thread pool), so the attribute is written before the caller goes on and logs out, and
		/// exceptions thrown here reach the caller.
		/// </summary>
		private void AddAttribute(int sessionId, int gidType, int gidNumber, int gidNo, string className, string value)
		{
			// Blank or whitespace-only values are skipped, so nothing is written.
			if (string.IsNullOrWhiteSpace(value))
			{
				return;
			}

			// When the SQL update of an existing attribute reports true, the API add below is
			// skipped.
			if (Task.Run(() => UpdateXLAttribute(gidType, gidNumber, gidNo, className, value)).Result)
			{
				return;
			}

			// Reached only when the update returned false.
			XLAtrybutInfo_20182 xlAttribute = new XLAtrybutInfo_20182();
			xlAttribute.Wersja = ApiVersion;
			xlAttribute.GIDTyp = gidType;
			xlAttribute.GIDNumer = gidNumber;
			xlAttribute.GIDLp = gidNo;
			xlAttribute.Klasa = className;
			xlAttribute.Wartosc = value;
			cdn_api.cdn_api.XLDodajAtrybut(sessionId, xlAttribute);
		}

		private async Task<bool> UpdateXLAttribute(int gidType, int gidNumber, int gidNo, string className, string value)
		{
			return await Manager.Connection.UpdateXLAttribute(gidType, gidNumber, gidNo, className, value, 600);
		}

		public override async Task<object> GetOrderList(byte languageId, int customerId, int contactId, string document, int stateId, DateTime dateFrom, DateTime dateTo, int skip, int take, bool getFilter, bool updateFilter,
			bool controlDate)
		{
			var ids = new List<ResultIds>();
			var isDocumentIdentifier = false;
			// With no search text, ids stays empty and isDocumentIdentifier stays false.
			if (!string.IsNullOrWhiteSpace(document))
			{
				int results;
				ids = FilterHelper.SearchLucene(document, Category.Orders, out results, out isDocumentIdentifier);
			}

            var response = await Manager.Connection
				.GetOrderList(ids, languageId, customerId, contactId, stateId, dateFrom, dateTo, skip, take,
					ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage)languageId),
					default(int?), isDocumentIdentifier, 600);
			var count = response.Set1.Count;
			// With take 10, eleven rows mean the eleventh is dropped and NextPageExists is true,
			// while ten rows are kept as they are and give false.
			var nextPageExists = count > take;
			if (nextPageExists)
			{
				response.Set1.RemoveAt(count - 1);
			}

			// Copies Set2 so quotes can still be matched after Set2 is cleared below.
			var set2 = new List<dynamic>(response.Set2);

			foreach (dynamic row in response.Set1)
			{
				// For Czech and Slovak only, DeliveryMethod is converted from ANSI to Unicode.
				if (languageId == (byte)ApplicationLanguage.Czech || languageId == (byte)ApplicationLanguage.Slovak)
				{
					row["DeliveryMethod"] = AnsiToUnicode.ConvertAnsiToUnicode(row["DeliveryMethod"]);
				}
				// Every order gets a Quotes list, which stays empty when no quote row matches.
				row["Quotes"] = new List<FastExpando>();
				// Matches quote rows whose DocumentId equals the order Id by scanning the whole
				// copy once per order.
				foreach (var quoteRow in set2.FindAll(x => x["DocumentId"] == row["Id"]))
				{
					var quote = new FastExpando();

					quote.Add("Id", quoteRow["Id"]);
					quote.Add("Number", quoteRow["Number"]);
					row["Quotes"].Add(quote);
				}
			}
			// Quote rows leave the response only nested inside their orders.
			response.Set2.Clear();
			return new {Response = response, NextPageExists = nextPageExists};
		}
	}
}
