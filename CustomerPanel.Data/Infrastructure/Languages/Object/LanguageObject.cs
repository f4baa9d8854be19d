/*
 * Fixed description of one application language: its ApplicationLanguage id, display name,
 * optional ERP id, language code and default flag. All values are set once in the constructor and
 * cannot change.
 */
using CustomerPanel.Data.Infrastructure.Languages.Const;

namespace CustomerPanel.Data.Infrastructure.Languages.Object
{
    public class LanguageObject
    {
        public LanguageObject
        (
            ApplicationLanguage applicationLanguage,
            string name,
            int? erpId,
            string languageCode,
            bool isDefault
        )
        {
            Id = applicationLanguage;
            Name = name;
            ErpId = erpId;
            LanguageCode = languageCode;
            IsDefault = isDefault;
        }

        public ApplicationLanguage Id { get; }
        public string Name { get; }
        /// <summary>
        /// Nullable, so a language can exist without any ERP id.
        /// </summary>
        public int? ErpId { get; }
        public string LanguageCode { get; }
        public bool IsDefault { get; }
    }
}
