/*
 * Supplies OLE DB provider objects and connection strings for an Access database file. With no
 * arguments, the values come from DatabaseContext. Every connection string, master and SA
 * included, comes from the four-argument GetConnectionString. That overload uses only the database
 * name and the password.
 */
using System.Data;
using System.Data.OleDb;
using DatabaseProvider;

namespace Pelleren.DatabaseProvider
{
    /// <summary>
    /// Access through System.Data.OleDb (Windows only). The configured Database is the database
    /// file and the server name is not used; Access has no master database, so the master string
    /// is the normal one.
    /// </summary>
    public class AccessFactory : IDbFactory
    {
        /// <summary>
        /// The connection has no connection string yet, so the caller must set one before opening
        /// it.
        /// </summary>
        public IDbConnection CreateConnection()
        {
            return new OleDbConnection();
        }

        public string GetConnectionString()
        {
            return GetConnectionString(DatabaseContext.Server, DatabaseContext.Uid, DatabaseContext.Pwd, DatabaseContext.Database);
        }

        public string GetConnectionString(string strServerName, string strUserID, string strPassword, string databaseName)
        {
            // The server name and user ID are dropped. For database "/data/gmis.mdb" and password
            // "gmis_pwd", the result holds Data Source=/data/gmis.mdb;Jet OLEDB:Database
            // Password=gmis_pwd, which FactoryTests checks.
            return "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + databaseName + ";Jet OLEDB:Database Password=" + strPassword + ";";
        }

        public string GetMasterConnectionString()
        {
            return GetConnectionString();
        }

        /// <summary>
        /// The server and user are passed on but then ignored. The database is always
        /// DatabaseContext.Database, so no other file can be reached through this method or
        /// GetSAConnectionString.
        /// </summary>
        public string GetMasterConnectionString(string strServerName, string strUserID, string strPassword)
        {
            return GetConnectionString(strServerName, strUserID, strPassword, DatabaseContext.Database);
        }

        public string GetSAConnectionString(string strServerName, string strUserID, string strPassword)
        {
            return GetConnectionString(strServerName, strUserID, strPassword, DatabaseContext.Database);
        }

        public IDbConnection CreateSAConnection(string connString)
        {
            return new OleDbConnection(connString);
        }

        public IDbCommand CreateCommand()
        {
            return new OleDbCommand();
        }

        public IDbDataAdapter CreateDataAdapter()
        {
            return new OleDbDataAdapter();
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
            return new OleDbParameter(parameterName, value);
        }
    }
}
