// Stand-in for the ERP Altum API (namespace Comarch.B2.Common): the ERP data its services read and write. The ERP
// database stand-in (stubs/ErpDatabase) hands its tables over with Use when it opens them, so that a document the API
// saves is one the CustomerPanel procedures find; Use also registers the services that work on that data.
using System;
using System.Collections.Generic;
using Comarch.B2.Core.Interfaces.Presentation;
using Comarch.B2.Sales.Interfaces.Presentation;

namespace Comarch.B2.Common
{
    public static class ErpTables
    {
        private static Func<string, List<Dictionary<string, object>>> _table;

        /// <summary>Taken while a service reads or writes the tables.</summary>
        public static object SyncRoot { get; private set; }

        /// <summary>Works on these tables from now on (the rows of a table by its name).</summary>
        public static void Use(Func<string, List<Dictionary<string, object>>> table, object syncRoot)
        {
            _table = table;
            SyncRoot = syncRoot;
            var requests = new RequestsForSalesService();
            Locator.Register<IRequestsForSalesService>(requests);
            Locator.Register<INumeratorService>(requests);
            Locator.Register<ICustomerService>(new CustomerDataService());
            Locator.Register<IDocumentCustomerAddressService>(new CustomerDataService());
            Locator.Register<ISeriesService>(new CustomerDataService());
            Locator.Register<ICompanyUnitService>(new CustomerDataService());
            Locator.Register<IPermissionService>(new CustomerDataService());
            Locator.Register<IAttributesService>(requests);
        }

        public static List<Dictionary<string, object>> Table(string name)
        {
            if (_table == null)
                throw new InvalidOperationException("The ERP data has not been opened.");
            return _table(name);
        }

        public static int Int(object value)
        {
            return value == null ? 0 : Convert.ToInt32(value);
        }
    }
}
