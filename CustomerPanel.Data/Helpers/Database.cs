/*
 * Reads the "strConnect" connection string from configuration and splits it into server, database,
 * user and password using SqlConnectionStringBuilder.
 */
using System.Configuration;
using System.Data.SqlClient;

namespace CustomerPanel.Data.Helpers
{
    public class Database
    {
        #region public properties 
        public static string ConnectionString
        {
            get { return ConfigurationManager.ConnectionStrings["strConnect"].ConnectionString; }
        }

        public string DataSource { get; set; }

        public string InitialCatalog { get; set; }

        public string User { get; set; }

        public string Password { get; set; }

        public bool IntegratedSecurity { get; set; }


        /// <summary>
        /// Builds a new Database on every access by parsing the configured connection string again.
        /// IntegratedSecurity is always false, whatever the string contains.
        /// </summary>
        public static Database GetDatabaseSettings
        {
            get
            {
                Database database = new Database();
                SqlConnectionStringBuilder connectionStringBuilder = new SqlConnectionStringBuilder(ConnectionString);
                database.DataSource = connectionStringBuilder.DataSource;
                database.InitialCatalog = connectionStringBuilder.InitialCatalog;
                database.User = connectionStringBuilder.UserID;
                database.Password = connectionStringBuilder.Password;
                database.IntegratedSecurity = false; // as we don't use that kind of security anywhere, setting to false is enough

                return database;

            }
        }
        #endregion
    }

}
