// Stand-in for the ERP's SQL database (the CustomerPanel schema), in memory: the parameters of a command, by name.
using System;
using System.Collections;
using System.Data;
using System.Linq;

namespace ErpDatabase
{
    public class ErpParameterCollection : ArrayList, IDataParameterCollection
    {
        public object this[string parameterName]
        {
            get { return this.Cast<IDataParameter>().First(p => Same(p.ParameterName, parameterName)); }
            set { this[IndexOf(parameterName)] = value; }
        }

        public bool Contains(string parameterName)
        {
            return IndexOf(parameterName) >= 0;
        }

        public int IndexOf(string parameterName)
        {
            for (int i = 0; i < Count; i++)
                if (Same(((IDataParameter)this[i]).ParameterName, parameterName))
                    return i;
            return -1;
        }

        public void RemoveAt(string parameterName)
        {
            RemoveAt(IndexOf(parameterName));
        }

        /// <summary>Names compare without the leading @ and without regard to case, as in SQL Server.</summary>
        internal static bool Same(string a, string b)
        {
            return string.Equals((a ?? "").TrimStart('@'), (b ?? "").TrimStart('@'), StringComparison.OrdinalIgnoreCase);
        }
    }
}
