// Stand-in for the ERP Altum API (namespace Comarch.B2.Common): the ERP data its services read and write, those of the
// database the ERP database stand-in (stubs/ErpDatabase) registered last in Erp.ErpStore, so that a document the API
// saves is one the CustomerPanel procedures find.
using System;
using System.Collections.Generic;

namespace Comarch.B2.Common
{
    public static class ErpTables
    {
        /// <summary>Taken while a service reads or writes the tables.</summary>
        public static object SyncRoot
        {
            get { return Erp.ErpStore.Last.SyncRoot; }
        }

        public static List<Dictionary<string, object>> Table(string name)
        {
            return Erp.ErpStore.Last.Table(name);
        }

        public static int Int(object value)
        {
            return value == null ? 0 : Convert.ToInt32(value);
        }
    }
}
