// Stand-in for the ERP's SQL database (the CustomerPanel schema), in memory: its tables, loaded once from seed.json
// (plain data made for this project). Each table is a list of rows; a row maps column names to values.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ErpDatabase
{
    public class ErpData
    {
        private readonly Dictionary<string, List<Dictionary<string, object>>> _tables = new Dictionary<string, List<Dictionary<string, object>>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Taken by every procedure while it reads or writes the tables.</summary>
        public object SyncRoot { get; } = new object();

        public ErpData(string seedPath)
        {
            var root = JObject.Parse(File.ReadAllText(seedPath));
            foreach (var property in root.Properties())
            {
                if (property.Value is JArray)
                    _tables[property.Name] = ((JArray)property.Value).Select(row => ToRow((JObject)row)).ToList();
                else if (property.Value is JObject)
                    _tables[property.Name] = new List<Dictionary<string, object>> { ToRow((JObject)property.Value) };
            }
        }

        /// <summary>The rows of a table; a table the seed does not hold is created empty.</summary>
        public List<Dictionary<string, object>> Table(string name)
        {
            List<Dictionary<string, object>> table;
            if (!_tables.TryGetValue(name, out table))
                _tables[name] = table = new List<Dictionary<string, object>>();
            return table;
        }

        /// <summary>The next free value of an integer column (identity).</summary>
        public int NextId(string table, string column)
        {
            return Table(table).Select(r => Convert.ToInt32(r[column])).DefaultIfEmpty(0).Max() + 1;
        }

        private static Dictionary<string, object> ToRow(JObject row)
        {
            var result = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (var property in row.Properties())
                result[property.Name] = ToValue(property.Value);
            return result;
        }

        private static object ToValue(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                case JTokenType.Integer:
                    var value = token.Value<long>();
                    return value >= int.MinValue && value <= int.MaxValue ? (object)(int)value : value;
                case JTokenType.Float:
                    return token.Value<decimal>();
                case JTokenType.Boolean:
                    return token.Value<bool>();
                case JTokenType.Date:
                    return token.Value<DateTime>();
                case JTokenType.String:
                    return token.Value<string>();
                case JTokenType.Array:
                    return token.Select(ToValue).ToList();
                case JTokenType.Object:
                    return ToRow((JObject)token);
                default:
                    return token.ToString();
            }
        }
    }
}
