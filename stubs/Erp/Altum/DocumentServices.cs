// Stand-in for the ERP Altum API: the document services (orders, quotations, requests for sales, complaints, sales
// invoices and their value and quantity corrections, external releases) that load a document of the ERP data
// (Erp.Store) by its id, and the printing service that exports documents to PDF through the ERP's print renderer.
// Registered in the Locator when the ERP data is attached; members other than loading and printing are not written yet
// and throw.
using System;
using Comarch.B2.Common.Reporting;
using Comarch.B2.Core;
using Comarch.B2.Core.Interfaces.Presentation;
using Comarch.B2.Core.Interfaces.Reports;
using Comarch.B2.Sales.Interfaces.Documents;
using Comarch.B2.Sales.Interfaces.Entities;
using Comarch.B2.Sales.Interfaces.Presentation;
using Comarch.B2.Core.Interfaces.Numerator.NumeratorHolder;

namespace Erp
{
    internal abstract class TradeDocumentService
    {
        private readonly int _documentTypeId;

        protected TradeDocumentService(int documentTypeId)
        {
            _documentTypeId = documentTypeId;
        }

        /// <summary>The document of this service's type; B2NotFoundException when there is none.</summary>
        public TradeDocument GetDetails(int documentId)
        {
            var document = Store.Document(_documentTypeId, documentId);
            if (document == null)
                throw new B2NotFoundException("No document " + documentId + " of type " + _documentTypeId);
            return new TradeDocument { Id = documentId, DocumentTypeId = _documentTypeId, Number = (string)document["Number"] };
        }
    }

    internal class SalesOrderService : TradeDocumentService, ISalesOrderService
    {
        public SalesOrderService() : base(13) { }

        /// <summary>An order is new (state 1) until it is accepted (state 2).</summary>
        public void AcceptDocument(int documentId)
        {
            var database = ErpStore.Last;
            lock (database.SyncRoot)
                NewOrder(database, documentId)["State"] = 2;
        }

        /// <summary>Only a new order may be deleted.</summary>
        public void DeleteDocument(int documentId)
        {
            var database = ErpStore.Last;
            lock (database.SyncRoot)
                database.Table("documents").Remove(NewOrder(database, documentId));
        }

        private static System.Collections.Generic.Dictionary<string, object> NewOrder(ErpStore.Database database, int documentId)
        {
            var order = database.Order(documentId);
            if (order == null)
                throw new B2NotFoundException("There is no order " + documentId + ".");
            if (Convert.ToInt32(order["State"]) != 1)
                throw new InvalidOperationException("The order " + order["Number"] + " is no longer new.");
            return order;
        }
    }

    internal class SalesQuotationsService : TradeDocumentService, ISalesQuotationsService
    {
        public SalesQuotationsService() : base(47) { }
    }

    internal class SalesComplaintsService : TradeDocumentService, ISalesComplaintsService
    {
        public SalesComplaintsService() : base(80) { }
    }

    internal class SalesInvoiceService : TradeDocumentService, ISalesInvoiceService
    {
        public SalesInvoiceService() : base(8) { }
    }

    internal class SalesInvoiceValueCorrectionService : TradeDocumentService, ISalesInvoiceValueCorrectionService
    {
        public SalesInvoiceValueCorrectionService() : base(10) { }
    }

    internal class SalesInvoiceQuantityCorrectionService : TradeDocumentService, ISalesInvoiceQuantityCorrectionService
    {
        public SalesInvoiceQuantityCorrectionService() : base(11) { }
    }

    internal class ExternalReleaseService : TradeDocumentService, IExternalReleaseService
    {
        public ExternalReleaseService() : base(28) { }
    }

    internal class PrintingService : IPrintingService
    {
        /// <summary>Prints each document of the printout to the file the callback names.</summary>
        public void ExportToPdf(Printout printout, Func<IPrintableEntity, ReportDetails, string> fileNameCallback)
        {
            foreach (var entity in printout.Entities)
            {
                var trade = entity as TradeDocument;
                var request = entity as RequestForSales;
                if (trade == null && request == null)
                    throw new ArgumentException("Nothing to print: the printout holds no loaded document.");
                var typeId = trade != null ? trade.DocumentTypeId : request.DocumentTypeId;
                var kind = Store.Kind(typeId);
                if (!Store.Print(typeId, trade != null ? trade.Id : request.Id, fileNameCallback(entity, new ReportDetails { Name = kind })))
                    throw new B2NotFoundException("No document to print of type " + typeId);
            }
        }
    }
}
