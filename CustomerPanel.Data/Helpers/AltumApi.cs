using System.Globalization;

namespace CustomerPanel.Data.Helpers
{
    /// <summary>
    /// State of the ERP Altum business layer used by the Altum repositories: it is initialised
    /// once for the company unit of the signed-in customer group before any Altum service is used.
    /// </summary>
    public static class AltumApi
    {
        private static readonly object InitializeLock = new object();

        public static bool IsInitialized { get; private set; }

        public static int CompanyUnitId { get; private set; }

        public static CultureInfo Culture { get; private set; }

        public static void InitializeAltumApi(int companyUnitId, CultureInfo culture = null)
        {
            lock (InitializeLock)
            {
                CompanyUnitId = companyUnitId;
                Culture = culture ?? CultureInfo.CurrentCulture;
                IsInitialized = true;
            }
        }

        /// <summary>
        /// Licence check of the full (non-demo) Altum access for the company TIN. No licence for
        /// the full access is held here, so the answer is always false.
        /// </summary>
        public static bool IsFullAccess(string tin)
        {
            return false;
        }
    }
}
