using CustomerPanel.Data.Infrastructure.Languages.Const;
using System;

namespace CustomerPanel.Models.Resources
{
    /// <summary>
    /// Validates the requested language id against the ApplicationLanguage enum.
    /// </summary>
    public class GetResourcesByLanguageIdRequestModel
    {
        private ApplicationLanguage _applicationLanguage;
        private bool _wasValidated;

        public int? LanguageId { get; set; }

        public bool IsValid
        {
            get
            {
                ApplicationLanguage enumFromString;
                // A null LanguageId turns into an empty string, which fails to parse. Enum.TryParse
                // also accepts numbers that are not defined enum members; those are refused.
                var result = Enum.TryParse(LanguageId.ToString(), out enumFromString) && Enum.IsDefined(typeof(ApplicationLanguage), enumFromString);
                if (result)
                {
                    // Read IsValid before ApplicationLanguage; until a check succeeds,
                    // ApplicationLanguage stays null.
                    _wasValidated = true;
                    _applicationLanguage = enumFromString;
                }
                return result;
            }
        }

        public ApplicationLanguage? ApplicationLanguage
        {
            get
            {
                return _wasValidated ? _applicationLanguage : (ApplicationLanguage?) null;
            }
        }
    }
}
