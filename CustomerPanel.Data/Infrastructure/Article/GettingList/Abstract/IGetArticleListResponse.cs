/*
 * Describes an article list page with an access flag, a more-pages flag and untyped items.
 */
namespace CustomerPanel.Data.Infrastructure.Article.GettingList.Abstract
{
    public interface IGetArticleListResponse
    {
        bool HaveAccess { get; }
        bool HasMore { get; }
        object Items { get; }
    }
}
