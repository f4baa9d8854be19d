using CustomerPanel.Data.Infrastructure.Article.GettingList.Abstract;

namespace CustomerPanel.Data.Infrastructure.Article.GettingList.Concrete
{
    /// <summary>
    /// The customer has no access to the article group: no articles, no further pages.
    /// </summary>
    public class GetArticleListNoAccessResponse : IGetArticleListResponse
    {
        public bool HaveAccess
        {
            get { return false; }
        }

        public bool HasMore
        {
            get { return false; }
        }

        public object Items
        {
            get { return null; }
        }
    }
}
