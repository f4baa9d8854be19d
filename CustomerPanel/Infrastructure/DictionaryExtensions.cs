/*
 * Gives string dictionaries a lookup that never throws on a null or empty key.
 */
namespace CustomerPanel.Infrastructure
{
    using System.Collections.Generic;

    public static class DictionaryExtensions
    {
        public static string Get(this IDictionary<string, string> dictionary, string key)
        {
            // An empty key returns "", but a key that is absent returns null, because TryGetValue
            // overwrites value with the default.
            var value = string.Empty;
            if (!string.IsNullOrEmpty(key))
            {
                dictionary.TryGetValue(key, out value);
            }
            return value;
        }
    }
}
