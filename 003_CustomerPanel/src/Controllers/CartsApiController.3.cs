using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using CustomerPanel.Infrastructure;
using CustomerPanel.Security;
using CustomerPanel.Models.Common;
using CustomerPanel.Data.Model;
using CustomerPanel.Data.Events.Cart;
using CustomerPanel.Data.Infrastructure.Article.Requests;
using CustomerPanel.Models.Analytics.Requests;
using CustomerPanel.Data.Infrastructure.Analytics.Responses;
using CustomerPanel.Infrastructure.SharedQueryAccess;
using CustomerPanel.Models.Cart.Responses;
using CustomerPanel.Data.Infrastructure.Article.Responses;
using CustomerPanel.Data.Infrastructure.DataIntegration;
using CustomerPanel.Data.Models.ElasticSearch.CartService;
using CustomerPanel.Infrastructure.Services;
using System.Web;
using CustomerPanel.Data.AM;
using CustomerPanel.Data.IntelliPIM.Cart;
using _ = CustomerPanel.Data.DatabaseAdditionalTypes;
using CustomerPanel.Models.Cart;
using CustomerPanel.Infrastructure.ActiveMQ;
using CustomerPanel.Background.SystemIntegration.Events;

namespace CustomerPanel.Controllers
{
    public partial class CartsApiController : ApiController
    {
        #region private

        /// <summary>
        /// Send information to analytics.
        /// </summary>
        private async void SendAddToCartAnalytics(
            List<UserAddsToCartArticle> analyticsData,
            Guid cpIdentityUserPublicId)
        {
            // Both writes run in order: the ERP collection insert starts only after the analytics
            // save completes, and is skipped if that save throws. Since the method is async void,
            // the caller cannot await it or catch its exceptions; a failure here surfaces on the
            // synchronization context instead. Each article's ERPArticleNr becomes one identifier,
            // keeping list order and duplicates, so three cart lines for the same article record
            // that number three times. An empty list still issues both calls.
            await AppVault.AnalyticsDataQueryAccess
                .SaveUserAddsToCartInformation(
                    new UserAddsToCartInformation
                    {
                        Articles = analyticsData
                    });

            /* ERP Data Collection. */
            await AppVault.AnalyticsDataQueryAccess
                .InsertERPDataCollection(
                    new _.ArticleAccessedInERPItem
                    {
                        UserPublicId = cpIdentityUserPublicId,
                        ArticleIdentifiers = analyticsData
                            .Select(_ => _.Article.ERPArticleNr)
                            .ToList()
                    });
        }

        #endregion
    }
}
