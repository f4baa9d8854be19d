/*
 * Answers the cart's permission and validation queries by calling database routines on
 * Manager.Connection. Most calls add the current identity's customer group and pass a literal 600
 * as the last argument. CheckArticlesPermissions sends the article list with the identity's
 * customer, takes the first result set and hands it to ProcessCheckPermissionToArticlesResults,
 * which maps the rows to ArticleWithCartPosition values. GetConfiguration fetches the
 * configuration keyed by the current customer and customer group.
 */
using Insight.Database;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CustomerPanel.Data.DatabaseAdditionalTypes;
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Article.Responses;
using CustomerPanel.Data.Infrastructure.CartImportPermission.Abstract;
using CustomerPanel.Data.Infrastructure.CartImportPermission.Concrete;
using CustomerPanel.Data.Infrastructure.Configuration.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Concrete;
using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.Data.Security;

namespace CustomerPanel.Data.Repositories.Altum
{
    public partial class CartRepositoryAltum : CartRepositoryBase
    {
        public override async Task<Results<dynamic>> CheckUnits(int customerId, int contactId, byte cartId, int documentTypeId)
        {
            // The customer group comes from the current identity, not from the arguments.
            return await Manager.Connection.CheckUnits(customerId, contactId, cartId, documentTypeId, IdentityService.GetIdentity().CustomerGroupId, 600);
        }

        public override async Task<Results<dynamic>> GetDocumentAttributes(int headerId, byte languageId, int customerId, int contactId, byte cartId, byte documentId, int itemId)
        {
            // A documentId of 0 selects Dictionary.SalesOrderType and any other value selects
            // InquiryType. languageId is passed as given and also converted, through
            // ApplicationLanguage, to its ERP language id.
            return await Manager.Connection
                .GetDocumentAttributes(
                    headerId,
                    languageId,
                    customerId,
                    contactId,
                    cartId,
                    documentId == 0
                        ? Dictionary.SalesOrderType
                        : Dictionary.InquiryType,
                    itemId,
                    ActiveLanguagesHolder
                        .GetErpLanguageIdByLanguageId((Infrastructure.Languages.Const.ApplicationLanguage)languageId),
                    IdentityService.GetIdentity().CustomerGroupId,
                    600
                );
        }

        protected override async Task<IReadOnlyDictionary<string, object>> GetConfiguration()
        {
            // Reads the identity once so the customer id and group used as the configuration key
            // come from the same identity.
            var identity = IdentityService.GetIdentity();

            return await _configurationProvider.GetConfiguration(
                new CustomerIdentifier(
                    identity.CustomerId,
                    identity.CustomerGroupId
                )
            );
        }

        public override async Task<CheckArticlesPermissionsResponse> CheckArticlesPermissions(List<ArticleWithCartPosition> articlesIdList)
        {
            var identity = IdentityService.GetIdentity();

            // The contact is not sent here, and the three null arguments are left unset.
            var result = await Manager.Connection.CheckPermissionToAddArticlesToCart(
                articlesIdList, 
                identity.CustomerId, 
                IdentityService.GetIdentity().CustomerGroupId,
                null,
                null,
                null,
                600
            );

            // Only Set1 is read, and any other result sets are ignored.
            var set = result.Set1.ToList<object>();

            return ProcessCheckPermissionToArticlesResults(set);
        }

        public override CheckArticlesPermissionsResponse ProcessCheckPermissionToArticlesResults(IList<dynamic> set)
        {
            // An empty result set returns a response built without the list argument, not one
            // built around an empty list.
            if (set.Count == 0)
                return new CheckArticlesPermissionsResponse();

            // ArticleId is cast straight to int, while a DBNull CartPosition becomes null. For
            // example, a row with ArticleId 15 and a DBNull CartPosition yields
            // ArticleWithCartPosition(null, 15), with the position first and the article id
            // second.
            var response = set.Select(
                row => new {
                    row,
                    articleId = (int)row.ArticleId 
                }
            ).Select(
                c => new {
                    c.row,
                    c.articleId,
                    positionInCart = Convert.IsDBNull(c.row.CartPosition) ? null : (int?)c.row.CartPosition
                }
            ).Select(
                c => new ArticleWithCartPosition(
                    c.positionInCart,
                    c.articleId
                )
            ).ToList();

            return new CheckArticlesPermissionsResponse(response);
        }

        public override async Task<ICartImportPermission> CheckCartImportPermission(int customerId, int contactId, int? customerGroupId)
        {
            // Unlike the other checks, the customer group comes from the caller and may be null.
            // It is not read from the identity.
            return new CartImportPermission(
                await Manager.Connection.CheckCartImportPermission(
                    customerId,
                    contactId,
                    customerGroupId,
                    600
                )
            );
        }
    }
}
