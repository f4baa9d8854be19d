// Stand-in for the ERP's SQL database (the CustomerPanel schema), in memory: the connection manager that the panel
// uses instead of SqlConnectionManager. Its repository runs the CustomerPanel procedures over one shared copy of the
// data, loaded once per seed file.
using System;
using System.Collections.Concurrent;
using System.IO;
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Repositories.Interfaces;
using Insight.Database;

namespace ErpDatabase
{
    public class ErpConnectionManager : ISqlConnectionManager
    {
        private static readonly ConcurrentDictionary<string, Lazy<ErpData>> Databases = new ConcurrentDictionary<string, Lazy<ErpData>>(StringComparer.OrdinalIgnoreCase);

        private readonly ErpData _data;

        /// <summary>Uses seed.json next to this assembly.</summary>
        public ErpConnectionManager() : this(DefaultSeedPath())
        {
        }

        public ErpConnectionManager(string seedPath)
        {
            var path = Path.GetFullPath(seedPath);
            _data = Databases.GetOrAdd(path, p => new Lazy<ErpData>(() => new ErpData(p))).Value;
            // The ERP's APIs (stubs/Erp) read the same data.
            Erp.ErpStore.Register(path, _data.SyncRoot, _data.Table);
        }

        public ISqlRepository Connection
        {
            get { return new ErpConnection(_data).As<ISqlRepository>(); }
        }

        public void Dispose()
        {
        }

        /// <summary>seed.json in the folder the assembly was loaded from (its original folder when ASP.NET runs a
        /// shadow copy).</summary>
        public static string DefaultSeedPath()
        {
            var folder = Path.GetDirectoryName(new Uri(typeof(ErpConnectionManager).Assembly.CodeBase).LocalPath);
            return Path.Combine(folder, "seed.json");
        }
    }
}
