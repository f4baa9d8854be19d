using System.Collections.Generic;
using System.Linq;
using CustomerPanel.Data.DatabaseAdditionalTypes;

namespace CustomerPanel.Data.Infrastructure.Article.Responses
{
    /// <summary>
    /// Result of the check of the right to add articles to the cart. Built without a list, or
    /// with an empty one, it means every article is allowed; otherwise the list holds the
    /// forbidden articles (with their positions in the cart).
    /// </summary>
    public class CheckArticlesPermissionsResponse
    {
        public CheckArticlesPermissionsResponse()
            : this(new List<ArticleWithCartPosition>())
        {
        }

        public CheckArticlesPermissionsResponse(List<ArticleWithCartPosition> forbiddenArticles)
        {
            ForbiddenArticles = forbiddenArticles;
        }

        public List<ArticleWithCartPosition> ForbiddenArticles { get; }

        public bool Success
        {
            get { return ForbiddenArticles.Count == 0; }
        }

        /// <summary>
        /// HTTP status for a failed check: 403 Forbidden; 0 when the check succeeded.
        /// </summary>
        public int ErrorCode
        {
            get { return Success ? 0 : 403; }
        }

        public string ErrorMsg
        {
            get
            {
                return Success
                    ? null
                    : "Contact has not permission to articles: " + string.Join(", ", ForbiddenArticles.Select(a => a.ArticleId));
            }
        }
    }
}
