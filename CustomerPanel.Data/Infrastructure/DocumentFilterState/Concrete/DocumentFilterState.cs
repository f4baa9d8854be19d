/*
 * Immutable pair of a filter-state id and its resource key. The constructor is internal, so only
 * this assembly can create one.
 */
using CustomerPanel.Data.Infrastructure.DocumentFilterState.Abstract;

namespace CustomerPanel.Data.Infrastructure.DocumentFilterState.Concrete
{
    internal class DocumentFilterState : IDocumentFilterState
    {
        internal DocumentFilterState(int id, string resourceKey)
        {
            Id = id;
            ResourceKey = resourceKey;
        }

        public int Id { get; }
        public string ResourceKey { get;  }
    }
}
