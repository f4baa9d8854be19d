using System.Collections;
using System.Collections.Generic;

namespace CustomerPanel.Data.Helpers
{
    /// <summary>
    /// The result of a search that found nothing: an empty list (serialized as []).
    /// </summary>
    public class EmptyResult : IEnumerable<object>
    {
        public IEnumerator<object> GetEnumerator()
        {
            yield break;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
