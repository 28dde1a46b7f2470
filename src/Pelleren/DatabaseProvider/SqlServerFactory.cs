/*
 * Supplies System.Data.SqlClient provider objects and connection strings for SQL Server. With no
 * arguments, the values come from DatabaseContext. Strings are built with
 * SqlConnectionStringBuilder. The master string targets the "master" database, while the SA string
 * keeps the configured database with the login given.
 */
using System.Data;
using DatabaseProvider;
using System.Data.SqlClient;

namespace Pelleren.DatabaseProvider
{
    /// <summary>
    /// SQL Server through System.Data.SqlClient. The master database is "master".
    /// </summary>
    public class SqlServerFactory : IDbFactory
    {
        /// <summary>
        /// The connection has no connection string yet, so the caller must set one before opening
        /// it.
        /// </summary>
        public IDbConnection CreateConnection()
        {
            return new SqlConnection();
        }

        public string GetConnectionString()
        {
            return GetConnectionString(DatabaseContext.Server, DatabaseContext.Uid, DatabaseContext.Pwd, DatabaseContext.Database);
        }

        /// <summary>
        /// The port always comes from DatabaseContext.Port rather than the arguments. For example,
        /// server "sqlhost", port 1433 and database "sales" give DataSource "sqlhost,1433" and
        /// InitialCatalog "sales", as FactoryTests checks.
        /// </summary>
        public string GetConnectionString(string strServerName, string strUserID, string strPassword, string databaseName)
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            // SQL Server takes the port after a comma; port 0 leaves the default instance port.
            builder.DataSource = DatabaseContext.Port != 0 ? strServerName + "," + DatabaseContext.Port : strServerName;
            // Setting UserID and Password means SQL Server authentication. IntegratedSecurity
            // stays at its default of false.
            builder.UserID = strUserID;
            builder.Password = strPassword;
            builder.InitialCatalog = databaseName;
            return builder.ConnectionString;
        }

        public string GetMasterConnectionString()
        {
            return GetMasterConnectionString(DatabaseContext.Server, DatabaseContext.Uid, DatabaseContext.Pwd);
        }

        /// <summary>
        /// Server-level work connects to master, which every SQL Server instance has, so it does
        /// not depend on the configured database.
        /// </summary>
        public string GetMasterConnectionString(string strServerName, string strUserID, string strPassword)
        {
            return GetConnectionString(strServerName, strUserID, strPassword, "master");
        }

        /// <summary>
        /// Only the login differs from the normal string; the database stays
        /// DatabaseContext.Database.
        /// </summary>
        public string GetSAConnectionString(string strServerName, string strUserID, string strPassword)
        {
            return GetConnectionString(strServerName, strUserID, strPassword, DatabaseContext.Database);
        }

        public IDbConnection CreateSAConnection(string connString)
        {
            return new SqlConnection(connString);
        }

        public IDbCommand CreateCommand()
        {
            return new SqlCommand();
        }

        public IDbDataAdapter CreateDataAdapter()
        {
            return new SqlDataAdapter();
        }

        /// <summary>
        /// BeginTransaction needs conn to be open already.
        /// </summary>
        public IDbTransaction CreateTransaction(IDbConnection conn)
        {
            return conn.BeginTransaction();
        }

        public IDbDataParameter CreateDataParameter(string parameterName, object value)
        {
            return new SqlParameter(parameterName, value);
        }
    }
}
