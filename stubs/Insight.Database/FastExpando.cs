// Stand-in for Insight.Database (not served by any registry here): one row of a result set, readable by column name
// through the indexer, as a dictionary and as a dynamic object. Not sealed: the project's row types derive from it.
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;

namespace Insight.Database
{
    public class FastExpando : DynamicObject, IDictionary<string, object>
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>(System.StringComparer.OrdinalIgnoreCase);

        public object this[string key]
        {
            get { object value; return _values.TryGetValue(key, out value) ? value : null; }
            set { _values[key] = value; }
        }

        public void Add(string key, object value) { _values.Add(key, value); }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            result = this[binder.Name];
            return true;
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            this[binder.Name] = value;
            return true;
        }

        public override IEnumerable<string> GetDynamicMemberNames() { return _values.Keys; }

        public ICollection<string> Keys { get { return _values.Keys; } }
        public ICollection<object> Values { get { return _values.Values; } }
        public int Count { get { return _values.Count; } }
        public bool IsReadOnly { get { return false; } }
        public bool ContainsKey(string key) { return _values.ContainsKey(key); }
        public bool Remove(string key) { return _values.Remove(key); }
        public bool TryGetValue(string key, out object value) { return _values.TryGetValue(key, out value); }
        public void Add(KeyValuePair<string, object> item) { _values.Add(item.Key, item.Value); }
        public void Clear() { _values.Clear(); }
        public bool Contains(KeyValuePair<string, object> item) { return ((ICollection<KeyValuePair<string, object>>)_values).Contains(item); }
        public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex) { ((ICollection<KeyValuePair<string, object>>)_values).CopyTo(array, arrayIndex); }
        public bool Remove(KeyValuePair<string, object> item) { return ((ICollection<KeyValuePair<string, object>>)_values).Remove(item); }
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() { return _values.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return _values.GetEnumerator(); }
    }
}
