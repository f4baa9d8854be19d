/*
 * Hands out ISqlRepository implementations that Insight.Database builds from a connection string,
 * after making sure pooled connections carry ARITHABORT ON. The static constructor emits two small
 * dynamic methods: one reads the private reset flag on a SqlConnection's internal TDS connection,
 * and one clears it. Each Connection access opens a connection. If the pool would reset its
 * session state, the flag is cleared and SET ARITHABORT ON is run, so the setting stays on when
 * the connection goes back to the pool and is reused.
 */
using System;
using System.Data.SqlClient;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading.Tasks;
using CustomerPanel.Data.Repositories.Interfaces;
using Insight.Database;

namespace CustomerPanel.Data.Helpers
{
    public class SqlConnectionManager : ISqlConnectionManager
    {
        private readonly string _connectionString;

        static SqlConnectionManager()
        {
            Type typeSqlConnection = typeof(SqlConnection);

            const string fieldNameInnerConnection = "_innerConnection";
            // These are private field names inside System.Data.SqlClient. If either field is not
            // found, the constructor returns early and both delegates stay null.
            FieldInfo fiInnerConnection = typeSqlConnection.GetField(fieldNameInnerConnection, BindingFlags.Instance | BindingFlags.NonPublic);

            const string typeNameSqlInternalConnectionTds = "System.Data.SqlClient.SqlInternalConnectionTds";
            Type typeSqlInternalConnectionTds = Assembly.GetAssembly(typeSqlConnection).GetType(typeNameSqlInternalConnectionTds);

            const string fieldNameFResetConnection = "_fResetConnection";
            FieldInfo fiFResetConnection = typeSqlInternalConnectionTds.GetField(fieldNameFResetConnection, BindingFlags.Instance | BindingFlags.NonPublic);

            const string dynamicMethodName = "";
            Type returnType = typeof(void);
            Type[] parameterTypes = { typeSqlConnection };
            Module module = typeSqlConnection.Module;
            bool skipVisibility = true;

            // skipVisibility lets the emitted code read and write private fields, and the method
            // is attached to SqlConnection's module.
            DynamicMethod dynamicMethod = new DynamicMethod(dynamicMethodName, returnType, parameterTypes, module, skipVisibility);
            ILGenerator ilGenerator = dynamicMethod.GetILGenerator();

            // Emitted IL: load the connection, load its inner connection, push 0 (false), and
            // store it into the reset flag.
            ilGenerator.Emit(OpCodes.Ldarg_0);
            if (fiInnerConnection == null)
                return;
            ilGenerator.Emit(OpCodes.Ldfld, fiInnerConnection);
            ilGenerator.Emit(OpCodes.Ldc_I4_0);
            if (fiFResetConnection == null)
                return;
            ilGenerator.Emit(OpCodes.Stfld, fiFResetConnection);

            ilGenerator.Emit(OpCodes.Ret);

            DisableReset = (Action<SqlConnection>)dynamicMethod.CreateDelegate(typeof(Action<SqlConnection>));

            const string dynamicMethodNameGetter = "";
            Type returnTypeGetter = typeof(bool);

            DynamicMethod dynamicMethodGetter = new DynamicMethod(dynamicMethodNameGetter, returnTypeGetter, parameterTypes, typeSqlConnection.Module, true);
            ILGenerator ilGeneratorGetter = dynamicMethodGetter.GetILGenerator();

            // Getter IL: load the connection, then its inner connection, then the reset flag, and
            // return it.
            ilGeneratorGetter.Emit(OpCodes.Ldarg_0);
            ilGeneratorGetter.Emit(OpCodes.Ldfld, fiInnerConnection);
            ilGeneratorGetter.Emit(OpCodes.Ldfld, fiFResetConnection);
            ilGeneratorGetter.Emit(OpCodes.Ret);

            GetResetConnection = (Func<SqlConnection, bool>)dynamicMethodGetter.CreateDelegate(typeof(Func<SqlConnection, bool>));
        }

        /// <summary>
        /// Both delegates are set once by the static constructor and take the outer SqlConnection.
        /// </summary>
        private static readonly Action<SqlConnection> DisableReset;
        private static readonly Func<SqlConnection, bool> GetResetConnection;

        public ISqlRepository Connection
        {
            get
            {
                // The connection is opened only to adjust the pooled connection; disposing it
                // returns it to the pool with the flag cleared.
                var connectionStringBldr = new SqlConnectionStringBuilder(_connectionString);
                using (var conn = connectionStringBldr.Open())
                {
                    //Wykorzystanie parametrów w zapytaniach (lekko różne wartości ARITHABORT powodują odrębne
                    //pozycje w cache'u) jest znacznie wydajniejsze, ale powoduje konflikt z indeksami
                    //w widoku v_ad_ListOfXLProductSearchResult. Widok ten w momencie utworzenia ma juz ustawione ARITHABORT na ON, natomiast 
                    //kod biblioteki SqlClient odpowiedzialny za ustawienie odpowiedniej wartości ARITHABORT dla otwieranych połączeń korzysta z
                    //pewnego mechanizmu cache'ującego, który uniemożliwił mi bezpośrednie umieszczenie
                    //nowego połączenia w puli połączeń po ręcznym zmienieniu ARITHABORT na ON
                    if (GetResetConnection(conn))
                    {
                        // Once cleared, the flag reads false, so later opens of the same pooled
                        // connection skip this block.
                        DisableReset(conn);
                        conn.QuerySql<Task>("SET ARITHABORT ON;");
                    }
                }

                // Returns an Insight-generated implementation bound to the connection string, not
                // to the connection opened above, so it takes connections from the same pool.
                return connectionStringBldr.As<ISqlRepository>();
            }
        }

        public SqlConnectionManager(string connectionString)
        {
            _connectionString = connectionString;
        }

        public void Dispose()
        {
            // Reading Connection here builds and returns a new repository and disposes that one,
            // not a repository handed out earlier.
            Connection.Dispose();
        }
    }
}
