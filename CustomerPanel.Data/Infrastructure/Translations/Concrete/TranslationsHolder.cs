/*
 * Keeps one translations response per ApplicationLanguage in a static dictionary that the whole
 * process shares. Callers add a language once through AddLanguageResourcesIfNotExists and then
 * read it through ContainsLanguage and GetTranslations. Both readers treat a dictionary that has
 * not been created yet as empty. Only the add path takes the lock.
 */
using System.Collections.Generic;
using CustomerPanel.Data.Infrastructure.Languages.Abstract.Responses;
using CustomerPanel.Data.Infrastructure.Languages.Const;

namespace CustomerPanel.Data.Infrastructure.Translations.Concrete
{
    /// <summary>
    /// Process-wide cache of translations per language. The dictionary is created lazily on first
    /// add and stays null until then. Adds are synchronized, so concurrent requests lose none.
    /// </summary>
    public static class TranslationsHolder
    {
        private static readonly object AddLock = new object();

        private static Dictionary<ApplicationLanguage, IGetTranslationsResponse> _translations;

        public static void AddLanguageResourcesIfNotExists
        (
            ApplicationLanguage applicationLanguage,
            IGetTranslationsResponse translations
        )
        {
            // Responses that report nothing found are never stored, so a later call can still add
            // that language.
            if (!translations.Found)
            {
                return;
            }

            lock (AddLock)
            {
                // The null check and the creation both sit inside the lock, so two callers
                // arriving first cannot each create a dictionary and lose one add.
                if (TranslationsObjectDoesNotExist())
                {
                    CreateInstance();
                    AddResources(applicationLanguage, translations);

                    return;
                }

                // A language already cached keeps its first response, and later ones are ignored
                // rather than letting Add throw on the duplicate key.
                if (!_translations.ContainsKey(applicationLanguage))
                {
                    AddResources(applicationLanguage, translations);
                }
            }
        }

        public static bool ContainsLanguage(ApplicationLanguage applicationLanguage)
        {
            if (TranslationsObjectDoesNotExist())
            {
                return false;
            }

            return _translations.ContainsKey(applicationLanguage);
        }
        public static IDictionary<string, string> GetTranslations(ApplicationLanguage applicationLanguage)
        {
            if (TranslationsObjectDoesNotExist())
            {
                // Returns null both before anything is cached and when the language is missing, so
                // callers must check for null.
                return null;
            }

            if (_translations.ContainsKey(applicationLanguage))
            {
                return _translations[applicationLanguage].Translations;
            }

            return null;
        }

        private static bool TranslationsObjectDoesNotExist() => _translations == null;

        private static void AddResources
        (
            ApplicationLanguage applicationLanguage,
            IGetTranslationsResponse translations
        )
        {
            _translations.Add(applicationLanguage, translations);
        }

        private static void CreateInstance()
        {
            _translations = new Dictionary<ApplicationLanguage, IGetTranslationsResponse>();
        }
    }
}
