// Stand-in for the ERP's SQL database (the CustomerPanel schema), in memory: what a procedure answers, either result
// sets (tables of rows, read in order) or a single value (a scalar function or a procedure's return value).
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ErpDatabase
{
    public class ErpResult
    {
        public IList<DataTable> Tables { get; private set; }
        public object Value { get; private set; }

        /// <summary>Result sets, one per argument, each a sequence of rows (column name to value).</summary>
        public static ErpResult Sets(params IEnumerable<IDictionary<string, object>>[] sets)
        {
            return new ErpResult { Tables = sets.Select(ToTable).ToList() };
        }

        /// <summary>A single value (one row of one column).</summary>
        public static ErpResult Scalar(object value)
        {
            return new ErpResult { Value = value };
        }

        /// <summary>The result as tables: a single value becomes one row of one column.</summary>
        public DataTable[] ToTables()
        {
            if (Tables != null && Tables.Count > 0)
                return Tables.ToArray();
            var table = new DataTable();
            if (Tables == null)
            {
                table.Columns.Add("Value", typeof(object));
                table.Rows.Add(Value ?? DBNull.Value);
            }
            return new[] { table };
        }

        /// <summary>The first column of the first row of the first set, or the single value.</summary>
        public object FirstValue()
        {
            if (Tables == null)
                return Value;
            var first = Tables.FirstOrDefault();
            return first == null || first.Rows.Count == 0 || first.Columns.Count == 0 ? null : first.Rows[0][0];
        }

        private static DataTable ToTable(IEnumerable<IDictionary<string, object>> rows)
        {
            var table = new DataTable();
            var list = (rows ?? Enumerable.Empty<IDictionary<string, object>>()).ToList();
            foreach (var row in list)
                foreach (var column in row.Keys)
                    if (!table.Columns.Contains(column))
                        table.Columns.Add(column, typeof(object));
            foreach (var row in list)
            {
                var dataRow = table.NewRow();
                foreach (var pair in row)
                    dataRow[pair.Key] = pair.Value ?? DBNull.Value;
                table.Rows.Add(dataRow);
            }
            return table;
        }
    }
}
