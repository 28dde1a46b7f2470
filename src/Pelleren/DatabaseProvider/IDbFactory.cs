/*
 * Declares what each back end supplies: provider objects and connection strings. The no-argument
 * string methods read DatabaseContext, while the others take the values given. In the shown
 * implementations, the master string targets a server-level database and the SA string uses
 * another login.
 */
using System.Data;

namespace Pelleren.DatabaseProvider
{
    /// <summary>
    /// One back end's provider objects and connection strings. Factory.CreateInstance picks the
    /// implementation from DatabaseContext.DatabaseType.
    /// </summary>
    public interface IDbFactory
    {
        IDbConnection CreateConnection();
        string GetConnectionString();
        string GetConnectionString(string strServerName, string strUserID, string strPassword, string databaseName);
        string GetMasterConnectionString();
        string GetMasterConnectionString(string strServerName, string strUserID, string strPassword);
        string GetSAConnectionString(string strServerName, string strUserID, string strPassword);
        IDbConnection CreateSAConnection(string connString);
        IDbCommand CreateCommand();
        IDbDataAdapter CreateDataAdapter();
        /// <summary>
        /// The shown implementations call conn.BeginTransaction, so conn must already be open.
        /// </summary>
        IDbTransaction CreateTransaction(IDbConnection conn);
        IDbDataParameter CreateDataParameter(string parameterName, object value);
    }
}
