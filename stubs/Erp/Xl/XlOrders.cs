// Stand-in for the ERP XL API (cdn_api): the sessions and the orders being written, over the ERP's data (Erp.ErpStore).
// A session is opened for an operator of the database named in the login; an order gets its id (GIDNumer) when its
// header is created, its lines one by one, and is written into the data with its number when it is closed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Erp;

namespace cdn_api
{
    internal static class XlOrders
    {
        private const int OrderType = 960;

        private static readonly Dictionary<int, ErpStore.Database> Sessions = new Dictionary<int, ErpStore.Database>();
        private static readonly Dictionary<int, Dictionary<string, object>> OpenOrders = new Dictionary<int, Dictionary<string, object>>();
        private static int _lastHandle;

        public static int Login(XLLoginInfo_20182 info, ref int sessionId)
        {
            var database = ErpStore.Find(info.Baza);
            if (database == null)
                return 1;
            lock (database.SyncRoot)
                if (!database.Table("operators").Any(o => string.Equals((string)o["Ident"], info.OpeIdent, StringComparison.OrdinalIgnoreCase)
                    && string.Equals((string)o["Password"], info.OpeHaslo, StringComparison.Ordinal)))
                    return 2;
            lock (Sessions)
            {
                sessionId = ++_lastHandle;
                Sessions[sessionId] = database;
            }
            return 0;
        }

        public static int Logout(int sessionId)
        {
            lock (Sessions)
                return Sessions.Remove(sessionId) ? 0 : 1;
        }

        /// <summary>Opens an order of the customer KnDNumer; 42 when the warehouse does not exist.</summary>
        public static int NewOrder(int sessionId, ref int documentId, XLDokumentZamNagInfo_20182 info)
        {
            var database = Session(sessionId);
            if (database == null)
                return 1;
            lock (database.SyncRoot)
            {
                if (!database.Table("customers").Any(c => Convert.ToInt32(c["CustomerId"]) == info.KnDNumer))
                    return 2;
                if (info.MagNumer > 0 && !database.Table("warehouses").Any(w => Convert.ToInt32(w["Id"]) == info.MagNumer))
                    return 42;
                lock (Sessions)
                {
                    var id = database.NextDocumentId(OpenOrders.Values.Select(o => (int)o["Id"]));
                    documentId = ++_lastHandle;
                    OpenOrders[documentId] = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
                    {
                        { "Id", id }, { "CustomerId", info.KnDNumer }, { "ContactId", null }, { "CustomerGroupId", null }, { "State", 1 },
                        { "Lines", new List<object>() }, { "Description", info.Opis }, { "SourceNumber", info.DokumentObcy },
                        { "PaymentFormId", info.FormaPl }, { "DeliveryMethod", info.SposobDst }, { "AddressId", info.AdwNumer },
                        { "WarehouseId", info.MagNumer }, { "Currency", info.Waluta }, { "Session", sessionId }
                    };
                    info.GIDTyp = OrderType;
                    info.GIDNumer = id;
                    info.GIDLp = 0;
                }
            }
            return 0;
        }

        /// <summary>Adds a line: the quantity and offered price in the unit JmZ (the base unit when the article has no
        /// unit of that name).</summary>
        public static int AddLine(int documentId, XLDokumentZamElemInfo_20182 info)
        {
            var order = Open(documentId);
            if (order == null)
                return 1;
            var database = Session((int)order["Session"]);
            decimal quantity, price;
            if (!decimal.TryParse(info.Ilosc, NumberStyles.Number, CultureInfo.CurrentCulture, out quantity) || quantity <= 0
                || !decimal.TryParse(info.CenaOferowana, NumberStyles.Number, CultureInfo.CurrentCulture, out price))
                return 3;
            lock (database.SyncRoot)
            {
                var article = database.Table("articles").FirstOrDefault(a => Convert.ToInt32(a["Id"]) == info.TwrNumer);
                if (article == null)
                    return 2;
                var unit = ((IEnumerable<object>)article["Units"]).Cast<Dictionary<string, object>>()
                    .FirstOrDefault(u => string.Equals((string)u["Name"], info.JmZ, StringComparison.OrdinalIgnoreCase));
                var lines = (List<object>)order["Lines"];
                lines.Add(new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
                {
                    { "No", lines.Count + 1 }, { "ArticleId", info.TwrNumer }, { "UnitNo", unit == null ? 0 : Convert.ToInt32(unit["No"]) },
                    { "Quantity", quantity }, { "Price", price }, { "Feature", info.Cecha }, { "Description", info.Opis }
                });
                info.GIDTyp = OrderType;
                info.GIDNumer = (int)order["Id"];
                info.GIDLp = lines.Count;
            }
            return 0;
        }

        /// <summary>Adds an attribute to an order being written or written already (GIDLp 0: its header).</summary>
        public static int AddAttribute(int sessionId, XLAtrybutInfo_20182 info)
        {
            var database = Session(sessionId);
            if (database == null || info.GIDTyp != OrderType)
                return 1;
            lock (database.SyncRoot)
            {
                Dictionary<string, object> order;
                lock (Sessions)
                    order = OpenOrders.Values.FirstOrDefault(o => (int)o["Id"] == info.GIDNumer) ?? database.Order(info.GIDNumer);
                if (order == null)
                    return 2;
                ErpStore.Database.AddAttribute(order, info.GIDLp, info.Klasa, info.Wartosc);
            }
            return 0;
        }

        /// <summary>Writes the order with its number: closed in mode 0 it stays new (state 1), otherwise it is
        /// confirmed (state 2).</summary>
        public static int Close(int documentId, XLZamkniecieDokumentuZamInfo_20182 info)
        {
            var order = Open(documentId);
            if (order == null)
                return 1;
            if (((List<object>)order["Lines"]).Count == 0)
                return 4;
            var database = Session((int)order["Session"]);
            lock (database.SyncRoot)
            {
                lock (Sessions)
                    OpenOrders.Remove(documentId);
                order.Remove("Session");
                order["State"] = info.TrybZamkniecia == 0 ? 1 : 2;
                database.AddOrder(order);
            }
            return 0;
        }

        private static ErpStore.Database Session(int sessionId)
        {
            lock (Sessions)
            {
                ErpStore.Database database;
                return Sessions.TryGetValue(sessionId, out database) ? database : null;
            }
        }

        private static Dictionary<string, object> Open(int documentId)
        {
            lock (Sessions)
            {
                Dictionary<string, object> order;
                return OpenOrders.TryGetValue(documentId, out order) && Session((int)order["Session"]) != null ? order : null;
            }
        }
    }
}
