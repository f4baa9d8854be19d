// Stand-in for Insight.Database (not served by any registry here): the implementation behind As<T>(). Each interface
// method runs the stored procedure <Schema>.<MethodName>, binds its arguments by name (commandTimeout is the command's
// timeout), and reads the answer into Results<...>, a list, a single row or a scalar, as the return type asks.
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Insight.Database
{
    internal class InterfaceProxy : RealProxy
    {
        private readonly Type _interfaceType;
        private readonly Func<IDbConnection> _connectionFactory;

        public InterfaceProxy(Type interfaceType, Func<IDbConnection> connectionFactory) : base(interfaceType)
        {
            _interfaceType = interfaceType;
            _connectionFactory = connectionFactory;
        }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            var method = (MethodInfo)call.MethodBase;
            try
            {
                object result;
                if (method.DeclaringType == typeof(IDisposable) || method.DeclaringType == typeof(IDbConnection) || method.DeclaringType == typeof(IDbTransaction))
                    result = InvokeConnectionMember(method, call.Args);
                else if (method.DeclaringType == typeof(object))
                    result = method.Name == "GetType" ? _interfaceType : method.Invoke(this, call.Args);
                else
                    result = RunProcedure(method, call.Args);
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
            catch (TargetInvocationException e)
            {
                return new ReturnMessage(e.InnerException, call);
            }
            catch (Exception e)
            {
                return new ReturnMessage(e, call);
            }
        }

        private object InvokeConnectionMember(MethodInfo method, object[] args)
        {
            // Every IDbTransaction member except Connection returns null here, so Commit and
            // Rollback do nothing in this stub, unlike Insight.Database, where they act on a real
            // transaction.
            if (method.DeclaringType == typeof(IDbTransaction))
                return method.Name == "get_Connection" ? _connectionFactory() : null;
            // When the proxy is built from a connection string builder, each call gets a new
            // SqlConnection, so an Open or BeginTransaction does not carry over to the next call,
            // unlike Insight.Database, where the interface wraps one connection.
            var connection = _connectionFactory();
            return method.Invoke(connection, args);
        }

        private object RunProcedure(MethodInfo method, object[] args)
        {
            var schema = (_interfaceType.GetCustomAttribute<SqlAttribute>()?.Schema);
            var returnType = method.ReturnType;
            var resultType = returnType == typeof(Task) ? typeof(void)
                : returnType.IsGenericType && returnType.GetGenericTypeDefinition() == typeof(Task<>) ? returnType.GetGenericArguments()[0]
                : returnType;
            try
            {
                // The procedure runs synchronously and any Task comes back already finished or
                // faulted, unlike Insight.Database, which runs Task methods asynchronously.
                var value = Run(_connectionFactory(), command =>
                {
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandText = string.IsNullOrEmpty(schema) ? method.Name : schema + "." + method.Name;
                    var parameters = method.GetParameters();
                    for (int i = 0; i < parameters.Length; i++)
                    {
                        if (parameters[i].Name == "commandTimeout")
                        {
                            if (args[i] != null)
                                command.CommandTimeout = Convert.ToInt32(args[i]);
                            continue;
                        }
                        // Each argument is bound as @ plus the C# parameter name as given, without
                        // reading the procedure's own parameters from the server as
                        // Insight.Database does.
                        AddParameter(command, parameters[i].Name, args[i]);
                    }
                    return ResultReader.Read(command, resultType);
                });
                if (returnType == typeof(Task))
                    return Task.FromResult(0);
                return returnType == resultType ? value : FromResult(resultType, value, null);
            }
            catch (Exception e)
            {
                if (returnType == resultType)
                    throw;
                return FromResult(resultType == typeof(void) ? typeof(int) : resultType, null, e);
            }
        }

        private static object FromResult(Type type, object value, Exception error)
        {
            return typeof(InterfaceProxy).GetMethod(nameof(Complete), BindingFlags.NonPublic | BindingFlags.Static)
                .MakeGenericMethod(type).Invoke(null, new[] { value, error });
        }

        private static Task<T> Complete<T>(object value, Exception error)
        {
            var source = new TaskCompletionSource<T>();
            if (error != null)
                source.SetException(error);
            else
                source.SetResult((T)value);
            return source.Task;
        }

        internal static object Run(IDbConnection connection, Func<IDbCommand, object> action)
        {
            var proxy = RemotingServices.IsTransparentProxy(connection) ? RemotingServices.GetRealProxy(connection) as InterfaceProxy : null;
            if (proxy != null)
                connection = proxy._connectionFactory();
            bool opened = connection.State != ConnectionState.Open;
            if (opened)
                connection.Open();
            try
            {
                using (var command = connection.CreateCommand())
                    return action(command);
            }
            finally
            {
                if (opened)
                    connection.Close();
            }
        }

        internal static void AddParameter(IDbCommand command, string name, object value)
        {
            var parameter = command.CreateParameter();
            parameter.ParameterName = "@" + name;
            parameter.Value = value ?? DBNull.Value;
            if (parameter is SqlParameter && value is XDocument)
                parameter.Value = value.ToString();
            else if (parameter is SqlParameter && value is IEnumerable && !(value is string) && !(value is byte[]))
            {
                ((SqlParameter)parameter).SqlDbType = SqlDbType.Structured;
                parameter.Value = ToTable((IEnumerable)value);
            }
            command.Parameters.Add(parameter);
        }

        private static DataTable ToTable(IEnumerable rows)
        {
            var elementType = rows.GetType().IsGenericType ? rows.GetType().GetGenericArguments()[0] : typeof(object);
            var properties = elementType.GetProperties();
            var table = new DataTable();
            foreach (var property in properties)
                table.Columns.Add(property.Name, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType);
            foreach (var row in rows)
                table.Rows.Add(properties.Select(p => p.GetValue(row) ?? DBNull.Value).ToArray());
            return table;
        }
    }
}
