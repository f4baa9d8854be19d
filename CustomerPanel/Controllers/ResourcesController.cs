/*
 * Returns the application's translations as JSON for an anonymous GET request. When the request
 * model is not valid, the languages from the browser's Accept-Language list are tried in order,
 * then the default active language; when it is valid, the language it names is used directly.
 * Translations are read from the shared static TranslationsHolder cache first and, on a miss,
 * fetched through the translations provider and handed to the cache, so later requests for the
 * same language can skip the database. Any exception is logged and answered with a 500.
 */
using CustomerPanel.Data.Infrastructure.Languages.Abstract;
using CustomerPanel.Data.Infrastructure.Languages.Abstract.Responses;
using CustomerPanel.Data.Infrastructure.Languages.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Concrete.Responses;
using CustomerPanel.Data.Infrastructure.Languages.Const;
using CustomerPanel.Data.Infrastructure.Translations.Concrete;
using CustomerPanel.Data.Helpers;
using CustomerPanel.Models.Resources;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace CustomerPanel.Controllers
{
    public class ResourcesController : Controller
    {
        private readonly IActiveLanguageByCodeExistsChecker _activeLanguageByCodeExistsChecker;
        private readonly IApplicationTranslationsProvider _applicationTranslationsProvider;
        private readonly IActiveLanguageIdByLanguageCodeProvider _activeLanguageIdByLanguageCodeProvider;

        #region Constructors
        public ResourcesController(
            IApplicationTranslationsProvider applicationTranslationsProvider,
            IActiveLanguageByCodeExistsChecker activeLanguageByCodeExistsChecker,
            IActiveLanguageIdByLanguageCodeProvider activeLanguageIdByLanguageCodeProvider)
        {
            _applicationTranslationsProvider = applicationTranslationsProvider;
            _activeLanguageByCodeExistsChecker = activeLanguageByCodeExistsChecker;
            _activeLanguageIdByLanguageCodeProvider = activeLanguageIdByLanguageCodeProvider;
        } 
        #endregion

        [AllowAnonymous, HttpGet]
        public async Task<ActionResult> GetByLanguageId(GetResourcesByLanguageIdRequestModel model)
        {
            try
            {
                IGetTranslationsResponse translationsResponse;
                // An invalid model does not reject the request; it falls back to negotiating the
                // language from the request headers, and then to the default language.
                if (model.IsValid == false)
                {
                    translationsResponse = await GetLanguageFromRequest();
                    if (!translationsResponse.Found)
                    {
                        translationsResponse = await GetDefaultTranslations();
                    }
                }
                else
                {
                    // A valid model can still lack a language, and that case is answered with 400
                    // instead of falling back.
                    if (!model.ApplicationLanguage.HasValue)
                        return new HttpStatusCodeResult(System.Net.HttpStatusCode.BadRequest);

                    ApplicationLanguage applicationLanguage = model.ApplicationLanguage.Value;
                    translationsResponse = await GetTranslationsByLanguageId(applicationLanguage);
                }
                // Both the negotiated and the explicit paths end here, so a language without
                // translations gives 404.
                if (!translationsResponse.Found)
                    return new HttpStatusCodeResult(System.Net.HttpStatusCode.NotFound);
                
                Response.StatusCode = 200;
                return Json(translationsResponse.Translations, JsonRequestBehavior.AllowGet);
            }
            catch (Exception e)
            {
                Logger.Log(e, true);
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError);
            }
        }

        private async Task<IGetTranslationsResponse> GetTranslationsFromDatabaseById(
            ApplicationLanguage applicationLanguage)
        {
            return await _applicationTranslationsProvider.GetTranslationsByLanguageId(applicationLanguage);
        }

        private async Task<IGetTranslationsResponse> GetLanguageFromRequest()
        {
            // UserLanguages is null when the request sends no language header, so an empty list is
            // used and the loop falls through to the empty response.
            var userLanguages = (Request.UserLanguages ?? new string[0]).ToList();
            // Strips quality values, so "de-DE;q=0.8" becomes "de-DE"; the header's own order is
            // kept and is not re-sorted by q.
            userLanguages = userLanguages.Select(x => x.Split(';')[0]).ToList();
            foreach (var userLanguage in userLanguages)
            {
                var response = _activeLanguageIdByLanguageCodeProvider.GetApplicationLanguageIdByCode(userLanguage);
                // Codes that map to no active language are skipped.
                if (!response.LanguageId.HasValue)
                    continue;
                var getResourcesResponse = await GetTranslationsByLanguageId(response.LanguageId.Value);
                // A language that has an id but no translations does not end the search; the next
                // preferred language is tried.
                if (getResourcesResponse.Found)
                    return getResourcesResponse;
            }
            return new GetTranslationsResponse();
        }

        private async Task<IGetTranslationsResponse> GetTranslationsByLanguageId(
            ApplicationLanguage applicationLanguage)
        {
            // On a hit the cached translations are wrapped in a new response without touching the
            // database.
            if (TranslationsHolder.ContainsLanguage(applicationLanguage))
            {
                return new GetTranslationsResponse(
                        TranslationsHolder.GetTranslations(applicationLanguage)
                        );
            }
            var getTranslationsResponse = await GetTranslationsFromDatabaseById(applicationLanguage);
            // The database response is passed to the cache as it came back and is also returned to
            // this caller.
            TranslationsHolder.AddLanguageResourcesIfNotExists(applicationLanguage, getTranslationsResponse);
            return getTranslationsResponse;
        }

        private async Task<IGetTranslationsResponse> GetDefaultTranslations()
        {
            // Reached only when the model is invalid and no browser language produced
            // translations.
            var defaultLanguage = ActiveLanguagesHolder.GetDefaultLanguage();
            return await GetTranslationsByLanguageId(defaultLanguage);
        }
    }
}
