// Stand-in for the ERP behind the panel: the link between its APIs (cdn_api, the Altum services) and its data. The SQL
// database stand-in (ErpDatabase) registers each copy of the data it loads under the name of its database; an API
// call reaches the data of the database it names (XLLogin's Baza) or, where it names none, the last one registered.
// Orders are written here, so that the XL API and the database's procedures number them alike.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Comarch.B2.Common;
using Comarch.B2.Core.Interfaces.Presentation;
using Comarch.B2.Sales.Interfaces.Presentation;

namespace Erp
{
    public static class ErpStore
    {
        private static readonly Dictionary<string, Database> Databases = new Dictionary<string, Database>(StringComparer.OrdinalIgnoreCase);
        private static Database _last;

        /// <summary>Registers the tables of a database (table name to rows) and the lock its users take; the Altum
        /// services, which work on the database registered last, are registered with the service locator.</summary>
        public static void Register(string name, object syncRoot, Func<string, List<Dictionary<string, object>>> table)
        {
            lock (Databases)
            {
                Database database;
                if (!Databases.TryGetValue(name, out database) || database.SyncRoot != syncRoot)
                    Databases[name] = database = new Database(name, syncRoot, table);
                _last = database;
            }
            var requests = new RequestsForSalesService();
            Locator.Register<ISalesOrderService>(new SalesOrderService());
            Locator.Register<ISalesQuotationsService>(new SalesQuotationsService());
            Locator.Register<ISalesComplaintsService>(new SalesComplaintsService());
            Locator.Register<ISalesInvoiceService>(new SalesInvoiceService());
            Locator.Register<ISalesInvoiceValueCorrectionService>(new SalesInvoiceValueCorrectionService());
            Locator.Register<ISalesInvoiceQuantityCorrectionService>(new SalesInvoiceQuantityCorrectionService());
            Locator.Register<IExternalReleaseService>(new ExternalReleaseService());
            Locator.Register<IPrintingService>(new PrintingService());
            Locator.Register<IRequestsForSalesService>(requests);
            Locator.Register<INumeratorService>(requests);
            Locator.Register<IAttributesService>(requests);
            Locator.Register<ICustomerService>(new CustomerDataService());
            Locator.Register<IDocumentCustomerAddressService>(new CustomerDataService());
            Locator.Register<ISeriesService>(new CustomerDataService());
            Locator.Register<ICompanyUnitService>(new CustomerDataService());
            Locator.Register<IPermissionService>(new CustomerDataService());
        }

        /// <summary>The database of this name, or null.</summary>
        public static Database Find(string name)
        {
            lock (Databases)
            {
                Database database;
                return name != null && Databases.TryGetValue(name, out database) ? database : null;
            }
        }

        /// <summary>The name under which the data guarded by syncRoot were registered.</summary>
        public static string NameOf(object syncRoot)
        {
            lock (Databases)
                return Databases.Values.Where(d => d.SyncRoot == syncRoot).Select(d => d.Name).FirstOrDefault();
        }

        /// <summary>The database registered last.</summary>
        public static Database Last
        {
            get
            {
                lock (Databases)
                {
                    if (_last == null)
                        throw new InvalidOperationException("The ERP's data are not loaded.");
                    return _last;
                }
            }
        }

        public class Database
        {
            private readonly Func<string, List<Dictionary<string, object>>> _table;

            internal Database(string name, object syncRoot, Func<string, List<Dictionary<string, object>>> table)
            {
                Name = name;
                SyncRoot = syncRoot;
                _table = table;
            }

            public string Name { get; private set; }

            /// <summary>Held while the tables are read or written.</summary>
            public object SyncRoot { get; private set; }

            public List<Dictionary<string, object>> Table(string name)
            {
                return _table(name);
            }

            /// <summary>The next free document id (ids reserved by orders still being written count as taken).</summary>
            public int NextDocumentId(IEnumerable<int> reserved)
            {
                return Table("documents").Select(d => Convert.ToInt32(d["Id"])).Concat(reserved).DefaultIfEmpty(0).Max() + 1;
            }

            /// <summary>Writes an order (a document of kind "order" with its lines) under the next number of its year,
            /// ZS/n/yyyy; answers the document.</summary>
            public Dictionary<string, object> AddOrder(Dictionary<string, object> order)
            {
                var date = DateTime.Today;
                var suffix = "/" + date.Year.ToString(CultureInfo.InvariantCulture);
                var number = Table("documents").Where(d => Equals(d["Kind"], "order") && d["Number"] is string && ((string)d["Number"]).EndsWith(suffix))
                    .Select(d => ((string)d["Number"]).Split('/')).Where(p => p.Length == 3)
                    .Select(p => { int n; return int.TryParse(p[1], out n) ? n : 0; }).DefaultIfEmpty(0).Max() + 1;
                order["Kind"] = "order";
                order["Number"] = "ZS/" + number + suffix;
                order["Date"] = date;
                if (!order.ContainsKey("Attributes"))
                    order["Attributes"] = new List<object>();
                if (!order.ContainsKey("RelatedQuotes"))
                    order["RelatedQuotes"] = new List<object>();
                Table("documents").Add(order);
                return order;
            }

            /// <summary>The order of this id, or null.</summary>
            public Dictionary<string, object> Order(int id)
            {
                return Table("documents").FirstOrDefault(d => Equals(d["Kind"], "order") && Convert.ToInt32(d["Id"]) == id);
            }

            /// <summary>Adds an attribute (class name and value) to a document, or to its line number lineNo (0: the header).</summary>
            public static void AddAttribute(Dictionary<string, object> document, int lineNo, string className, string value)
            {
                if (!(document.ContainsKey("Attributes") && document["Attributes"] is IList))
                    document["Attributes"] = new List<object>();
                ((IList)document["Attributes"]).Add(new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase) { { "Class", className }, { "Value", value }, { "LineNo", lineNo } });
            }
        }
    }
}
