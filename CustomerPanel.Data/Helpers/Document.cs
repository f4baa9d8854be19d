using CustomerPanel.Data.Infrastructure.Documents.Const.XL;

namespace CustomerPanel.Data.Helpers
{
    /// <summary>
    /// ERP document type ids of the documents the panel's list pages (Page) show; like Dictionary
    /// they follow AppSettings.GetApplicationType.
    /// </summary>
    public static class Document
    {
        /// <summary>
        /// XL prints a sales order as type 9472 (the print filters on ZaN_GIDTyp 960).
        /// </summary>
        private const int XlOrderPrintType = 9472;

        /// <summary>
        /// Altum sales complaints (the type PrintRepositoryAltum prints through SalesComplaintsService).
        /// </summary>
        private const int AltumComplaintType = 80;

        /// <summary>
        /// Gives the document type id of the page pageId (a Page value); print asks for the type the
        /// print definitions use. A page that lists no single document type gives 0.
        /// </summary>
        public static int GetDocumentTypeId(byte pageId, bool print = false)
        {
            var isAltum = AppSettings.GetApplicationType == ApplicationType.Altum;

            switch ((Page)pageId)
            {
                case Page.OrderList:
                case Page.PendingList:
                    return print && !isAltum ? XlOrderPrintType : Dictionary.OrderType;
                case Page.QuoteList:
                    return Dictionary.QuoteType;
                case Page.InquiryList:
                    return Dictionary.InquiryType;
                case Page.PackageList:
                    return Dictionary.PackageType;
                case Page.PaymentList:
                    return (int)XlDocumentType.Payment;
                case Page.ComplaintList:
                    return isAltum ? AltumComplaintType : (int)XlDocumentType.Complaint;
                default:
                    return 0;
            }
        }
    }
}
