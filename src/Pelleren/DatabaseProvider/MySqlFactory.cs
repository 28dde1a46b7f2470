/*
 * Supplies MySql.Data provider objects and connection strings for MySQL. With no arguments, the
 * server, user, password and database come from DatabaseContext. Strings are built with
 * MySqlConnectionStringBuilder, so the driver formats each value. The master string targets the
 * server's own "mysql" database, while the SA string keeps the configured database and swaps the
 * login.
 */
using System.Data;
using DatabaseProvider;
using MySql.Data.MySqlClient;

namespace Pelleren.DatabaseProvider
{
    /// <summary>
    /// MySQL (and MariaDB) through MySql.Data. The master database is the server's own "mysql".
    /// </summary>
    public class MySqlFactory : IDbFactory
    {
        /// <summary>
        /// The connection has no connection string yet, so the caller must set one before opening
        /// it.
        /// </summary>
        public IDbConnection CreateConnection()
        {
            return new MySqlConnection();
        }

        public string GetConnectionString()
        {
            return GetConnectionString(DatabaseContext.Server, DatabaseContext.Uid, DatabaseContext.Pwd, DatabaseContext.Database);
        }

        /// <summary>
        /// The port never comes from the arguments and is always DatabaseContext.Port, even for
        /// another server. Server "otherhost", user "u" and database "otherdb" read back from the
        /// result as those same values, which ConnectionTests checks.
        /// </summary>
        public string GetConnectionString(string strServerName, string strUserID, string strPassword, string databaseName)
        {
            MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder();
            builder.Server = strServerName;
            builder.UserID = strUserID;
            builder.Password = strPassword;
            builder.Database = databaseName;
            // Port 0 leaves the driver's default, 3306.
            if (DatabaseContext.Port != 0)
                builder.Port = (uint)DatabaseContext.Port;
            return builder.ConnectionString;
        }

        public string GetMasterConnectionString()
        {
            return GetMasterConnectionString(DatabaseContext.Server, DatabaseContext.Uid, DatabaseContext.Pwd);
        }

        /// <summary>
        /// The mysql schema exists on every MySQL server, so server-level work such as CREATE
        /// DATABASE does not depend on the configured database.
        /// </summary>
        public string GetMasterConnectionString(string strServerName, string strUserID, string strPassword)
        {
            return GetConnectionString(strServerName, strUserID, strPassword, "mysql");
        }

        /// <summary>
        /// Unlike the master string, this keeps DatabaseContext.Database and changes only the
        /// login.
        /// </summary>
        public string GetSAConnectionString(string strServerName, string strUserID, string strPassword)
        {
            return GetConnectionString(strServerName, strUserID, strPassword, DatabaseContext.Database);
        }

        public IDbConnection CreateSAConnection(string connString)
        {
            return new MySqlConnection(connString);
        }

        public IDbCommand CreateCommand()
        {
            return new MySqlCommand();
        }

        public IDbDataAdapter CreateDataAdapter()
        {
            return new MySqlDataAdapter();
        }

        /// <summary>
        /// BeginTransaction needs conn to be open already, and the transaction belongs to that
        /// connection.
        /// </summary>
        public IDbTransaction CreateTransaction(IDbConnection conn)
        {
            return conn.BeginTransaction();
        }

        public IDbDataParameter CreateDataParameter(string parameterName, object value)
        {
            return new MySqlParameter(parameterName, value);
        }
    }
}
