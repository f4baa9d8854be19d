/*
 * Exports one customer document to a PDF in the temp folder and returns the file path. Print opens
 * a permission scope for the company unit of the current customer group and asks the database for
 * print parameters, which supply the document id to load. It then picks one of the lazily resolved
 * document services by document type id to load the printable entity. The entity is wrapped in a
 * printout and handed to the printing service, whose file-name callback always returns the same
 * temp path. GetConfiguration overrides the base lookup with one keyed by the current customer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Comarch.B2.Core.Interfaces.Presentation;
using Comarch.B2.Core.Interfaces.Reports;
using Comarch.B2.Sales.Interfaces.Presentation;
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Configuration.Abstract;
using CustomerPanel.Data.Infrastructure.Documents.Const.Altum;
using CustomerPanel.Data.Repositories.Base;
using Insight.Database;

namespace CustomerPanel.Data.Repositories.Altum
{
    /// <summary>
    /// Holds one cached service reference per document kind; these references live as long as the
    /// repository instance.
    /// </summary>
    public class PrintRepositoryAltum : PrintRepositoryBase
    {
        #region DB
        /// <summary>
        /// Every service property below follows one pattern: the field starts null, and the first
        /// read asks the service locator and stores the result, so later reads on this instance
        /// reuse it. If the locator returns null, the next read asks again.
        /// </summary>
        private IPurchaseInvoiceService _purchaseInvoiceService;
        private IPurchaseInvoiceService PurchaseInvoiceService
        {
            get
            {
                if (_purchaseInvoiceService == null)
                {
                    _purchaseInvoiceService = Comarch.B2.Common.Locator.GetService<IPurchaseInvoiceService>();
                }
                return _purchaseInvoiceService;
            }
        }

        private ISalesInvoiceService _salesInvoiceService;
        private ISalesInvoiceService SalesInvoiceService
        {
            get
            {

                if (_salesInvoiceService == null)
                {
                    _salesInvoiceService = Comarch.B2.Common.Locator.GetService<ISalesInvoiceService>();
                }
                return _salesInvoiceService;
            }
        }

        private IPurchaseInvoiceValueCorrectionService _purchaseInvoiceValueCorrectionService;
        private IPurchaseInvoiceValueCorrectionService PurchaseInvoiceValueCorrectionService
        {
            get
            {
                if (_purchaseInvoiceValueCorrectionService == null)
                {
                    _purchaseInvoiceValueCorrectionService = Comarch.B2.Common.Locator.GetService<IPurchaseInvoiceValueCorrectionService>();
                }
                return _purchaseInvoiceValueCorrectionService;
            }
        }

        private ISalesInvoiceValueCorrectionService _salesInvoiceValueCorrectionService;
        private ISalesInvoiceValueCorrectionService SalesInvoiceValueCorrectionService
        {
            get
            {
                if (_salesInvoiceValueCorrectionService == null)
                {
                    _salesInvoiceValueCorrectionService = Comarch.B2.Common.Locator.GetService<ISalesInvoiceValueCorrectionService>();
                }
                return _salesInvoiceValueCorrectionService;
            }
        }

        private ISalesInvoiceQuantityCorrectionService _salesInvoiceQuantityCorrectionService;
        private ISalesInvoiceQuantityCorrectionService SalesInvoiceQuantityCorrectionService
        {
            get
            {
                if (_salesInvoiceQuantityCorrectionService == null)
                {
                    _salesInvoiceQuantityCorrectionService = Comarch.B2.Common.Locator.GetService<ISalesInvoiceQuantityCorrectionService>();
                }
                return _salesInvoiceQuantityCorrectionService;
            }
        }

        private IPurchaseInvoiceQuantityCorrectionService _purchaseInvoiceQuantityCorrectionService;
        private IPurchaseInvoiceQuantityCorrectionService PurchaseInvoiceQuantityCorrectionService
        {
            get
            {
                if (_purchaseInvoiceQuantityCorrectionService == null)
                {
                    _purchaseInvoiceQuantityCorrectionService = Comarch.B2.Common.Locator.GetService<IPurchaseInvoiceQuantityCorrectionService>();
                }
                return _purchaseInvoiceQuantityCorrectionService;
            }
        }

        private ISalesOrderService _salesOrderService;
        private ISalesOrderService SalesOrderService
        {
            get
            {
                if (_salesOrderService == null)
                {
                    _salesOrderService = Comarch.B2.Common.Locator.GetService<ISalesOrderService>();
                }
                return _salesOrderService;
            }
        }

        private IReceiptService _receiptService;
        private IReceiptService ReceiptService
        {
            get
            {
                if (_receiptService == null)
                {
                    _receiptService = Comarch.B2.Common.Locator.GetService<IReceiptService>();
                }
                return _receiptService;
            }
        }

        private IReceiptValueCorrectionService _receiptValueCorrectionService;
        private IReceiptValueCorrectionService ReceiptValueCorrectionService
        {
            get
            {
                if (_receiptValueCorrectionService == null)
                {
                    _receiptValueCorrectionService = Comarch.B2.Common.Locator.GetService<IReceiptValueCorrectionService>();
                }
                return _receiptValueCorrectionService;
            }
        }

        private IReceiptQuantityCorrectionService _receiptQuantityCorrectionService;
        private IReceiptQuantityCorrectionService ReceiptQuantityCorrectionService
        {
            get
            {
                if (_receiptQuantityCorrectionService == null)
                {
                    _receiptQuantityCorrectionService = Comarch.B2.Common.Locator.GetService<IReceiptQuantityCorrectionService>();
                }
                return _receiptQuantityCorrectionService;
            }
        }

        private IExternalReleaseService _externalReleaseService;
        private IExternalReleaseService ExternalReleaseService
        {
            get
            {
                if (_externalReleaseService == null)
                {
                    _externalReleaseService = Comarch.B2.Common.Locator.GetService<IExternalReleaseService>();
                }
                return _externalReleaseService;
            }
        }

        private IExternalReleaseValueCorrectionService _externalReleaseValueCorrectionService;
        private IExternalReleaseValueCorrectionService ExternalReleaseValueCorrectionService
        {
            get
            {
                if (_externalReleaseValueCorrectionService == null)
                {
                    _externalReleaseValueCorrectionService = Comarch.B2.Common.Locator.GetService<IExternalReleaseValueCorrectionService>();
                }
                return _externalReleaseValueCorrectionService;
            }
        }

        private IExternalReleaseQuantityCorrectionService _externalReleaseQuantityCorrectionService;
        private IExternalReleaseQuantityCorrectionService ExternalReleaseQuantityCorrectionService
        {
            get
            {
                if (_externalReleaseQuantityCorrectionService == null)
                {
                    _externalReleaseQuantityCorrectionService = Comarch.B2.Common.Locator.GetService<IExternalReleaseQuantityCorrectionService>();
                }
                return _externalReleaseQuantityCorrectionService;
            }
        }

        private ISalesQuotationsService _salesQuotationsService;
        private ISalesQuotationsService SalesQuotationsService
        {
            get
            {
                if (_salesQuotationsService == null)
                {
                    _salesQuotationsService = Comarch.B2.Common.Locator.GetService<ISalesQuotationsService>();
                }
                return _salesQuotationsService;
            }
        }

        private IRequestsForSalesService _requestsForSalesService;
        private IRequestsForSalesService RequestsForSalesService
        {
            get
            {
                if (_requestsForSalesService == null)
                {
                    _requestsForSalesService = Comarch.B2.Common.Locator.GetService<IRequestsForSalesService>();
                }
                return _requestsForSalesService;
            }
        }

        private ISalesComplaintsService _salesComplaintsService;
        private ISalesComplaintsService SalesComplaintsService
        {
            get
            {
                if (_salesComplaintsService == null)
                {
                    _salesComplaintsService = Comarch.B2.Common.Locator.GetService<ISalesComplaintsService>();
                }
                return _salesComplaintsService;
            }
        }

        /// <summary>
        /// Used only after an entity has been chosen, to turn the printout into a PDF file.
        /// </summary>
        private IPrintingService _printingService;
        private IPrintingService PrintingService
        {
            get
            {
                if (_printingService == null)
                {
                    _printingService = Comarch.B2.Common.Locator.GetService<IPrintingService>();
                }
                return _printingService;
            }
        }
        #endregion

        /// <summary>
        /// The connection manager and configuration provider go to the base class; Print reaches
        /// the database through the inherited Manager.
        /// </summary>
        public PrintRepositoryAltum(Helpers.ISqlConnectionManager manager, IConfigurationProvider configurationProvider)
            : base(manager, configurationProvider)
        {

        }

        /// <summary>
        /// Returns the path of the PDF written for the document. The file is not deleted here, so
        /// whoever receives the path must remove it when done.
        /// </summary>
        public override async Task<string> Print(int documentTypeId, int documentId, byte documentMode = 0, byte language = 0)
        {
            // The company unit id is looked up for the current identity's customer group. The
            // using block keeps the permission scope open for the parameter query, the entity load
            // and the export, and disposes it on return or on an exception.
            using (new Comarch.B2.Core.Interfaces.Security.PermissionScope(await Manager.Connection.GetCompanyUnitId(Security.IdentityService.GetIdentity().CustomerGroupId)))
            {
                // A new Guid keeps concurrent exports from sharing a name.
                var tempPath = Path.Combine(Path.GetTempPath(), string.Format("file{0}.pdf", Guid.NewGuid().ToString("N")));
                Comarch.B2.Core.Interfaces.Reports.Printout printout;
                // The callback ignores both the entity and the report details, so any file name
                // the export asks for resolves to the one tempPath that is returned.
                Func<Comarch.B2.Common.Reporting.IPrintableEntity, Comarch.B2.Core.Interfaces.Reports.ReportDetails, string> fileNameCallback = (i, j) => tempPath;
                
                // Print parameters are fetched for the current customer together with the
                // requested type and id. If the first result set is empty, indexing row 0 below
                // throws before any file is made.
                var data = await Manager.Connection.GetPrintParameters(Security.IdentityService.GetIdentity().CustomerId, documentTypeId, documentId);
                // The caller's documentId is replaced by the DocumentId column, so the services
                // below load by the database-supplied id. The unboxing cast throws
                // InvalidCastException if that column holds anything other than a boxed int.
                documentId = (int)data.Set1[0]["DocumentId"];

                Comarch.B2.Common.Reporting.IPrintableEntity entity = null;
                // The numeric codes are document type ids. A code that is not listed leaves entity
                // null, and that null goes on to Printout.Multiple; to support a new type, add a
                // case that loads it through its ERP service.
                switch (documentTypeId)
                {
                    // Literal ids and AltumDocumentType values share this switch. A new case label
                    // equal to an existing one, whether written as a number or as an enum value,
                    // will not compile.
                    case 7:
                        entity = PurchaseInvoiceService.GetDetails(documentId);
                        break;
                    case 8:
                        entity = SalesInvoiceService.GetDetails(documentId);
                        break;
                    case 9:
                        entity = PurchaseInvoiceValueCorrectionService.GetDetails(documentId);
                        break;
                    case 10:
                        entity = SalesInvoiceValueCorrectionService.GetDetails(documentId);
                        break;
                    case 11:
                        entity = SalesInvoiceQuantityCorrectionService.GetDetails(documentId);
                        break;
                    case 12:
                        entity = PurchaseInvoiceQuantityCorrectionService.GetDetails(documentId);
                        break;
                    // This case and the Quote and Inquiry cases take their ids from the
                    // AltumDocumentType enum, so changing those enum values changes which requests
                    // reach these services.
                    case (int)AltumDocumentType.Order:
                        entity = SalesOrderService.GetDetails(documentId);
                        break;
                    case 25:
                        entity = ReceiptService.GetDetails(documentId);
                        break;
                    case 26:
                        entity = ReceiptValueCorrectionService.GetDetails(documentId);
                        break;
                    case 27:
                        entity = ReceiptQuantityCorrectionService.GetDetails(documentId);
                        break;
                    case 28:
                        entity = ExternalReleaseService.GetDetails(documentId);
                        break;
                    case 29:
                        entity = ExternalReleaseValueCorrectionService.GetDetails(documentId);
                        break;
                    case 30:
                        entity = ExternalReleaseQuantityCorrectionService.GetDetails(documentId);
                        break;
                    case (int)AltumDocumentType.Quote:
                        entity = SalesQuotationsService.GetDetails(documentId);
                        break;
                    case (int)AltumDocumentType.Inquiry:
                        entity = RequestsForSalesService.GetDetails(documentId);
                        break;
                    case 80:
                        entity = SalesComplaintsService.GetDetails(documentId);
                        break;
                }

                // Multiple wraps the single chosen entity; the export below then writes it through
                // the callback to tempPath.
                printout = Comarch.B2.Core.Interfaces.Reports.Printout.Multiple(entity);
                // The export result is not read, and the path is returned once this call
                // completes. An exception thrown here propagates, so no path is returned and the
                // permission scope is still disposed.
                PrintingService.ExportToPdf(printout, fileNameCallback);
                return tempPath;
            }
        }

        /// <summary>
        /// Configuration is looked up for the current identity and keyed by both its customer id
        /// and its customer group id.
        /// </summary>
        protected override async Task<IReadOnlyDictionary<string, object>> GetConfiguration()
        {
            var id = Security.IdentityService.GetIdentity();
            return await _configurationProvider.GetConfiguration(
                new Infrastructure.Configuration.Concrete.CustomerIdentifier(id.CustomerId, id.CustomerGroupId));
        }
    }
}
