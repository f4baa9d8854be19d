using CustomerPanel.Data.Infrastructure.Documents.Const.Altum;
using CustomerPanel.Data.Infrastructure.Documents.Const.XL;

namespace CustomerPanel.Data.Helpers
{
    /// <summary>
    /// ERP ids passed to the procedures: document types (they differ between XL and Altum, so they
    /// follow AppSettings.GetApplicationType) and the ids of the category dictionaries.
    /// </summary>
    public static class Dictionary
    {
        /// <summary>
        /// Category dictionary of the reasons a quote failed.
        /// </summary>
        public const int FiascoCodes = 1;

        /// <summary>
        /// Category dictionary of the complaint requests.
        /// </summary>
        public const int RequestCompleint = 2;

        private static bool IsAltum
        {
            get { return AppSettings.GetApplicationType == ApplicationType.Altum; }
        }

        /// <summary>
        /// Order documents (states, e-mail parameters).
        /// </summary>
        public static int OrderType
        {
            get { return IsAltum ? (int)AltumDocumentType.Order : (int)XlDocumentType.Order; }
        }

        /// <summary>
        /// The sales order a cart becomes (cart attributes).
        /// </summary>
        public static int SalesOrderType
        {
            get { return IsAltum ? (int)AltumDocumentType.Order : (int)XlDocumentType.Order; }
        }

        public static int InquiryType
        {
            get { return IsAltum ? (int)AltumDocumentType.Inquiry : (int)XlDocumentType.Inquiry; }
        }

        public static int QuoteType
        {
            get { return IsAltum ? (int)AltumDocumentType.Quote : (int)XlDocumentType.Quote; }
        }

        /// <summary>
        /// Packages (deliveries); Altum has no type of its own for them, so the XL one is used.
        /// </summary>
        public static int PackageType
        {
            get { return (int)XlDocumentType.Delivery; }
        }
    }
}
