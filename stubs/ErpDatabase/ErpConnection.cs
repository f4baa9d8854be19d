// Stand-in for the ERP's SQL database (the CustomerPanel schema), in memory: the connection. It opens onto the
// shared in-memory data; its commands run the CustomerPanel procedures of ErpProcedures.
using System;
using System.Data;

namespace ErpDatabase
{
    public class ErpConnection : IDbConnection
    {
        private readonly ErpData _data;
        private ConnectionState _state = ConnectionState.Closed;

        public ErpConnection(ErpData data)
        {
            _data = data;
        }

        internal ErpData Data { get { return _data; } }

        public string ConnectionString { get; set; } = "Data Source=(in memory);Initial Catalog=ERP";
        /// <summary>
        /// Fixed at 15, whereas SqlConnection reads this timeout from the connection string.
        /// </summary>
        public int ConnectionTimeout { get { return 15; } }
        public string Database { get { return "ERP"; } }
        public ConnectionState State { get { return _state; } }

        public void Open()
        {
            _state = ConnectionState.Open;
        }

        public void Close()
        {
            _state = ConnectionState.Closed;
        }

        public IDbCommand CreateCommand()
        {
            return new ErpCommand(this);
        }

        /// <summary>
        /// Always throws NotSupportedException, whereas SqlConnection starts a transaction.
        /// </summary>
        public IDbTransaction BeginTransaction()
        {
            throw new NotSupportedException("The in-memory ERP database has no transactions.");
        }

        public IDbTransaction BeginTransaction(IsolationLevel il)
        {
            return BeginTransaction();
        }

        public void ChangeDatabase(string databaseName)
        {
            throw new NotSupportedException("The in-memory ERP database has one database.");
        }

        public void Dispose()
        {
            Close();
        }
    }
}
