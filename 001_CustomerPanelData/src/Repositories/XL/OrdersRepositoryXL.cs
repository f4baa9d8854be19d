using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CustomerPanel.Common.LogCategories.Const;
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Attachments.Abstract;
using CustomerPanel.Data.Infrastructure.Configuration.Abstract;
using CustomerPanel.Data.Infrastructure.Languages.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Const;
using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.Data.Repositories.Interfaces;
using CustomerPanel.Data.XlModels;
using CustomerPanel.Helpers.Const;
using CustomerPanel.Models;
using CustomerPanel.Models.Models;
using CustomerPanel.Models.Models.Abstract;
using CustomerPanels.Logger.ApplicationLogger;
using cdn_api;
using Insight.Database;
using PagedList;
using CustomerPanel.Configuration;
using CustomerPanel.Data.Infrastructure.OrderProcessor;
using CustomerPanel.Data.Models;
using XLWrapper;
using CustomerPanel.IndexServiceInterface;

namespace CustomerPanel.Data.Repositories.XL
{
	using CustomerPanel.Data.Models;
	using CustomerPanel.Models;
	using CustomerPanel.Models.Pages;
	using Helpers;
	using Insight.Database;

	public partial class OrdersRepositoryXL : OrdersRepositoryBase
	{
		private const int ApiVersion = 20182;

		public OrdersRepositoryXL(ISqlConnectionManager manager, ICartRepository cartRepository, IConfigurationProvider configurationProvider, IGetAttachmentHashGenerator getAttachmentHashGenerator)
			: base(manager, cartRepository, configurationProvider, getAttachmentHashGenerator)
		{

		}

		public override async Task<Results<object>> AddApiOrder(byte languageId, int customerId, int contactId, byte cartId, Results<object, object, object, object> items)
		{
			string xlErrorDetail = null;
			Results<object> result = default(Results<object>);
			int xlSessionID;
			int kwotaProduktowOdceny;
			int languageCode = DictionaryLangId(languageId);

			int loginError = XlLogIn(out xlSessionID);
			if (loginError == 0)
			{
				XLZamowienieInfo_20182 order = new XLZamowienieInfo_20182();
				int autonumerError;
				XLTowarInfo_20182 xlProduct = new XLTowarInfo_20182();

				// Delivery method text for languages 6 and 7 is converted from ANSI to Unicode
				// before use; GetOrderList does the same for these two languages.
				if (languageId == 6 || languageId == 7)
				{
					foreach (dynamic product in items.Set1)
					{
						product.DeliveryMethod = AnsiToUnicode.ConvertAnsiToUnicode(product.DeliveryMethod);
					}

				}

				Dictionary<string, object> filter = new Dictionary<string, object>();

				filter.Add("ContactId", contactId);

				XLUzytkownikInfo_20182 xlUser = new XLUzytkownikInfo_20182();
				xlUser.Wersja = 20182;

				// A non-zero result here returns null without logging out the session opened
				// above.
				int xlGetUserDataResult = cdn_api.cdn_api.XLGetUserParam(xlSessionID, ref xlUser, (int)ConfigurationLocal.ErpKey.FakturyZaliczkoweGroupName);
				if (xlGetUserDataResult != 0)

				{
					return null;
				}

				order.Wersja = ApiVersion;
				order.Typ = 2033;

				order.Podtyp = ConfigurationLocal.OrderType;
				int successNumeration = cdn_api.cdn_api.XLWyznaczNumerDokumentu(
					xlSessionID,
					order.Typ,
					ref xlUser,
					out autonumerError);

				Results<object> addAdvancedPaymentResult = null;
				// For cart 2 the order is stored locally with the number from
				// XLWyznaczNumerDokumentu, and the comment of the first item (empty if there are
				// no items) is saved with it.
				if (cartId == 2)
				{
					dynamic firstItem = items.Set1.FirstOrDefault();
					string comment = firstItem != null ? (string)firstItem.Comment ?? string.Empty : string.Empty;
					int? orderId = await Manager.Connection.InsertMainOrderAndGetInsertedIdAsync(customerId, contactId, autonumerError, order.Typ, order.Podtyp, null, null, comment, default(int?), 600);
					addAdvancedPaymentResult = await Manager.Connection.InsertAdvancedPaymentOrderAsync(orderId, 600);

				}

				// When XLAddOrder fails, execution falls through to the exception below, which
				// reports loginError (0 at that point) and xlErrorDetail.
				if (XLAddOrder(xlSessionID, ref order, out kwotaProduktowOdceny, out xlErrorDetail))
				{
					foreach (dynamic item in items.Set1)
					{
						xlProduct.Wersja = ApiVersion;
						xlProduct.GIDLp = item.GIDLp;
						xlProduct.Ilosc = item.Quantity;
						xlProduct.KhKod = item.SymfoniaID.ToString();
						xlProduct.KodKreskowy = string.Empty;
						xlProduct.KodTowaru = item.Indeks;
						xlProduct.Opis = string.Empty;

						// Attributes from Set4 are written only for carts other than 2; cart 2
						// gets the advance-payment records instead.
						if (cartId != 2)
						{
							foreach (dynamic line in items.Set4)
							{
								if (line.GIDLp == item.GIDLp)
								{
									// Attributes are keyed by the absolute GIDNumer, so a negative
									// number in the line data addresses the same record as its
									// positive value.
									string attribTozsamosc = line.GIDTyp + " " + Math.Abs(line.GIDNumer) + " " + line.GIDLp;
									// TERMMIN and TERMMAX both take the line's Termin, or today's
									// date when Termin is DateTime.MinValue.
									AddAttribute(xlSessionID, line.GIDTyp, Math.Abs(line.GIDNumer), line.GIDLp, "TERMMIN", line.Termin != DateTime.MinValue ? line.Termin.ToString("yyyy-MM-dd") : DateTime.Now.ToString("yyyy-MM-dd"));
									AddAttribute(xlSessionID, line.GIDTyp, Math.Abs(line.GIDNumer), line.GIDLp, "TERMMAX", line.Termin != DateTime.MinValue ? line.Termin.ToString("yyyy-MM-dd") : DateTime.Now.ToString("yyyy-MM-dd"));
									AddAttribute(xlSessionID, line.GIDTyp, Math.Abs(line.GIDNumer), line.GIDLp, "NAZWATOWARU", item.Name);
									AddAttribute(xlSessionID, line.GIDTyp, Math.Abs(line.GIDNumer), line.GIDLp, "WARTOSCZAMOWIENIAZLOTO", item.TotalNetto);
									AddAttribute(xlSessionID, line.GIDTyp, Math.Abs(line.GIDNumer), line.GIDLp, "KODTOWARU", item.Indeks);
									AddAttribute(xlSessionID, line.GIDTyp, Math.Abs(line.GIDNumer), line.GIDLp, "GRAWSERWISIE", GetGravureFromShippingAndOutsource(line.Shipping, line.Outsource));
									AddAttribute(xlSessionID, line.GIDTyp, Math.Abs(line.GIDNumer), line.GIDLp, "KOLEJNOSC", line.GIDLp.ToString());
									AddAttribute(xlSessionID, line.GIDTyp, Math.Abs(line.GIDNumer), line.GIDLp, "DATAWYSYLKI", line.Shipping?.ToString("yyyy-MM-dd"));
									AddAttribute(xlSessionID, line.GIDTyp, Math.Abs(line.GIDNumer), line.GIDLp, "RODZAJ", "produkt");

									// Every advance-payment row returned for the order is attached
									// to each product line under the same attribute class.
									if (addAdvancedPaymentResult != null)
									{
										foreach (dynamic advancedPayment in addAdvancedPaymentResult.Set1)
										{
											AddAttribute(xlSessionID, line.GIDTyp, Math.Abs(line.GIDNumer), line.GIDLp, CdnPanelERPAttributes.ClassKey, advancedPayment.ID.ToString());
										}
									}
								}
							}
						}



						cdn_api.cdn_api.XLDodajTowar(xlSessionID, ref xlProduct);
					}
					int result1 = cdn_api.cdn_api.XLOperacjaMagazynowa(xlSessionID, order.Typ, out int xlMagDokGIDTyp, out int xlMagDokGIDNumer);

					// The cart is emptied and its date updated only after every product line and
					// the warehouse operation have been sent.
					await Manager.Connection.DeleteCartAsync(cartId, 600);
					await Manager.Connection.UpdateCartDateAsync(cartId, 600);
					cdn_api.cdn_api.XLLogout(xlSessionID);
					// result is never assigned, so a successful call returns
					// default(Results<object>).
					return result;
				}
			}

			throw new Exception(string.Format("Wystąpił błąd w XLLogIn o numerze {0}, komunikat błędu:{1}", loginError, xlErrorDetail));
		}

		/// <summary>
		/// Portal language ids 2 to 8 map to dictionary codes; any other id, including 1, maps to
		/// 20.
		/// </summary>
		private static int DictionaryLangId(byte languageId)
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
			if (result != 0)
			{
				throw new Exception($"Wystąpił błąd w XLLogOut o numerze {result}");
			}
		}

		/// <summary>
		/// async void: callers cannot await this, so the update query and the XLDodajAtrybut call
		/// may still be running when the caller moves on, and exceptions thrown here are not passed
		/// back to the caller.
		/// </summary>
		private async void AddAttribute(int sessionId, int gidType, int gidNumber, int gidNo, string className, string value)
		{
			// Null, empty or blank values are skipped entirely, so an attribute such as
			// DATAWYSYLKI is not written when the line has no shipping date.
			if (string.IsNullOrWhiteSpace(value))
			{
				return;
			}

			// An existing attribute is updated in the database first; a new attribute is added
			// through the API only when that update reports false.
			if (await UpdateXLAttribute(gidType, gidNumber, gidNo, className, value))
			{
				return;
			}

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
			if (!string.IsNullOrWhiteSpace(document))
			{
				int results;
				ids = FilterHelper.SearchLucene(document, Category.AwaitingQuotes, out results, out isDocumentIdentifier);
			}

            var response = await Manager.Connection
				.GetOrderList(ids, languageId, customerId, contactId, stateId, dateFrom, dateTo, skip, take,
					ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage)languageId),
					default(int?), isDocumentIdentifier, 600);
			var result = response.Set1.Count;
			var nextPageExists = result > take;
			if (nextPageExists)
			{
				// The query is expected to return up to take + 1 rows; the extra row only signals
				// that another page exists and is dropped here, so with take = 20 and 21 rows
				// returned, 20 are sent and NextPageExists is true.
				response.Set1.RemoveAt(result - 1);
			}

			var set2 = new List<dynamic>(response.Set2);

			foreach (dynamic row in response.Set1)
			{
				if (languageId == 6 || languageId == 7)
				{
					row["DeliveryMethod"] = AnsiToUnicode.ConvertAnsiToUnicode(row["DeliveryMethod"]);
				}
				row["Quotes"] = new List<FastExpando>();
				// Quotes are matched to an order by DocumentId equal to the order's Id; an order
				// with no matching rows keeps an empty Quotes list rather than null.
				foreach (var ex in set2.FindAll(x => x["DocumentId"] == row["Id"]))
				{
					var quote = new FastExpando();

					quote.Add("Id", ex["Id"]);
					quote.Add("Number", ex["Number"]);
					row["Quotes"].Add(quote);
				}
			}
			// Quotes are already copied into each row, so the separate set is emptied to avoid
			// sending it twice.
			response.Set2.Clear();
			return new {Response = response, NextPageExists = nextPageExists};
		}
	}
}
