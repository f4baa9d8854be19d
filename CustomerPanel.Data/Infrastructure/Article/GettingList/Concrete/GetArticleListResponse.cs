/*
 * Unlike the no-access response, HaveAccess is fixed to true here, while HasMore and Items come
 * from the constructor.
 */
using CustomerPanel.Data.Infrastructure.Article.GettingList.Abstract;

namespace CustomerPanel.Data.Infrastructure.Article.GettingList.Concrete
{
    /// <summary>
    /// One page of articles the customer may see.
    /// </summary>
    public class GetArticleListResponse : IGetArticleListResponse
    {
        /// <summary>
        /// The caller uses hasMore to tell whether another page exists.
        /// </summary>
        public GetArticleListResponse(bool hasMore, object items)
        {
            HasMore = hasMore;
            Items = items;
        }

        public bool HaveAccess
        {
            get { return true; }
        }

        public bool HasMore { get; }

        public object Items { get; }
    }
}
