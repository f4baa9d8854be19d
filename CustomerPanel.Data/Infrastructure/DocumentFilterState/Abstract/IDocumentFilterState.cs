/*
 * Describes a document filter state by its numeric id and a resource key.
 */
namespace CustomerPanel.Data.Infrastructure.DocumentFilterState.Abstract
{
    public interface IDocumentFilterState
    {
        int Id { get; }
        string ResourceKey { get; }
    }
}
