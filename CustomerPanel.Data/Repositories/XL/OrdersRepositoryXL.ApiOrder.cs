/*
 * Places a sales order for a customer in the ERP through the cdn_api library, then links it to its
 * source quotes and closes the cart. Attributes for each cart line are loaded first, before an API
 * session is opened. A session is then opened, and the order header, its lines, line attributes
 * and header attributes are added to one open document. The document is closed and the session is
 * logged out, and only after that are quote links and cart closing done by other repository calls.
 * The session handle and document handle pass from each API call to the next, so the calls must
 * run in this order.
 */
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Objects.Const.Xl;
using CustomerPanel.Data.Repositories.Interfaces;
using Insight.Database;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web;

namespace CustomerPanel.Data.Repositories.XL
{
    public partial class OrdersRepositoryXL : Base.OrdersRepositoryBase
    {
        /// <summary>
        /// items carries four result sets: Set1 row 0 holds login data, Set2 row 0 holds the
        /// header, Set3 holds one row per cart line, and Set4 holds header attributes. The returned
        /// Results come from CloseDocument.
        /// </summary>
        public override async Task<Results<object>> AddApiOrder(byte languageId, int customerId, int contactId, byte cartId, Results<dynamic, dynamic, dynamic, dynamic> items)
        {
            // One entry is added for every row of Set3, including rows later skipped for zero
            // quantity, so index i in the line loop still finds the right attributes.
            var lineAttributes = new List<Results<dynamic>>();

            foreach (var item in items.Set3)
            {
                var attributes = await _cartRepository.GetAttributesToFill(DictionaryLangId(languageId), customerId, contactId, cartId, Dictionary.SalesOrderType, Convert.ToInt32(item["Id"]));
                lineAttributes.Add(attributes);
            }

            // Runs before the first cdn_api call, so it is outside the try block and nothing here
            // needs a logout.
            new Helpers.Cdnsys().AttachThread();

            var sessionId = 0;
            // The password arrives encoded in Set1 and goes through DecodePassword before login.
            // The log path is built from HttpContext.Current, so this method needs a live web
            // request context.
            var loginInfo = new cdn_api.XLLoginInfo_20182
            {
                Wersja = ApiVersion,
                TrybWsadowy = 1,
                UtworzWlasnaSesje = 1,
                Winieta = -1,
                OpeIdent = items.Set1[0]["Operator"],
                OpeHaslo = DecodePassword.DecodeString(items.Set1[0]["Password"]),
                Baza = items.Set1[0]["Database"],
                SerwerKlucza = items.Set1[0]["KeyServer"],
                ProgramID = "Comarch B2B",
                PlikLog = HttpContext.Current.Server.MapPath("~\\App_Data\\") + "cdnxlapi.log"
            };

            // On success, sessionId holds the session handle that every later call and Logout uses.
            var result = cdn_api.cdn_api.XLLogin(loginInfo, ref sessionId);
            // A non-zero code means no session was opened, so the exception is thrown before the
            // try block and nothing is logged out.
            if (result != 0)
                throw new Exception(string.Format("Wystąpił błąd w XLLogin o numerze {0}", result));

            // A failure after XLLogin (a missing or mistyped field, a quantity that does not parse) logs out
            // before it goes on, so the session and its open document are not left behind.
            cdn_api.XLDokumentZamNagInfo_20182 orderHeader;
            try
            {
                // Only the first row of Set2 is read; the same row supplies the header, the stock
                // flag, the close mode and the above-stock check.
                var headerRow = items.Set2[0];

                orderHeader = new cdn_api.XLDokumentZamNagInfo_20182
                {
                    IgnorujRodzajKnt = 1,
                    Wersja = ApiVersion,
                    Tryb = 2,
                    Typ = 6,
                    KntTyp = (int)ObjectType.Customer,
                    KntFirma = (int)headerRow["CustomerAddressGIDFirm"],
                    KntNumer = (int)headerRow["GeneralCustomerId"],
                    KnDTyp = (int)ObjectType.Customer,
                    KnDNumer = customerId,
                    KnPTyp = (int)headerRow["CustomerPayerType"],
                    KnPNumer = (int)headerRow["CustomerPayerId"],
                    AdwTyp = (int)headerRow["AddressType"],
                    AdwNumer = (int)headerRow["AddressId"],
                    Opis = headerRow["Description"],
                    SposobDst = headerRow["DeliveryMethod"],
                    RealWCalosci = (int)headerRow["CompletionEntirely"],
                    DataRealizacji = (int)headerRow["ReceiptDate"],
                    TerminPlatnosci = (int)headerRow["PaymentDate"],
                    GIDLp = 1,
                    RezerwujZasoby = -1,
                    RabatyOdCenyBezKGO = -1,
                    MagNumer = (int)headerRow["WarehouseId"],
                };
                // The warehouse type and firm are set only for a positive WarehouseId; otherwise
                // they keep their default values.
                if (orderHeader.MagNumer > 0)
                {
                    orderHeader.MagTyp = 208;
                    orderHeader.MagFirma = (int)headerRow["WarehouseGIDFirm"];
                }
                orderHeader.FlagaNB = headerRow["VatDirection"];
                orderHeader.ExpoNorm = -1;
                // Prefix and number are joined with no separator, so "WEB" and "123" become
                // "WEB123".
                orderHeader.DokumentObcy = string.Format("{0}{1}", headerRow["SourcePrefix"], headerRow["SourceNumber"]);
                orderHeader.ZamSeria = headerRow["OrderSerieName"];
                orderHeader.OpeIdentM = headerRow["IssueOperator"];
                orderHeader.OpeFirmaM = (int)headerRow["IssueOperatorGIDFirm"];
                orderHeader.RezerwacjeNaNiepotwierdzonym = 0;
                orderHeader.WspolnaWaluta = 0;
                orderHeader.Waluta = headerRow["Currency"];
                orderHeader.FormaPl = (int)headerRow["PaymentFormId"];

                var documentHandle = 0;
                result = cdn_api.cdn_api.XLNowyDokumentZam(sessionId, ref documentHandle, orderHeader);
                // When the result is 42, the warehouse fields are cleared and creation is tried
                // once more with a fresh handle. Any other non-zero code, or a second failure,
                // falls through to the check below.
                if (result == 42)
                {
                    orderHeader.MagTyp = 0;
                    orderHeader.MagFirma = 0;
                    orderHeader.MagNumer = 0;
                    documentHandle = 0;
                    result = cdn_api.cdn_api.XLNowyDokumentZam(sessionId, ref documentHandle, orderHeader);
                }
                if (result != 0)
                {
                    Logout(sessionId);
                    throw new Exception(string.Format("Wystąpił błąd w XLNowyDokumentZam o numerze {0}", result));
                }

                // The same stock value is copied onto every line's RezMagPulpitKnt.
                int stock = Convert.ToInt32(headerRow["StockFromWarehouse"]);
                for (int i = 0; i < items.Set3.Count; i++)
                {
                    var item = items.Set3[i];
                    var orderLine = new cdn_api.XLDokumentZamElemInfo_20182();
                    // Spaces are removed and '.' becomes the current culture's decimal separator,
                    // so "1 000.5" under a comma culture becomes "1000,5" and parses as 1000.5.
                    var quantity = Convert.ToDouble(item["Quantity"].ToString().Replace(" ", "").Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));
                    // A zero-quantity line creates no order line and gets no attributes, but i
                    // still moves on, so later lines keep their matching lineAttributes entries.
                    if (quantity == 0)
                        continue;
                    // Unlike quantity, only spaces are removed here, so the price parses with the
                    // current culture's own separator.
                    var price = Convert.ToDouble(item["FinalPrice"].ToString().Replace(" ", ""));
                    orderLine.RezMagPulpitKnt = stock;
                    orderLine.Wersja = ApiVersion;
                    // When IsUnitTotal is true (a unit counted in whole pieces), the quantity is rounded
                    // down, so 2.7 is sent as 2. The line value below still multiplies the unrounded
                    // quantity by the price.
                    orderLine.Ilosc = Convert.ToBoolean(item["IsUnitTotal"]) ? Math.Floor(Convert.ToDecimal(quantity)).ToString() : quantity.ToString();
                    orderLine.CenaKatalogowa = Convert.ToDouble(item["BasePrice"].ToString().Replace(" ", "")).ToString();
                    orderLine.CenaOferowana = price.ToString();
                    // With quantity 3 and price 2.5 the value is 7.5, formatted in the current
                    // culture.
                    orderLine.Wartosc = (quantity * price).ToString();
                    orderLine.Rabat = item["Discount"].ToString();
                    orderLine.RabatReq = 1;
                    orderLine.Waluta = item["Currency"];
                    orderLine.TwrNumer = (int)item["ArticleId"];
                    orderLine.JmZ = item["AuxiliaryUnit"];
                    orderLine.JmFormat = (int)item["UnitFormat"];
                    orderLine.TypJm = (int)item["UnitType"];
                    orderLine.PrzeliczM = (int)item["Denominator"];
                    orderLine.PrzeliczL = (int)item["Numerator"];
                    orderLine.TwrTyp = (int)ObjectType.Article;
                    orderLine.CChNumer = (int)item["FeatureClassId"];
                    // A feature class type is sent only for a positive FeatureClassId; otherwise
                    // both type and number stay without a class.
                    orderLine.CChTyp = orderLine.CChNumer > 0 ? 192 : 0;
                    orderLine.Cecha = item["Feature"];

                    // The fixed note is appended only when the header's AboveAvailableStockLevel
                    // is 1 and this line's Block flag is true; otherwise the line description is
                    // sent unchanged.
                    if (Convert.ToByte(headerRow["AboveAvailableStockLevel"]) == 1 && Convert.ToBoolean(item["Block"]))
                        orderLine.Opis = string.Format("{0} {1}", item["Description"], "Informacje dodatkowe: Kontrahent potwierdził złożenie zamówienia pomimo przekroczonych dostępnych ilości towaru");
                    else
                        orderLine.Opis = item["Description"].ToString();
                    result = cdn_api.cdn_api.XLDodajPozycjeZam(documentHandle, orderLine);
                    if (result != 0)
                    {
                        Logout(sessionId);
                        throw new Exception(string.Format("Wystąpił błąd w XLDodajPozycjeZam o numerze {0}", result));
                    }

                    // lineAttributes was filled in the same order as items.Set3, so lineAttributes[i] holds the attributes
                    // for this line. Lines skipped for zero quantity get no attributes.
                    foreach (var attribute in lineAttributes[i].Set1)
                    {
                        // These attributes use the line's GID fields, read from orderLine after
                        // XLDodajPozycjeZam has filled them in.
                        AddAttribute(sessionId, orderLine.GIDTyp, orderLine.GIDNumer, orderLine.GIDLp, attribute["Name"].ToString(), attribute["Value"].ToString());
                    }
                }

                // Header attributes are added after all lines, with line number 0, using the GID
                // fields that XLNowyDokumentZam set on orderHeader.
                foreach (var attribute in items.Set4)
                {
                    AddAttribute(sessionId, orderHeader.GIDTyp, orderHeader.GIDNumer, 0, attribute["Name"].ToString(), attribute["Value"].ToString());
                }

                var orderClose = new cdn_api.XLZamkniecieDokumentuZamInfo_20182();

                orderClose.Wersja = ApiVersion;
                // The header's IsConfirm value chooses how the document is closed.
                orderClose.TrybZamkniecia = Convert.ToInt32(headerRow["IsConfirm"]);
                result = cdn_api.cdn_api.XLZamknijDokumentZam(documentHandle, orderClose);
                if (result != 0)
                {
                    Logout(sessionId);
                    throw new Exception(string.Format("Wystąpił błąd w XLZamknijDokument o numerze {0}", result));
                }
                // The session ends here on success, so the quote links and cart closing below run
                // without an API session.
                Logout(sessionId);
            }
            catch
            {
                // A failure that has already logged out gets an error code here, which is not checked.
                cdn_api.cdn_api.XLLogout(sessionId);
                // The original exception is rethrown unchanged, so the quote links and cart
                // closing never run after a failure.
                throw;
            }

            //UWAGA!!!!
            //poniższe zwiazane jest z przypadkiem w którym klient w koszyku składa zamowienie na tyle samo numerów inwentarzowych co widzi dostępne (tworzy wtedy id powiazanej oferty)
            //gdyby bylo utworzone z ilością > 1 powiązanie jest tworzone na zamknięciu zamowienia
            var previousQuoteId = 0;
            // Quotes are linked in Set3 order and only repeats in a row are skipped: quotes 5, 5,
            // 7, 5 give calls for 5, 7 and 5. Empty FromQuote values and ids of zero or less are
            // ignored.
            foreach (var item in items.Set3)
            {
                if (!string.IsNullOrEmpty(item["FromQuote"]))
                {
                    int quoteId = Convert.ToInt32(item["FromQuote"]);
                    if (quoteId > 0 && (previousQuoteId != quoteId || previousQuoteId == 0))
                    {
                        previousQuoteId = quoteId;
                        // Uses the order's GIDNumer from orderHeader, which is kept after the
                        // session is closed.
                        await AddRelatedQuote(orderHeader.GIDNumer, quoteId);
                    }
                }
            }

            // Closes the cart with the new order's GIDNumer, which the API set on orderHeader when the
            // header was created.
            return await CloseDocument(customerId, contactId, cartId, Dictionary.SalesOrderType, orderHeader.GIDNumer, true);
        }
    }
}
