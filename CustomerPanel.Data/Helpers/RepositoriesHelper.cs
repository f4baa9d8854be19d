namespace CustomerPanel.Data.Helpers
{
    /// <summary>
    /// Mappings shared by the repositories.
    /// </summary>
    public static class RepositoriesHelper
    {
        /// <summary>
        /// Maps the panel's attribute type to the Altum attribute type: 1 text, 2 integer,
        /// 3 decimal, 4 list, 5 check box (Altum 4, stored as "true"/"false"), 7 date (Altum 5).
        /// </summary>
        public static short ChangeTypeOnAltum(short type)
        {
            switch (type)
            {
                case 4:
                    return 6;
                case 5:
                    return 4;
                case 7:
                    return 5;
                default:
                    return type;
            }
        }

        /// <summary>
        /// Portal language ids 2 to 8 map to dictionary language codes; any other id, including 1,
        /// maps to 20.
        /// </summary>
        public static int DictionaryLangId(byte languageId)
        {
            return Repositories.XL.OrdersRepositoryXL.DictionaryLangId(languageId);
        }
    }
}
