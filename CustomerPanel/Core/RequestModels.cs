using CustomerPanel.Infrastructure;

namespace CustomerPanel.Core
{
    /// <summary>
    /// Ids sent with requests to the database procedures.
    /// </summary>
    public static class RequestModels
    {
        /// <summary>
        /// Resource groups (GetResources) of the pages that load their texts before or without the
        /// application frame; the values are the ids of the matching areas in AppAreas.
        /// </summary>
        public static class Language
        {
            public const byte PageOrganisations = AppAreas.Common;

            public const byte PageContacts = AppAreas.Frame;

            public const byte PageLogin = AppAreas.Login;

            public const byte PageSettings = AppAreas.Settings;
        }
    }
}
