// Stand-in for the ERP Altum API (namespace Comarch.B2.Sales.Interfaces.Presentation): the sales order service over the
// ERP's data (Erp.ErpStore). An order is new (state 1) until it is accepted (state 2); only a new order may be deleted.
using System;
using Comarch.B2.Core;
using Comarch.B2.Sales.Interfaces.Entities;

namespace Comarch.B2.Sales.Interfaces.Presentation
{
    public class SalesOrderService : ISalesOrderService
    {
        /// <summary>Loading a document for printing is written by the print stand-in.</summary>
        public TradeDocument GetDetails(int documentId)
        {
            throw new NotImplementedException();
        }

        public void AcceptDocument(int documentId)
        {
            var database = Erp.ErpStore.Last;
            lock (database.SyncRoot)
                NewOrder(database, documentId)["State"] = 2;
        }

        public void DeleteDocument(int documentId)
        {
            var database = Erp.ErpStore.Last;
            lock (database.SyncRoot)
                database.Table("documents").Remove(NewOrder(database, documentId));
        }

        private static System.Collections.Generic.Dictionary<string, object> NewOrder(Erp.ErpStore.Database database, int documentId)
        {
            var order = database.Order(documentId);
            if (order == null)
                throw new B2NotFoundException("There is no order " + documentId + ".");
            if (Convert.ToInt32(order["State"]) != 1)
                throw new InvalidOperationException("The order " + order["Number"] + " is no longer new.");
            return order;
        }
    }
}
