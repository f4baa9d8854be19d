// Stand-in for Insight.Database (not served by any registry here): the extension methods the project calls.
// As<T>() implements an interface whose methods each run the stored procedure of the same name.
using System;
using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;

namespace Insight.Database
{
    public static class DBConnectionExtensions
    {
        public static SqlConnection Open(this SqlConnectionStringBuilder builder)
        {
            var connection = new SqlConnection(builder.ConnectionString);
            connection.Open();
            return connection;
        }

        public static T As<T>(this SqlConnectionStringBuilder builder) where T : class
        {
            return (T)new InterfaceProxy(typeof(T), () => new SqlConnection(builder.ConnectionString)).GetTransparentProxy();
        }

        public static T As<T>(this IDbConnection connection) where T : class
        {
            return (T)new InterfaceProxy(typeof(T), () => connection).GetTransparentProxy();
        }

        public static T QuerySql<T>(this IDbConnection connection, string sql, object parameters = null)
        {
            // Runs the text with ExecuteNonQuery and returns default(T) in this stub, unlike
            // Insight.Database, which reads the rows instead.
            return (T)InterfaceProxy.Run(connection, command =>
            {
                PrepareText(command, sql, parameters);
                command.ExecuteNonQuery();
                return (object)default(T);
            });
        }

        public static Task<T> ExecuteScalarSqlAsync<T>(this IDbConnection connection, string sql, object parameters = null)
        {
            try
            {
                // Runs synchronously and returns a task that is already finished or faulted,
                // unlike Insight.Database, which runs the command asynchronously.
                return Task.FromResult((T)InterfaceProxy.Run(connection, command =>
                {
                    PrepareText(command, sql, parameters);
                    return ResultReader.ConvertScalar(command.ExecuteScalar(), typeof(T));
                }));
            }
            catch (Exception e)
            {
                var source = new TaskCompletionSource<T>();
                source.SetException(e);
                return source.Task;
            }
        }

        private static void PrepareText(IDbCommand command, string sql, object parameters)
        {
            command.CommandText = sql;
            command.CommandType = CommandType.Text;
            if (parameters == null)
                return;
            foreach (var property in parameters.GetType().GetProperties())
                InterfaceProxy.AddParameter(command, property.Name, property.GetValue(parameters));
        }
    }
}
