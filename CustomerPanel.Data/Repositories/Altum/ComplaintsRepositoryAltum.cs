using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.Data.Helpers;
using System.Threading.Tasks;
using CustomerPanel.Data.Infrastructure.Configuration.Concrete;
using System.Collections.Generic;
using System;
using CustomerPanel.Data.Security;
using CustomerPanel.Data.Infrastructure.Configuration.Abstract;
using CustomerPanel.Security;
using Insight.Database;
using Comarch.B2.Core.Interfaces;

namespace CustomerPanel.Data.Repositories.Altum
{
    /// <summary>
    /// Complaint handling here reads settings scoped to the signed-in customer and their customer
    /// group, not only the global ones.
    /// </summary>
    public class ComplaintsRepositoryAltum : ComplaintsRepositoryBase
    {
        public ComplaintsRepositoryAltum(ISqlConnectionManager manager, IConfigurationProvider configurationProvider) : base(manager, configurationProvider) { }

        /// <summary>
        /// The articles of the customer's purchase documents, as the XL list gives them: an index
        /// search that finds nothing gives an empty result; the query returns one row more than take
        /// when more follow.
        /// </summary>
        public override async Task<dynamic> GetArticlesComplaintList(byte languageId, int customerId, string filter, int? documentId, DateTime dateFrom, DateTime dateTo, int skip, int take)
        {
            var found = new List<IndexServiceInterface.ResultIds>();
            var searched = false;
            if (!String.IsNullOrWhiteSpace(filter))
            {
                int total;
                found = FilterHelper.SearchLucene(filter, IndexServiceInterface.Category.ArticlesComplaint, out total, out searched);
                if (searched && found.Count == 0)
                    return new { Result = new EmptyResult(), Hasmore = false };
            }

            // The display settings (ShowImages, ShowCode) are the procedure's own here, as in the
            // other Altum document queries.
            Results<dynamic, dynamic> articles = await Manager.Connection.GetArticlesComplaintList(found, customerId, documentId, dateFrom.Date, dateTo.Date, skip, take,
                Infrastructure.Languages.Concrete.ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((Infrastructure.Languages.Const.ApplicationLanguage)languageId),
                commandTimeout: 600);
            var more = articles.Set1.Count > take;
            if (more)
                articles.Set1.RemoveAt(take);
            return new { Result = articles, Hasmore = more };
        }


        /// <summary>
        /// Resolved on every call from the current identity, so the result follows whoever is
        /// signed in for this request.
        /// </summary>
        protected override async Task<IReadOnlyDictionary<string, object>> GetConfiguration()
        {
            var identity = IdentityService.GetIdentity();
            return await _configurationProvider.GetConfiguration(new CustomerIdentifier(identity.CustomerId, identity.CustomerGroupId));
        }
    }
}
