/*
 * Walks a chain of linked objects lazily, outermost first, and uses that walk to pick the
 * innermost exception's message.
 */
namespace CustomerPanel.Infrastructure
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class ExceptionExtensions
    {
        public static IEnumerable<TSource> FromHierarchy<TSource>(
            this TSource source,
            Func<TSource, TSource> nextItem,
            Func<TSource, bool> canContinue)
        {
            // The sequence is lazy: nextItem and canContinue run only as the caller enumerates,
            // and source itself is yielded only if it passes canContinue.
            var current = source;
            while (canContinue(current))
            {
                yield return current;
                current = nextItem(current);
            }
        }

        public static IEnumerable<TSource> FromHierarchy<TSource>(this TSource source, Func<TSource, TSource> nextItem) where TSource : class
        {
            // For reference types this stops at the first null link, so A -> B -> null yields A,
            // B.
            return FromHierarchy(source, nextItem, s => s != null);
        }

        /// <summary>
        /// Returns only the message of the innermost exception.
        /// </summary>
        public static string GetInnermostMessage(this Exception exception)
        {
            // Example: an outer "X" wrapping an inner "Y" gives "Y". A null exception gives an
            // empty sequence, so the result is null.
            return exception.FromHierarchy(ex => ex.InnerException).Select(ex => ex.Message).LastOrDefault(); 
        }
    }
}
