/*
 * Runs SQL text and stored procedures on a server, using a server name and credentials given to
 * the constructor. Each method gets a provider factory from the Factory singleton and builds an SA
 * connection string from those three fields. It then opens a fresh connection and closes it in a
 * finally block, so no connection is kept between calls. Query and both Execute overloads wrap
 * their work in a transaction that is committed on success, or rolled back before the exception is
 * rethrown. The two stored-procedure methods run without a transaction. The provider is chosen by
 * DatabaseContext.DatabaseType, which Factory.CreateInstance may load from the config file.
 */
using System.Linq;
using System.Data;
using System.ServiceModel;

namespace Pelleren.DatabaseProvider
{
    public class DbAccessBySa
    {
        /// <summary>
        /// These are fixed at construction, and every call builds its connection string from these
        /// three values.
        /// </summary>
        private string strUserID;
        private string strPassword;
        private string strServerName;

        /// <summary>
        /// constructor function
        /// </summary>
        /// <param name="strServerName"></param>
        /// <param name="strUserID"></param>
        /// <param name="strPassword"></param>
        public DbAccessBySa(string strServerName, string strUserID, string strPassword)
        {
            this.strServerName = strServerName;
            this.strUserID = strUserID;
            this.strPassword = strPassword;
        }
        /// <summary>
        /// Query set from database
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public DataSet Query(string sql)
        {
            // Created before the connection opens so the catch block can clear it. Callers only
            // receive it when the query succeeds.
            DataSet dsResult = new DataSet();

            Factory factory = Factory.GetInstance();
            // CreateInstance may load settings from the config file when DatabaseContext.Server is
            // empty, so a missing or short file fails here before any connection is opened.
            IDbFactory dbFactory = factory.CreateInstance();
            string connString = dbFactory.GetSAConnectionString(strServerName, strUserID, strPassword);
            IDbConnection myConnection = dbFactory.CreateSAConnection(connString);
            // Opened outside the try, so a failure to open propagates without reaching the
            // rollback or the Close call.
            myConnection.Open();

            IDbCommand myCommand = dbFactory.CreateCommand();

            // The command must carry this transaction, because SqlClient rejects commands on a
            // connection that has an open local transaction unless the transaction is set on the
            // command.
            IDbTransaction tran = dbFactory.CreateTransaction(myConnection);
            myCommand.Connection = myConnection;
            myCommand.Transaction = tran;
            IDbDataAdapter mapper = dbFactory.CreateDataAdapter();
            try
            {
                myCommand.CommandText = sql;
                mapper.SelectCommand = myCommand;
                // Fill adds one table for each result set the SQL returns, named Table, Table1 and
                // so on.
                mapper.Fill(dsResult);
                tran.Commit();
            }
            catch
            {
                tran.Rollback();
                // Drops any rows already filled; the exception is rethrown, so this set is never
                // returned.
                dsResult.Clear();
                throw;
            }
            finally
            {
                // Runs after either the commit or the rollback, so the connection is closed on
                // every path that reached the try.
                myCommand.Dispose();
                myConnection.Close();
            }
            return dsResult;
        }

        /// <summary>
        /// execute  sql
        /// </summary>
        /// <param name="sql"></param>
        public void Execute(string sql)
        {
            // Uses the same connection and transaction pattern as Query, but runs a single
            // statement for its side effects.
            Factory factory = Factory.GetInstance();
            IDbFactory dbFactory = factory.CreateInstance();
            string connString = dbFactory.GetSAConnectionString(strServerName, strUserID, strPassword);
            IDbConnection myConnection = dbFactory.CreateSAConnection(connString);

            myConnection.Open();

            IDbCommand myCommand = dbFactory.CreateCommand();
            IDbTransaction tran = dbFactory.CreateTransaction(myConnection);
            myCommand.Connection = myConnection;
            myCommand.Transaction = tran;

            try
            {
                myCommand.CommandText = sql;
                // The affected-row count is discarded.
                myCommand.ExecuteNonQuery();
                tran.Commit();
            }
            catch
            {
                tran.Rollback();
                throw;
            }
            finally
            {
                myCommand.Dispose();
                myConnection.Close();
            }
        }

        /// <summary>
        /// execute sql
        /// </summary>
        /// <param name="sql"></param>
        public void Execute(string[] sql)
        {
            // All statements share one transaction. If the third of five throws, the first two are
            // rolled back and the last two never run.
            Factory factory = Factory.GetInstance();
            IDbFactory dbFactory = factory.CreateInstance();
            string connString = dbFactory.GetSAConnectionString(strServerName, strUserID, strPassword);
            IDbConnection myConnection = dbFactory.CreateSAConnection(connString);

            myConnection.Open();

            IDbCommand myCommand = dbFactory.CreateCommand();
            IDbTransaction tran = dbFactory.CreateTransaction(myConnection);
            myCommand.Connection = myConnection;
            myCommand.Transaction = tran;

            try
            {
                // A null array throws here, inside the try, so the empty transaction is rolled
                // back. An empty array commits with no statements run.
                for (int i = 0; i < sql.Length; i++)
                {
                    myCommand.CommandText = sql[i];
                    myCommand.ExecuteNonQuery();
                }
                tran.Commit();
            }
            catch
            {
                tran.Rollback();
                throw;
            }
            finally
            {
                myCommand.Dispose();
                myConnection.Close();
            }
        }

        /// <summary>
        /// Execute stored procedure
        /// </summary>
        /// <param name="procName">Stored procedure name</param>
        /// <param name="paraList">CmdParameter  list</param>
        /// <returns></returns>
        public object ExecuteStoredProcedure(string procName, System.Collections.ArrayList paraList)
        {
            // Stays null only when an exception is rethrown, so a normal return always holds the
            // boxed affected-row count.
            object returnValue = null;

            Factory factory = Factory.GetInstance();
            IDbFactory dbFactory = factory.CreateInstance();
            string connString = dbFactory.GetSAConnectionString(strServerName, strUserID, strPassword);
            IDbConnection myConnection = dbFactory.CreateSAConnection(connString);
            myConnection.Open();

            IDbCommand myCommand = dbFactory.CreateCommand();
            // No transaction is created here, so this method rolls nothing back when the procedure
            // fails.
            myCommand.Connection = myConnection;

            try
            {
                myCommand.CommandText = procName;
                // StoredProcedure makes the provider treat CommandText as a procedure name rather
                // than SQL text.
                myCommand.CommandType = CommandType.StoredProcedure;

                for (int i = 0; i < paraList.Count; i++)
                {
                    // Each item must be a parameter object of the chosen provider's type, such as
                    // SqlParameter for SqlServer. SqlClient's collection rejects any other type,
                    // including CmdParameter.
                    myCommand.Parameters.Add(paraList[i]);
                }
                // The boxed int is the provider's affected-row count. For a SqlServer procedure
                // that sets NOCOUNT ON, it is -1.
                returnValue = myCommand.ExecuteNonQuery();
            }
            catch
            {
                // Rethrows unchanged; the finally block still disposes the command and closes the
                // connection.
                throw;
            }
            finally
            {
                myCommand.Dispose();
                myConnection.Close();
            }
            return returnValue;
        }

        /// <summary>
        /// Execute SP to get dataset
        /// </summary>
        /// <param name="procName">Stored procedure name</param>
        /// <param name="paraList">cmd parameter array</param>
        /// <returns></returns>
        public DataSet ExecuteStoredProcedureResult(string procName, System.Collections.ArrayList paraList)
        {
            // Returned empty, not null, when the procedure yields no result sets.
            DataSet returnValue = new DataSet();

            Factory factory = Factory.GetInstance();
            IDbFactory dbFactory = factory.CreateInstance();
            string connString = dbFactory.GetSAConnectionString(strServerName, strUserID, strPassword);
            IDbConnection myConnection = dbFactory.CreateSAConnection(connString);
            myConnection.Open();

            IDbCommand myCommand = dbFactory.CreateCommand();
            myCommand.Connection = myConnection;

            IDbDataAdapter mapper = dbFactory.CreateDataAdapter();
            try
            {
                myCommand.CommandText = procName;
                myCommand.CommandType = CommandType.StoredProcedure;

                for (int i = 0; i < paraList.Count; i++)
                {
                    myCommand.Parameters.Add(paraList[i]);
                }

                mapper.SelectCommand = myCommand;
                // The connection is already open, so Fill leaves it open for the finally block to
                // close.
                mapper.Fill(returnValue);
            }
            catch
            {
                throw;
            }
            finally
            {
                myCommand.Dispose();
                myConnection.Close();
            }
            return returnValue;
        }
    }
}
