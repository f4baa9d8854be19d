// Stand-in for the ERP's SQL database (the CustomerPanel schema), in memory: a command. A stored procedure
// "CustomerPanel.X" runs the public method X of ErpProcedures, its parameters bound by name; the few text commands the
// panel sends (the scalar functions GetResource and GetConfigurationParameter, and SET options) are parsed here.
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace ErpDatabase
{
    public class ErpCommand : IDbCommand
    {
        private static readonly Regex GetResourceText = new Regex(@"^\s*select\s+(\[?CustomerPanel\]?\.)?\[?GetResource\]?\s*\(\s*(?<language>@\w+|\d+)\s*,\s*(?<key>@\w+|'(?:[^']|'')*')\s*\)\s*;?\s*$", RegexOptions.IgnoreCase);
        private static readonly Regex GetConfigurationParameterText = new Regex(@"^\s*select\s+(\[?CustomerPanel\]?\.)?\[?GetConfigurationParameter\]?\s*\(\s*(?<id>@\w+|\d+)\s*\)\s*;?\s*$", RegexOptions.IgnoreCase);
        private static readonly Regex SetOptionText = new Regex(@"^\s*SET\s+\w+\s+(ON|OFF)\s*;?\s*$", RegexOptions.IgnoreCase);

        private readonly ErpConnection _connection;
        private readonly ErpParameterCollection _parameters = new ErpParameterCollection();

        public ErpCommand(ErpConnection connection)
        {
            _connection = connection;
        }

        public string CommandText { get; set; }
        public int CommandTimeout { get; set; } = 30;
        public CommandType CommandType { get; set; } = CommandType.Text;
        /// <summary>
        /// Setting Connection always throws NotSupportedException here, whereas SqlCommand lets a
        /// command be moved to another connection.
        /// </summary>
        public IDbConnection Connection { get { return _connection; } set { throw new NotSupportedException(); } }
        public IDataParameterCollection Parameters { get { return _parameters; } }
        public IDbTransaction Transaction { get; set; }
        public UpdateRowSource UpdatedRowSource { get; set; }

        public IDbDataParameter CreateParameter()
        {
            return new ErpParameter();
        }

        public IDataReader ExecuteReader()
        {
            return new DataTableReader(Execute().ToTables());
        }

        /// <summary>
        /// The behavior is ignored here, so CommandBehavior.CloseConnection does not close the
        /// connection when the reader closes, as it does with SqlCommand.
        /// </summary>
        public IDataReader ExecuteReader(CommandBehavior behavior)
        {
            return ExecuteReader();
        }

        public object ExecuteScalar()
        {
            return Execute().FirstValue() ?? DBNull.Value;
        }

        /// <summary>
        /// Always -1 here, whereas SqlCommand returns the number of rows an INSERT, UPDATE or
        /// DELETE changed.
        /// </summary>
        public int ExecuteNonQuery()
        {
            Execute();
            return -1;
        }

        public void Prepare()
        {
        }

        public void Cancel()
        {
        }

        public void Dispose()
        {
        }

        private ErpResult Execute()
        {
            if (_connection.State != ConnectionState.Open)
                throw new InvalidOperationException("ExecuteReader requires an open connection.");
            var procedures = new ErpProcedures(_connection.Data);
            lock (_connection.Data.SyncRoot)
            {
                if (CommandType == CommandType.StoredProcedure)
                    return RunProcedure(procedures);
                return RunText(procedures);
            }
        }

        private ErpResult RunProcedure(ErpProcedures procedures)
        {
            var parts = CommandText.Split('.').Select(p => p.Trim().Trim('[', ']')).ToArray();
            var name = parts[parts.Length - 1];
            var schema = parts.Length > 1 ? parts[parts.Length - 2] : "dbo";
            var method = string.Equals(schema, "CustomerPanel", StringComparison.OrdinalIgnoreCase)
                ? typeof(ErpProcedures).GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase))
                : null;
            if (method == null)
                throw new InvalidOperationException("Could not find stored procedure '" + CommandText + "'.");
            var arguments = method.GetParameters().Select(Bind).ToArray();
            try
            {
                var result = method.Invoke(procedures, arguments);
                return result as ErpResult ?? ErpResult.Scalar(result);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        private object Bind(ParameterInfo parameter)
        {
            var index = _parameters.IndexOf(parameter.Name);
            // A parameter the command did not supply takes the method's default, or 0 or null,
            // whereas SQL Server rejects a call that omits a parameter with no default.
            if (index < 0)
                return parameter.HasDefaultValue ? parameter.DefaultValue : Default(parameter.ParameterType);
            var value = ((IDataParameter)_parameters[index]).Value;
            return Convert(value, parameter.ParameterType);
        }

        internal static object Convert(object value, Type type)
        {
            if (value == null || value is DBNull)
                return Default(type);
            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            if (underlying.IsInstanceOfType(value))
                return value;
            if (underlying.IsEnum)
                return Enum.ToObject(underlying, System.Convert.ChangeType(value, Enum.GetUnderlyingType(underlying), CultureInfo.InvariantCulture));
            return System.Convert.ChangeType(value, underlying, CultureInfo.InvariantCulture);
        }

        private static object Default(Type type)
        {
            return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
        }

        private ErpResult RunText(ErpProcedures procedures)
        {
            var match = GetResourceText.Match(CommandText);
            if (match.Success)
                return ErpResult.Scalar(procedures.GetResource(
                    (int)Convert(Argument(match.Groups["language"].Value), typeof(int)),
                    (string)Convert(Argument(match.Groups["key"].Value), typeof(string))));
            match = GetConfigurationParameterText.Match(CommandText);
            if (match.Success)
                return ErpResult.Scalar(procedures.GetConfigurationParameter((int)Convert(Argument(match.Groups["id"].Value), typeof(int))));
            if (SetOptionText.IsMatch(CommandText))
                return ErpResult.Sets();
            // Any other SQL text throws NotSupportedException here, whereas SqlCommand sends any
            // text to the server.
            throw new NotSupportedException("The in-memory ERP database does not run this SQL text: " + CommandText);
        }

        /// <summary>A literal (number or quoted string) or the value of an @parameter.</summary>
        private object Argument(string text)
        {
            if (text.StartsWith("@"))
            {
                var index = _parameters.IndexOf(text);
                if (index < 0)
                    throw new InvalidOperationException("Must declare the scalar variable \"" + text + "\".");
                return ((IDataParameter)_parameters[index]).Value;
            }
            if (text.StartsWith("'"))
                return text.Substring(1, text.Length - 2).Replace("''", "'");
            return int.Parse(text, CultureInfo.InvariantCulture);
        }
    }
}
