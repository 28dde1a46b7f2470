/*
 * Runs SQL text, parameterised statements and stored procedures for the application, either by
 * forwarding each call to a remote DAL service or by running it directly on a database. Most query
 * and execute methods first call CreateDAL, which reads the config file; when it returns a channel
 * factory the call goes through a WCF channel, and result sets come back as deflate-compressed XML
 * that BinaryToDs decodes. When CreateDAL returns null, the method gets provider-specific
 * connections, commands and adapters from Factory and runs locally. Local calls use the static
 * Conn set up by CreateConnection when it exists, and otherwise open their own connection.
 * TransactionSupport decides whether that connection stays open after the call. Failures are
 * appended to hourly text log files through WriteLog.
 */
using System;
using System.Data;
using System.Xml;
using System.Data.SqlClient;
using System.IO.Compression;
using System.IO;
using System.Collections;
using System.Diagnostics;
using System.Threading;
using System.Data.OleDb;
using System.ServiceModel;
using System.Transactions;
using System.Collections.Generic;
using MySql.Data.MySqlClient;
using DatabaseProvider;
namespace Pelleren.DatabaseProvider
{
    public class DbAccess
    {
        /// <summary>
        /// The config file is loaded again on every CreateConnection and CreateDAL call, so edits
        /// to it apply to the next database call without a restart.
        /// </summary>
        public readonly static string configFileName = AppDomain.CurrentDomain.BaseDirectory + "gmis.config";
        /// <summary>
        /// Connection shared by every local call that does not take its own connection string. It
        /// stays null until CreateConnection opens it, and calls made while it is null open and
        /// close a private connection instead.
        /// </summary>
        public static IDbConnection Conn=null;//数据库连接指针
        /// <summary>
        /// When true, methods that use Conn skip closing it after each call, so several calls can
        /// run on one open connection. A private connection opened because Conn was null is also
        /// left open in that case.
        /// </summary>
        public static bool TransactionSupport = false;//事务支持标识
        public static IDAL dal = null;
       /// <summary>
       /// Every member is static, and the private constructor stops anyone from creating instances.
       /// </summary>
       private DbAccess()
        {
        }

       /// <summary>
       /// 关闭数据库连接
       /// </summary>
        public static void CloseConnection()
        {
            // Close and Dispose run only when a connection exists. Calling this again after Conn
            // is already null just leaves Conn null.
            if (Conn != null)
            {
                Conn.Close();
                Conn.Dispose();
            }
            // Clearing the field makes the next CreateConnection build a fresh connection, and
            // makes later calls fall back to private connections until then.
            Conn = null;
        }

        /// <summary>
        /// 创建数据库连接
        /// </summary>
        public static void CreateConnection()
        {
            // Opens the shared connection only when the config selects local database access. In
            // service mode it returns without touching Conn, so every call is then forwarded by
            // CreateDAL.
            XmlDocument doc = new XmlDocument();
            doc.Load(DbAccess.configFileName);
            XmlNodeList list = doc.SelectNodes("configuration/appSettings/add");
            // Settings are picked by position, so the third add element under appSettings must be
            // this setting. If the file has fewer than three, the lookup throws.
            string dalservice = list[2].Attributes["value"].Value;
            // An empty value is the same test CreateDAL uses to switch to the remote service, so
            // no local connection is needed.
            if (dalservice == "")
                return;
            Factory dbCreator = Factory.GetInstance();
            IDbFactory dbfactory = dbCreator.CreateInstance();
            // The first call builds and opens the connection, and only then stores it in Conn. If
            // Open throws, Conn stays null.
            if (Conn == null)
            {
                IDbConnection conn = dbfactory.CreateConnection();
              
               conn.ConnectionString = dbfactory.GetConnectionString();
                 conn.Open();
                Conn = conn;

            }
            else
            {
                // Later calls only reopen a closed connection. Any other state is left as it is.
                if (Conn.State == ConnectionState.Closed)
                    Conn.Open();
            }
        }
        /// <summary>
        /// 序列化DataSet，并返回byte[]
        /// </summary>
        /// <param name="ds"></param>
        /// <returns></returns>
        public static byte[] DsToBinary(DataSet ds)
        {
            // Turns a DataSet into XML and then compresses it with Deflate. This is the byte
            // format BinaryToDs reads back.
            try
            {
                MemoryStream ms = new MemoryStream();
                // Writing the schema inline keeps table and column types, so BinaryToDs rebuilds
                // typed columns instead of plain strings.
                ds.WriteXml(ms, System.Data.XmlWriteMode.WriteSchema);
                byte[] bResult = ms.ToArray();
                ms.Close();
                ms.Dispose();
                ms = new MemoryStream();
                ms.Position = 0;
                // The compressed bytes go into a new MemoryStream. The first stream is already
                // closed, and its contents were copied into bResult before that.
                DeflateStream cp = new DeflateStream(ms, CompressionMode.Compress);
                cp.Write(bResult, 0, bResult.Length);
                // The DeflateStream must be closed before ms.ToArray, because closing flushes the
                // last compressed block. ToArray still works on the MemoryStream after the deflate
                // stream closes it.
                cp.Close();
                cp.Dispose();
                return ms.ToArray();
            }
            catch
            {
                // Any failure, including a null DataSet, gives null instead of an exception, so
                // callers have to check the result.
                return null;
            }
        }
        /// <summary>
        /// 反序列化DataSet
        /// </summary>
        /// <param name="bResult"></param>
        /// <returns></returns>
        public static DataSet BinaryToDs(byte[] bResult)
        {
            // Reverses DsToBinary by inflating the bytes and then reading the XML with its schema.
            // A null array fails at bResult.Length, is caught, and returns null.
            try
            {
                MemoryStream ms = new MemoryStream();
                ms.Write(bResult, 0, bResult.Length);
                ms.Position = 0;
                DeflateStream cp = new DeflateStream(ms, CompressionMode.Decompress);
                MemoryStream outs = new MemoryStream();
                // Decompresses in 128-byte chunks until Read returns 0, which means the compressed
                // data is used up. Partial reads are fine because only bytesRead bytes are copied
                // each time.
                byte[] buffers = new byte[128];
                while (true)
                {
                    int bytesRead = cp.Read(buffers, 0, buffers.Length);
                    if (bytesRead == 0)
                        break;
                    outs.Write(buffers, 0, bytesRead);
                }

                cp.Close();
                ms.Close();
                outs.Position = 0;

                DataSet ds = new DataSet();
                ds.ReadXml(outs);
                // Marks every loaded row as unchanged, so the DataSet shows no pending edits to an
                // adapter or to GetChanges.
                ds.AcceptChanges();
                return ds;
            }
            catch
            {
                // Corrupt or non-deflate input ends here with null. Service-backed queries
                // therefore return null when decoding fails.
                return null;
            }
        }
        //dataset格式化为二进制
        public static byte[] DataToByte(DataSet ds)
        {
            AppContext.SetSwitch("Switch.System.Data.AllowUnsafeSerializationFormatBinary", true);
            ds.RemotingFormat = System.Data.SerializationFormat.Binary;
            MemoryStream outStream = new MemoryStream();
            // The bytes returned are the XML text with inline schema and no compression. They
            // differ from DsToBinary output and must be read back with ByteToDataset, not
            // BinaryToDs.
            ds.WriteXml(outStream, System.Data.XmlWriteMode.WriteSchema);
            byte[] resultArray = outStream.ToArray();
            outStream.Close();
            outStream.Dispose();
            return resultArray;
        }
        //二进制dataset还原
        public static DataSet ByteToDataset(byte[] bArrayResult)
        {
            // Reads the plain XML that DataToByte writes. There is no try block, so malformed
            // input throws to the caller.
            MemoryStream ms = new MemoryStream(bArrayResult);
            DataSet data = new DataSet();
            data.ReadXml(ms);

            ms.Close();
            ms.Dispose();
            return data;
        }


        public static DataSet Query(string sql)
        {
            //调用服务，并返回DataSet
            ChannelFactory<IDAL> DalFactory = CreateDAL();
            // Service mode: the query runs remotely and the compressed result is decoded. A
            // decoding failure returns null instead of a DataSet.
            if (DalFactory != null)
            {
                IDAL _dal = DalFactory.CreateChannel();
                if (_dal != null)
                {
                    DataSet ds = BinaryToDs(_dal.Query(sql));
                    DalFactory.Close();
                    return ds;
                }

            }
            DataSet returnDs = new DataSet();
            Factory dbCreator = Factory.GetInstance();
            IDbFactory dbfactory = dbCreator.CreateInstance();
            IDbConnection conn;
            // The shared connection is reopened if it was closed and then reused. Only when no
            // shared connection exists is a private one opened with the factory's default
            // connection string.
            if (Conn != null && Conn.State == ConnectionState.Closed)
                Conn.Open();
            if (Conn != null)
                conn = Conn;
            else
            {
                conn = dbfactory.CreateConnection();
                conn.ConnectionString = dbfactory.GetConnectionString();
                conn.Open();
            }
          
            IDbCommand cmd = dbfactory.CreateCommand();
            try
            {
                cmd.Connection = conn;
                IDbDataAdapter ada = dbfactory.CreateDataAdapter();
                // Gives the command 300 seconds before it times out. The retries below reuse the
                // same command, so they keep this timeout.
                cmd.CommandTimeout = 300;
                cmd.CommandText = sql;
                ada.SelectCommand = cmd;
                ada.Fill(returnDs);


            }
            catch
            {
                //再试一次
                try
                {
                    // The first failure is not logged. After a 100 ms pause the same command and
                    // SQL run again on a new adapter, and returnDs keeps any rows filled before
                    // the failure.
                    Thread.Sleep(100);
                    cmd.Connection = conn;
                    IDbDataAdapter ada = dbfactory.CreateDataAdapter();
                    cmd.CommandText = sql;
                    ada.SelectCommand = cmd;
                    ada.Fill(returnDs);

                }
                catch (Exception ex)
                {

                    // A third attempt happens only when the second error's message matches the
                    // provider's localized text about a DataReader already open on this command.
                    // Every other error goes to the else branch.
                    if (ex.Message.Contains("已有打开的与此命令相关联的 DataReader，必须首先将它关闭"))
                    {
                        // Disposing the shared connection and setting Conn to null lets the
                        // statement run on a fresh private connection. That connection is not
                        // stored in Conn, so later calls also use private connections until
                        // CreateConnection runs again.
                        CloseConnection();
                        conn = dbfactory.CreateConnection();
                        conn.ConnectionString = dbfactory.GetConnectionString();
                        conn.Open();
                        try
                        {
                            cmd.Connection = conn;
                            IDbDataAdapter ada = dbfactory.CreateDataAdapter();
                            cmd.CommandText = sql;
                            ada.SelectCommand = cmd;
                            ada.Fill(returnDs);
                        }
                        catch (Exception retryEx)
                        {
                            WriteLog(sql, retryEx);
                            // Clear removes all rows but keeps the tables and schema. A failed
                            // query therefore returns a DataSet without rows instead of throwing.
                            returnDs.Clear();
                        }
                    }
                    else
                    {
                        WriteLog(sql, ex);
                        returnDs.Clear();
                    }
                }
            }
            finally
            {


                // Whichever connection was used last is closed here unless TransactionSupport is
                // set. In the third-attempt case that is the fresh private connection.
                if (!TransactionSupport)
                    conn.Close();
                cmd.Dispose();
            }
            return returnDs;
        }

        /// <summary>
        /// Runs a query against an explicit connection string and never uses Conn. Locally,
        /// failures are logged and return a DataSet without rows instead of throwing.
        /// </summary>
        public static DataSet Query(string sql, string connectionString)
        {

            //调用服务，并返回DataSet
            ChannelFactory<IDAL> DalFactory = CreateDAL();
            if (DalFactory != null)
            {
                IDAL _dal = DalFactory.CreateChannel();
                if (_dal != null)
                {
                    DataSet ds = BinaryToDs(_dal.QueryWithConn(sql, connectionString));
                    DalFactory.Close();
                    return ds;
                }

            }
            DataSet ds1 = new DataSet();
            Factory dbCreator = Factory.GetInstance();
            IDbFactory dbfactory = dbCreator.CreateInstance();
            IDbConnection conn = dbfactory.CreateConnection();
            conn.ConnectionString = connectionString;
            conn.Open();

            IDbCommand cmd = dbfactory.CreateCommand();
            // The select runs inside its own transaction, which is committed after a successful
            // fill. The connection is always closed in finally because it belongs to this call
            // only.
            IDbTransaction trans = dbfactory.CreateTransaction(conn);

            cmd.Connection = conn;
            cmd.Transaction = trans;
            IDbDataAdapter ada = dbfactory.CreateDataAdapter();
            try
            {


                cmd.CommandText = sql;
                ada.SelectCommand = cmd;
                ada.Fill(ds1);
                trans.Commit();
            }
            catch (Exception ex)
            {
                WriteLog(sql, ex);
                // Rolls back and clears the rows, so the caller gets empty tables and no
                // exception.
                trans.Rollback();
                ds1.Clear();
            }
            finally
            {
                cmd.Dispose();
                conn.Close();
            }
            return ds1;
        }


        /// <summary>
        /// Copies only the name and value of each parameter into a CmdParameter for the service
        /// call. Direction, type and size are not carried over.
        /// </summary>
        public static List<CmdParameter> ConvertParameter(List<IDbDataParameter> paraList)
        {
            List<CmdParameter> slps = new List<CmdParameter>();
            for (int i = 0; i < paraList.Count; i++)
            {
                IDbDataParameter dbp = paraList[i];
                CmdParameter sp = new CmdParameter();
                sp.ParameterName = dbp.ParameterName;
                sp.Value = dbp.Value;
                slps.Add(sp);
            }
            return slps;
        }
        /// <summary>
        /// Entries that are not IDbDataParameter are skipped without an error. An ArrayList with no
        /// such entries gives an empty list.
        /// </summary>
        public static List<CmdParameter> ConvertParameter(ArrayList paraList)
        {
            List<CmdParameter> slps = new List<CmdParameter>();
            for (int i = 0; i < paraList.Count; i++)
            {
                IDbDataParameter dbp = paraList[i] as IDbDataParameter;
                if (dbp == null)
                    continue;
                CmdParameter sp = new CmdParameter();
                sp.ParameterName = dbp.ParameterName;
                sp.Value = dbp.Value;
                slps.Add(sp);
            }
            return slps;
        }
        /// <summary>
        /// Rebuilds provider parameters from service-side name and value pairs using the current
        /// factory. Direction is left to the factory's defaults.
        /// </summary>
        public static ArrayList ConvertParameter(List<CmdParameter> cps)
        {
            ArrayList paraList = new ArrayList();
            Factory dbCreator = Factory.GetInstance();
            IDbFactory dbfactory = dbCreator.CreateInstance();
            foreach (CmdParameter cp in cps)
            {
                paraList.Add(dbfactory.CreateDataParameter(cp.ParameterName, cp.Value));
            }
            return paraList;
        }

        /// <summary>
        /// Same conversion as the ArrayList overload, but the result is a typed list. ExecSP uses
        /// it to rebuild output parameters after a service call.
        /// </summary>
        public static List<IDbDataParameter> ConvertToDBParameter(List<CmdParameter> cps)
        {
            List<IDbDataParameter> paraList = new List<IDbDataParameter>();
            Factory dbCreator = Factory.GetInstance();
            IDbFactory dbfactory = dbCreator.CreateInstance();
            foreach (CmdParameter cp in cps)
            {
                paraList.Add(dbfactory.CreateDataParameter(cp.ParameterName, cp.Value));
            }
            return paraList;
        }
        /// <summary>
        /// Parameterised query. Unlike Query(sql), it does not retry, and it rethrows after logging
        /// instead of returning an empty result.
        /// </summary>
        public static DataSet Query(string sql, ArrayList paraList)
        {
            //调用服务，并返回DataSet
            ChannelFactory<IDAL> DalFactory = CreateDAL();
            if (DalFactory != null)
            {
                IDAL _dal = DalFactory.CreateChannel();
                if (_dal != null)
                {
                    DataSet ds = BinaryToDs(_dal.QueryWithPara(sql, ConvertParameter(paraList)));
                    DalFactory.Close();
                    return ds;
                }

            }
            DataSet returnDs = new DataSet();
            Factory dbCreator = Factory.GetInstance();
            IDbFactory dbfactory = dbCreator.CreateInstance();
            IDbConnection conn;
            if (Conn != null && Conn.State == ConnectionState.Closed)
                Conn.Open();
            if (Conn != null)
                conn = Conn;
            else
            {
                conn = dbfactory.CreateConnection();
                conn.ConnectionString = dbfactory.GetConnectionString();
                conn.Open();
            }

            IDbCommand cmd = dbfactory.CreateCommand();
            cmd.Connection = conn;

            IDbDataAdapter ada = dbfactory.CreateDataAdapter();
            try
            {

                cmd.CommandText = sql;
                // Every ArrayList entry is added as a command parameter as it is, so the entries
                // must be provider parameter objects from this factory.
                for (int i = 0; i < paraList.Count; i++)
                    cmd.Parameters.Add(paraList[i]);
                ada.SelectCommand = cmd;
                ada.Fill(returnDs);
            }
            catch (Exception ex)
            {
                WriteLog(sql, ex);
                returnDs.Clear();
                // Rows are cleared before rethrowing. This only matters to code that keeps a
                // reference to returnDs, because the caller gets the exception.
                throw;
            }
            finally
            {
                if (!TransactionSupport)
                    conn.Close();
                cmd.Dispose();
            }
            return returnDs;
        }
        /// <summary>
        /// Builds the log path from the current time, giving one folder per month under the base
        /// directory's log folder and one text file per hour. The month folder is created if it
        /// does not exist.
        /// </summary>
        public static string GetLogFile()
        {
            string sqlLogDir = AppDomain.CurrentDomain.BaseDirectory + "log\\" + DateTime.Now.ToString("yyyy-MM");
            if (!Directory.Exists(sqlLogDir))
                Directory.CreateDirectory(sqlLogDir);
            string logFile = sqlLogDir + "\\" + DateTime.Now.ToString("yyyyMMddHH") + ".txt";
            return logFile;

        }
        /// <summary>
        /// Runs a non-query directly. There is no service path, so it needs a reachable database
        /// even in service mode.
        /// </summary>
        public static void Execute(string sql)
        {
            Factory dbCreator = Factory.GetInstance();
            IDbFactory dbfactory = dbCreator.CreateInstance();
            IDbConnection conn;
            if (Conn != null && Conn.State == ConnectionState.Closed)
                Conn.Open();
            if (Conn != null)
                conn = Conn;
            else
            {
                conn = dbfactory.CreateConnection();

                conn.ConnectionString = dbfactory.GetConnectionString();
                conn.Open();
            }

            IDbCommand cmd = dbfactory.CreateCommand();
            cmd.Connection = conn;
            try
            {
                cmd.CommandTimeout = 300;
                cmd.CommandText = sql;
                // The affected-row count is discarded. Failures are logged and then rethrown to
                // the caller.
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                WriteLog(sql, ex);
                throw;
            }
            finally
            {
                cmd.Dispose();
                if (!TransactionSupport)
                    conn.Close();
            }
        }
        /// <summary>
        /// Returns an empty string on success and the exception message on failure, so callers test
        /// the string instead of catching an exception.
        /// </summary>
        public static string ExecuteWithException(string sql)
        {
            Factory dbCreator = Factory.GetInstance();
            IDbFactory dbfactory = dbCreator.CreateInstance();
            IDbConnection conn;
            if (Conn != null && Conn.State == ConnectionState.Closed)
                Conn.Open();
            if (Conn != null)
                conn = Conn;
            else
            {
                conn = dbfactory.CreateConnection();
                conn.ConnectionString = dbfactory.GetConnectionString();
                conn.Open();
            }

            IDbCommand cmd = dbfactory.CreateCommand();
            cmd.Connection = conn;
            try
            {

                cmd.CommandTimeout = 300;
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                WriteLog(sql, ex);
                return ex.Message;
            }
            finally
            {
                cmd.Dispose();
                if (!TransactionSupport)
                    conn.Close();
            }
            return "";
        }
        /// <summary>
        /// Runs the SQL through an adapter and reports the first cell of the first result table
        /// through ret. The return value follows ExecuteWithException(sql): empty on success, the
        /// error message on failure.
        /// </summary>
        public static string ExecuteWithException(string sql,out string ret)
        {
            ret = "";
            DataSet returnDs = new DataSet();
            Factory dbCreator = Factory.GetInstance();
            IDbFactory dbfactory = dbCreator.CreateInstance();
            IDbConnection conn;
            if (Conn != null && Conn.State == ConnectionState.Closed)
                Conn.Open();
            if (Conn != null)
                conn = Conn;
            else
            {
                conn = dbfactory.CreateConnection();
                conn.ConnectionString = dbfactory.GetConnectionString();
                conn.Open();
            }

            IDbCommand cmd = dbfactory.CreateCommand();
            cmd.Connection = conn;
            try
            {

                IDbDataAdapter ada = dbfactory.CreateDataAdapter();
                cmd.CommandTimeout = 300;
                cmd.CommandText = sql;
                ada.SelectCommand = cmd;
                ada.Fill(returnDs);
                // Each count is checked so an empty result leaves ret empty. For example, a SELECT
                // COUNT(*) that yields 5 sets ret to "5". A database NULL arrives as DBNull, which
                // is not null, and its ToString is empty, so ret is empty then too.
                if (returnDs.Tables.Count > 0 && returnDs.Tables[0].Rows.Count > 0 && returnDs.Tables[0].Columns.Count > 0
                    && returnDs.Tables[0].Rows[0][0] != null)
                    ret = returnDs.Tables[0].Rows[0][0].ToString();
                
            }
            catch (Exception ex)
            {
                WriteLog(sql, ex);
                ret = "";
                return ex.Message;
            }
            finally
            {
                cmd.Dispose();
                if (!TransactionSupport)
                    conn.Close();
            }
            return "";
        }
        /// <summary>
        /// Runs one statement against an explicit connection string. Locally it gets its own
        /// connection and transaction. Remotely it runs inside a TransactionScope.
        /// </summary>
        public  static  void Execute(string sql, string connString)
        {
            ChannelFactory<IDAL> DalFactory = CreateDAL();
            if (DalFactory != null)
            {
                IDAL _dal = DalFactory.CreateChannel();
                if (_dal != null)
                {

                    TransactionOptions tsOption = new TransactionOptions();
                    tsOption.IsolationLevel = System.Transactions.IsolationLevel.ReadUncommitted;
                    // With Required, the scope joins an ambient transaction if one exists and
                    // otherwise starts one at ReadUncommitted. Complete has to run before the
                    // using block ends, or the scope rolls back when disposed.
                    using (TransactionScope tscope = new TransactionScope(TransactionScopeOption.Required, tsOption))
                    {
                        _dal.ExecuteWithConn(sql, connString);
                        tscope.Complete();
                    }
                    DalFactory.Close();
                    return;
                }

            }
            Factory dbCreator = Factory.GetInstance();
            IDbFactory dbfactory = dbCreator.CreateInstance();
            IDbConnection conn = dbfactory.CreateConnection();
            conn.ConnectionString = connString;
            conn.Open();

            IDbCommand cmd = dbfactory.CreateCommand();
            IDbTransaction trans = dbfactory.CreateTransaction(conn);

            cmd.Connection = conn;
            cmd.Transaction = trans;
            try
            {
                cmd.CommandText = sql;
                // The statement commits only if it succeeds. On any error the transaction is
                // rolled back and the exception is rethrown after logging.
                cmd.ExecuteNonQuery();
                trans.Commit();


            }
            catch (Exception ex)
            {
                WriteLog(sql, ex);
                trans.Rollback();
                throw;

            }
            finally
            {
                cmd.Dispose();
                conn.Close();

            }

        }

        /// <summary>
        /// Appends a timestamp, the SQL and the exception message to the current hour's log file.
        /// Any failure while logging is swallowed, so logging never hides the original database
        /// error.
        /// </summary>
        public static void WriteLog(string sql, Exception e)
        {
            try
            {


                StreamWriter logWriter;
                string logFile = GetLogFile();
                if (File.Exists(logFile))
                {
                    logWriter = File.AppendText(logFile);
                }
                else
                {
                    logWriter = File.CreateText(logFile);
                }
                logWriter.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\r\nSql：" + sql);
                logWriter.WriteLine("Error：" + (e.Message + "\r\n"));
                logWriter.Close();

            }
            catch
            {
            }
        }
        /// <summary>
        /// Builds a readable call chain from the current stack for diagnostics. Frames run from the
        /// immediate caller outward, and each frame's type, method and module are prefixed to the
        /// text, so the outermost caller appears first.
        /// </summary>
        public static string GetStackTraceModelName()
        {
            string stackTraceMsg = string.Empty;
            string methodValue = string.Empty;
            try
            {
                StackTrace st = new StackTrace();
                StackFrame[] stFrames = st.GetFrames(); // 得到方法调用堆栈
                string skipMethods = "ResponseWrite,ResponseWriteError," ;  // 过滤掉的方法名称
                // The loop starts at frame 1 to skip this method's own frame.
                for (int inti = 1; inti < stFrames.Length; inti++)
                {
                    // The walk stops at the first frame without IL offset information, so frames
                    // beyond it are left out.
                    if (stFrames[inti].GetILOffset() == StackFrame.OFFSET_UNKNOWN) break;
                    methodValue = stFrames[inti].GetMethod().Name ;
                    // This is a substring test on the comma-joined list. Any method whose name
                    // appears inside that text is skipped, not only exact matches.
                    if (skipMethods.Contains(methodValue)) continue;
                    // Prepending makes the order read outer to inner. With a caller A called by B,
                    // the text becomes the B part, then " ->", then the A part, then " ->".
                    stackTraceMsg = stFrames[inti].GetMethod().ReflectedType.FullName + "." + methodValue + "() 文件名：" + stFrames[inti].GetMethod().Module + " ->" + stackTraceMsg;

                }
                st = null; stFrames = null; methodValue = null; skipMethods = null;
            }
            catch { }
            // Removes the last "->". The space before it stays, and an empty string comes back if
            // every frame was skipped or the walk failed.
            return stackTraceMsg.TrimEnd('-', '>');
        }
        /// <summary>
        /// Appends a free-text line to the same hourly log as WriteLog. There is no try block, so
        /// file errors reach the caller.
        /// </summary>
        public static void WriteInfo(string info)
        {
            StreamWriter logWriter;
            string logFile = GetLogFile();
            if (File.Exists(logFile))
            {
                logWriter = File.AppendText(logFile);
            }
            else
            {
                logWriter = File.CreateText(logFile);
            }
            logWriter.WriteLine(info);
            logWriter.Close();
            return;
        }

        /// <summary>
        /// Runs a batch of statements in array order. Remotely the batch runs under a
        /// ReadUncommitted TransactionScope. Locally no transaction is opened, so statements that
        /// ran before a failing one stay applied.
        /// </summary>
        public static void Execute(string[] sql)
        {
            ChannelFactory<IDAL> DalFactory = CreateDAL();
            if (DalFactory != null)
            {
                IDAL _dal = DalFactory.CreateChannel();
                if (_dal != null)
                {

                    TransactionOptions tsOption = new TransactionOptions();
                    tsOption.IsolationLevel = System.Transactions.IsolationLevel.ReadUncommitted;
                    using (TransactionScope tscope = new TransactionScope(TransactionScopeOption.Required, tsOption))
                    {
                        _dal.ExecuteMulti(sql);
                        tscope.Complete();
                    }
                    DalFactory.Close();
                    return;
                }

            }
            Factory dbCreator = Factory.GetInstance();
            IDbFactory dbfactory = dbCreator.CreateInstance();
            IDbConnection conn;
            if (Conn != null && Conn.State == ConnectionState.Closed)
                Conn.Open();
            if (Conn != null)
                conn = Conn;
            else
            {
                conn = dbfactory.CreateConnection();
                conn.ConnectionString = dbfactory.GetConnectionString();
                conn.Open();
            }

            IDbCommand cmd = dbfactory.CreateCommand();
            cmd.Connection = conn;


            try
            {
                for (int k = 0; k < sql.Length; k++)
                {
                    // Null or empty entries are skipped, so blank slots in the array are allowed.
                    if (string.IsNullOrEmpty(sql[k]))
                        continue;
                    cmd.CommandTimeout = 300;
                    cmd.CommandText = sql[k];
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                // CommandText still holds the statement that failed, so the log records that one
                // and not the whole batch.
                WriteLog(cmd.CommandText, ex);
                throw;
            }
            finally
            {
                cmd.Dispose();
                if (!TransactionSupport)
                    conn.Close();
            }
        }
        /// <summary>
        /// Runs a batch where paraList[k] is an ArrayList holding the parameters for sql[k]. Unlike
        /// the other service paths, the remote call here is not wrapped in a TransactionScope.
        /// </summary>
        public static void Execute(string[] sql, ArrayList paraList)
        {

            ChannelFactory<IDAL> DalFactory = CreateDAL();
            if (DalFactory != null)
            {
                IDAL _dal = DalFactory.CreateChannel();
                if (_dal != null)
                {
                    _dal.ExecuteMultiWithPara(sql, ConvertParameter(paraList));
                    DalFactory.Close();
                    return;
                }

            }
            Factory dbCreator = Factory.GetInstance();
            IDbFactory dbfactory = dbCreator.CreateInstance();
            IDbConnection conn;
            if (Conn != null && Conn.State == ConnectionState.Closed)
                Conn.Open();
            if (Conn != null)
                conn = Conn;
            else
            {
                conn = dbfactory.CreateConnection();
                conn.ConnectionString = dbfactory.GetConnectionString();
                conn.Open();
            }

            IDbCommand cmd = dbfactory.CreateCommand();
            cmd.Connection = conn;
            try
            {
                for (int k = 0; k < sql.Length; k++)
                {
                    // Parameters are cleared on every pass, so one statement's parameters never
                    // carry over to the next. This includes skipped entries.
                    cmd.Parameters.Clear();
                    // Only the empty string is skipped here. A null entry is not treated as blank
                    // the way it is in Execute(string[] sql).
                    if (sql[k] != "")
                    {
                        cmd.CommandText = sql[k];
                        // If paraList is shorter than sql, or an entry is not an ArrayList, the
                        // statement runs with no parameters. For example, 3 statements with a
                        // 2-entry paraList run the third without parameters.
                        if (paraList.Count > k)
                        {
                            ArrayList ar = paraList[k] as ArrayList;
                            for (int j = 0; ar != null && j < ar.Count; j++)
                            {

                                cmd.Parameters.Add(ar[j]);
                            }

                        }
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog(cmd.CommandText, ex);

                throw;
            }
            finally
            {
                cmd.Dispose();
                if (!TransactionSupport)
                    conn.Close();
            }
        }
        /// <summary>
        /// Same batch rules as the overload above, but against an explicit connection string and in
        /// a single local transaction. Either every non-empty statement commits together, or all
        /// are rolled back on the first error.
        /// </summary>
        public static void Execute(string[] sql, ArrayList paraList, string connectionString)
        {
            ChannelFactory<IDAL> DalFactory = CreateDAL();
            if (DalFactory != null)
            {
                IDAL _dal = DalFactory.CreateChannel();
                if (_dal != null)
                {
                    TransactionOptions tsOption = new TransactionOptions();
                    tsOption.IsolationLevel = System.Transactions.IsolationLevel.ReadUncommitted;
                    using (TransactionScope tscope = new TransactionScope(TransactionScopeOption.Required, tsOption))
                    {
                        _dal.ExecuteMultiWithParaAndConn(sql, ConvertParameter(paraList), connectionString);
                        tscope.Complete();
                    }
                    DalFactory.Close();
                    return;
                }

            }
            Factory dbCreator = Factory.GetInstance();
            IDbFactory dbfactory = dbCreator.CreateInstance();

            IDbConnection conn = dbfactory.CreateConnection();
            conn.ConnectionString = connectionString;
            conn.Open();

            IDbCommand cmd = dbfactory.CreateCommand();
            IDbTransaction trans = dbfactory.CreateTransaction(conn);
            cmd.Connection = conn;
            cmd.Transaction = trans;
            try
            {
                for (int k = 0; k < sql.Length; k++)
                {
                    cmd.Parameters.Clear();
                    if (sql[k] != "")
                    {
                        cmd.CommandText = sql[k];
                        // An index past the end of paraList, or an entry that is not an ArrayList,
                        // means no parameters for that statement.
                        ArrayList ar = paraList.Count > k ? paraList[k] as ArrayList : null;
                        for (int j = 0; ar != null && j < ar.Count; j++)
                        {

                            cmd.Parameters.Add(ar[j]);
                        }

                        cmd.ExecuteNonQuery();
                    }
                }
                // The commit runs only after the whole loop, so a failure at any statement undoes
                // the earlier ones too.
                trans.Commit();
            }
            catch (Exception ex)
            {

                WriteLog(cmd.CommandText, ex);
                trans.Rollback();
                throw;
            }
            finally
            {
                cmd.Dispose();
                conn.Close();
            }
        }
        /// <summary>
        /// Calls a stored procedure and returns output values in outparas. Locally the caller's own
        /// parameter objects get the values. Remotely outparas is replaced with new parameters
        /// rebuilt from the service's name and value pairs.
        /// </summary>
        public static void ExecSP(string procName, List<IDbDataParameter> paras, ref List<IDbDataParameter> outparas)
        {
            ChannelFactory<IDAL> DalFactory = CreateDAL();
            if (DalFactory != null)
            {
                IDAL _dal = DalFactory.CreateChannel();
                if (_dal != null)
                {
                    TransactionOptions tsOption = new TransactionOptions();
                    tsOption.IsolationLevel = System.Transactions.IsolationLevel.ReadUncommitted;
                    using (TransactionScope tscope = new TransactionScope(TransactionScopeOption.Required, tsOption))
                    {

                        try
                        {
                            // Output parameters are sent by ref as name and value pairs. The
                            // service's updated list is turned back into provider parameters, so
                            // the objects in outparas change identity.
                            List<CmdParameter> cmdRef = ConvertParameter(outparas);
                            _dal.ExecSP(procName, ConvertParameter(paras), ref cmdRef);
                            outparas = ConvertToDBParameter(cmdRef);
                        }
                        catch
                        {
                            throw;
                        }
                        tscope.Complete();
                    }
                    DalFactory.Close();
                    return;
                }

            }
            Factory dbCreator = Factory.GetInstance();
            IDbFactory dbfactory = dbCreator.CreateInstance();
            IDbConnection conn;
            if (Conn != null && Conn.State == ConnectionState.Closed)
                Conn.Open();
            if (Conn != null)
                conn = Conn;
            else
            {
                conn = dbfactory.CreateConnection();
                conn.ConnectionString = dbfactory.GetConnectionString();
                conn.Open();
            }
            IDbCommand cmd = dbfactory.CreateCommand();
            cmd.Connection = conn;
            try
            {

                cmd.CommandTimeout = 300;
                cmd.CommandText = procName;
                // StoredProcedure makes CommandText the procedure name, and the parameters are
                // bound by name.
                cmd.CommandType = CommandType.StoredProcedure;
                for (int i = 0; i < paras.Count; i++)
                {
                    cmd.Parameters.Add(paras[i]);
                }
                // The output parameters are added after the inputs. They must already have an
                // output direction, because only then does the provider write values back into
                // them.
                for (int i = 0; i < outparas.Count; i++)
                {
                    cmd.Parameters.Add(outparas[i]);
                }

                // After a successful ExecuteNonQuery the provider has filled the output parameter
                // values in place. The local path never reassigns the ref argument.
                cmd.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                WriteLog(cmd.CommandText, ex);
                throw;
            }
            finally
            {
                if (!TransactionSupport)
                    conn.Close();
                cmd.Dispose();
            }
           
        }
        /// <summary>
        /// 执行调用存储过程返回Result
        /// </summary>
        /// <param name="procName">调用存储过程名</param>
        /// <param name="paraList">调用参数列表</param>
        /// <returns></returns>
        public static DataSet ExecuteStoredProcedureResult(string procName, ArrayList paraList)
        {
            // Runs a stored procedure and returns its result sets as a DataSet. Local errors are
            // rethrown without being logged, unlike ExecSP.
            ChannelFactory<IDAL> DalFactory = CreateDAL();
            if (DalFactory != null)
            {
                IDAL _dal = DalFactory.CreateChannel();
                if (_dal != null)
                {

                    TransactionOptions tsOption = new TransactionOptions();
                    tsOption.IsolationLevel = System.Transactions.IsolationLevel.ReadUncommitted;
                    // The result is decoded and the scope completed before returning inside the
                    // using block, so the scope commits when it is disposed on the way out.
                    using (TransactionScope tscope = new TransactionScope(TransactionScopeOption.Required, tsOption))
                    {
                        DataSet ds1 = BinaryToDs(_dal.ExecuteStoredProcedureResult(procName, ConvertParameter(paraList)));
                        tscope.Complete();
                        DalFactory.Close();
                        return ds1;
                    }
                }

            }

            DataSet returnDs = new DataSet();
            Factory dbCreator = Factory.GetInstance();
            IDbFactory dbfactory = dbCreator.CreateInstance();
            IDbConnection conn;
            if (Conn != null && Conn.State == ConnectionState.Closed)
                Conn.Open();
            if (Conn != null)
                conn = Conn;
            else
            {
                conn = dbfactory.CreateConnection();
                conn.ConnectionString = dbfactory.GetConnectionString();
                conn.Open();
            }
            IDbCommand cmd = dbfactory.CreateCommand();
            cmd.Connection = conn;
            IDbDataAdapter ada = dbfactory.CreateDataAdapter();
            try
            {
                cmd.CommandText = procName;
                //设置命令类型
                cmd.CommandType = CommandType.StoredProcedure;
                // Each paraList entry is added as it is, so each one must be a provider parameter
                // object.
                for (int i = 0; i < paraList.Count; i++)
                {
                    cmd.Parameters.Add(paraList[i]);
                }
                ada.SelectCommand = cmd;
                ada.Fill(returnDs);


            }
            catch
            {
                throw;
            }
            finally
            {
                if (!TransactionSupport)
                    conn.Close();
                cmd.Dispose();
            }
            return returnDs;
        }
        /// <summary>
        /// Runs one parameterised statement. The service path wraps it in a TransactionScope, and
        /// the local path logs and rethrows on failure.
        /// </summary>
        public static void Execute(string sql, ArrayList paraList)
        {
            ChannelFactory<IDAL> DalFactory = CreateDAL();
            if (DalFactory != null)
            {
                IDAL _dal = DalFactory.CreateChannel();
                if (_dal != null)
                {

                    TransactionOptions tsOption = new TransactionOptions();
                    tsOption.IsolationLevel = System.Transactions.IsolationLevel.ReadUncommitted;
                    using (TransactionScope tscope = new TransactionScope(TransactionScopeOption.Required, tsOption))
                    {

                        _dal.ExecuteWithPara(sql, ConvertParameter(paraList));
                        tscope.Complete();
                    }

                    DalFactory.Close();
                    return;
                }

            }
            Factory dbCreator = Factory.GetInstance();
            IDbFactory dbfactory = dbCreator.CreateInstance();
            IDbConnection conn;
            if (Conn != null && Conn.State == ConnectionState.Closed)
                Conn.Open();
            if (Conn != null)
                conn = Conn;
            else
            {
                conn = dbfactory.CreateConnection();
                conn.ConnectionString = dbfactory.GetConnectionString();
                conn.Open();
            }

            IDbCommand cmd = dbfactory.CreateCommand();
            cmd.Connection = conn;

            try
            {
                cmd.CommandText = sql;

                for (int i = 0; i < paraList.Count; i++)
                    cmd.Parameters.Add(paraList[i]);

                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                WriteLog(sql, ex);
                throw;
            }
            finally
            {
                cmd.Dispose();
                if (!TransactionSupport)
                    conn.Close();
            }
        }
        /// <summary>
        /// Runs a parameterised statement on a private connection built from connString. Unlike
        /// Execute(sql, connString), no local transaction is opened.
        /// </summary>
        public static void Execute(string sql, ArrayList paraList, string connString)
        {

            ChannelFactory<IDAL> DalFactory = CreateDAL();
            if (DalFactory != null)
            {
                IDAL _dal = DalFactory.CreateChannel();
                if (_dal != null)
                {

                    TransactionOptions tsOption = new TransactionOptions();
                    tsOption.IsolationLevel = System.Transactions.IsolationLevel.ReadUncommitted;
                    using (TransactionScope tscope = new TransactionScope(TransactionScopeOption.Required, tsOption))
                    {
                        _dal.ExecuteWithParaAndConn(sql, ConvertParameter(paraList), connString);
                        tscope.Complete();
                    }
                    DalFactory.Close();
                    return;
                }

            }
            Factory dbCreator = Factory.GetInstance();
            IDbFactory dbfactory = dbCreator.CreateInstance();

            IDbConnection conn = dbfactory.CreateConnection();
            conn.ConnectionString = connString;
            conn.Open();

            IDbCommand cmd = dbfactory.CreateCommand();
            cmd.Connection = conn;

            try
            {
                cmd.CommandText = sql;

                for (int i = 0; i < paraList.Count; i++)
                    cmd.Parameters.Add(paraList[i]);

                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                WriteLog(sql, ex);
                throw;
            }
            finally
            {
                cmd.Dispose();
                conn.Close();
            }
        }
        /// <summary>
        /// Runs a statement without any local transaction. No CommandTimeout is set, so the
        /// provider's default applies instead of the 300 seconds used elsewhere, and failures are
        /// not logged.
        /// </summary>
        public static void ExecuteNonTransaction(string sql)
        {
            ChannelFactory<IDAL> DalFactory = CreateDAL();
            if (DalFactory != null)
            {
                IDAL _dal = DalFactory.CreateChannel();
                if (_dal != null)
                {

                    TransactionOptions tsOption = new TransactionOptions();
                    tsOption.IsolationLevel = System.Transactions.IsolationLevel.ReadUncommitted;
                    using (TransactionScope tscope = new TransactionScope(TransactionScopeOption.Required, tsOption))
                    {

                        _dal.ExecuteNonTransaction(sql);
                        tscope.Complete();
                    }
                    DalFactory.Close();
                    return;
                }

            }
            Factory dbCreator = Factory.GetInstance();
            IDbFactory dbfactory = dbCreator.CreateInstance();
            IDbConnection conn;
            if (Conn != null && Conn.State == ConnectionState.Closed)
                Conn.Open();
            if (Conn != null)
                conn = Conn;
            else
            {
                conn = dbfactory.CreateConnection();
                conn.ConnectionString = dbfactory.GetConnectionString();
                conn.Open();
            }

            IDbCommand cmd = dbfactory.CreateCommand();
            cmd.Connection = conn;

            try
            {
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
            }
            catch
            {

                throw;
            }
            finally
            {
                cmd.Dispose();
                if (!TransactionSupport)
                    conn.Close();
            }
        }
        /// <summary>
        /// Same as the overload above, but always on a private connection built from
        /// connectionString. That connection is closed whatever TransactionSupport is set to.
        /// </summary>
        public static void ExecuteNonTransaction(string sql,string connectionString)
        {
            ChannelFactory<IDAL> DalFactory = CreateDAL();
            if (DalFactory != null)
            {
                IDAL _dal = DalFactory.CreateChannel();
                if (_dal != null)
                {

                    TransactionOptions tsOption = new TransactionOptions();
                    tsOption.IsolationLevel = System.Transactions.IsolationLevel.ReadUncommitted;
                    using (TransactionScope tscope = new TransactionScope(TransactionScopeOption.Required, tsOption))
                    {

                        _dal.ExecuteNonTransactionWithConn(sql, connectionString);
                        tscope.Complete();
                    }
                    DalFactory.Close();
                    return;
                }

            }
            Factory dbCreator = Factory.GetInstance();
            IDbFactory dbfactory = dbCreator.CreateInstance();
    
                 IDbConnection conn = dbfactory.CreateConnection();
                conn.ConnectionString = connectionString;
                conn.Open();
         

            IDbCommand cmd = dbfactory.CreateCommand();
            cmd.Connection = conn;

            try
            {
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
            }
            catch
            {

                throw;
            }
            finally
            {
                cmd.Dispose();
                 conn.Close();
            }
        }

        /// <summary>
        /// 包括事务，不包括存储过程
        /// </summary>
        /// <param name="sql"></param>
        public static void ExecuteWithMaster(string sql)
        {
            // Runs a statement on the connection returned by the factory's master connection
            // string, for work outside the application database. Errors are rethrown without being
            // logged.
            ChannelFactory<IDAL> DalFactory = CreateDAL();
            if (DalFactory != null)
            {
                IDAL _dal = DalFactory.CreateChannel();
                if (_dal != null)
                {

                    TransactionOptions tsOption = new TransactionOptions();
                    tsOption.IsolationLevel = System.Transactions.IsolationLevel.ReadUncommitted;
                    using (TransactionScope tscope = new TransactionScope(TransactionScopeOption.Required, tsOption))
                    {

                        _dal.ExecuteWithMaster(sql);
                        tscope.Complete();
                    }
                    DalFactory.Close();
                    return;
                }

            }
            Factory dbCreator = Factory.GetInstance();
            IDbFactory dbfactory = dbCreator.CreateInstance();

            IDbConnection conn = dbfactory.CreateConnection();
            // Always a private connection that is closed in finally. Conn and TransactionSupport
            // play no part here.
            conn.ConnectionString = dbfactory.GetMasterConnectionString();

            conn.Open();

            IDbCommand cmd = dbfactory.CreateCommand();
            cmd.Connection = conn;
            try
            {
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
            }
            catch
            {

                throw;
            }
            finally
            {
                cmd.Dispose();
                conn.Close();
            }
        }
        /// <summary>
        /// Runs a query through the master connection string. A failure clears the rows and
        /// rethrows instead of returning an empty result.
        /// </summary>
        public static DataSet QueryWithMaster(string sql)
        {
            //调用服务，并返回DataSet
            ChannelFactory<IDAL> DalFactory = CreateDAL();
            if (DalFactory != null)
            {
                IDAL _dal = DalFactory.CreateChannel();
                if (_dal != null)
                {
                    DataSet ds = BinaryToDs(_dal.QueryWithMaster(sql));
                    DalFactory.Close();
                    return ds;
                }

            }

            DataSet returnDs = new DataSet();
            Factory dbCreator = Factory.GetInstance();
            IDbFactory dbfactory = dbCreator.CreateInstance();

            IDbConnection conn = dbfactory.CreateConnection();
            conn.ConnectionString = dbfactory.GetMasterConnectionString();
            conn.Open();


            IDbCommand cmd = dbfactory.CreateCommand();
            cmd.Connection = conn;
            IDbDataAdapter ada = dbfactory.CreateDataAdapter();
            try
            {
                cmd.CommandText = sql;
                ada.SelectCommand = cmd;
                ada.Fill(returnDs);

            }
            catch
            {
                returnDs.Clear();
                throw;
            }
            finally
            {
                cmd.Dispose();
                conn.Close();
            }
            return returnDs;
        }

        //创建数据库
        public static bool CreateNewDatabase(string strServerName, string strUserID, string strPassword, string databaseName, string fileName)
        {
            // Connects with a master connection string built from the given server and
            // credentials, creates the database, and then restores it from a backup file. It
            // returns true on success and otherwise throws, so it never returns false.
            Factory dbCreator = Factory.GetInstance();
            IDbFactory dbfactory = dbCreator.CreateInstance();

            IDbConnection conn = dbfactory.CreateConnection();
            conn.ConnectionString = dbfactory.GetMasterConnectionString(strServerName, strUserID, strPassword);

            conn.Open();
            IDbCommand cmd = dbfactory.CreateCommand();
            cmd.Connection = conn;
            try
            {
                // The name is wrapped in brackets, and any closing bracket inside it is doubled,
                // so "a]b" becomes "[a]]b]". A null name becomes an empty bracketed name.
                string quotedName = "[" + (databaseName ?? "").Replace("]", "]]") + "]";
                cmd.CommandText = "create database " + quotedName;
                cmd.ExecuteNonQuery();
                // Single quotes in the backup path are doubled inside the string literal, so "x'y"
                // becomes 'x''y'. WITH REPLACE lets the restore overwrite the database that was
                // just created.
                cmd.CommandText = "restore database " + quotedName + @" from disk='" + (fileName ?? "").Replace("'", "''") + "' with replace ";
                cmd.ExecuteNonQuery();
                return true;
            }
            catch
            {
                throw;
            }
            finally
            {
                cmd.Dispose();
                conn.Close();
            }

        }
        /// <summary>
        /// Asks the current factory to build a connection string from the given parts. The format
        /// depends on which factory is configured.
        /// </summary>
        public static string GetConnectionString(string strServerName, string strUserID, string strPassword, string databaseName)
        {
            Factory dbCreator = Factory.GetInstance();
            IDbFactory dbfactory = dbCreator.CreateInstance();
            return dbfactory.GetConnectionString(strServerName, strUserID, strPassword, databaseName);

        }

        /// <summary>
        /// Returns the factory's master connection string, the same one ExecuteWithMaster and
        /// QueryWithMaster connect with.
        /// </summary>
        public static string GetMasterConnectionString()
        {
            Factory dbCreator = Factory.GetInstance();
            IDbFactory dbfactory = dbCreator.CreateInstance();

            return dbfactory.GetMasterConnectionString();
        }
        /// <summary>
        /// Returns the factory's default connection string, the one local calls use when Conn is
        /// null.
        /// </summary>
        public static string GetConnectionString()
        {
            Factory dbCreator = Factory.GetInstance();
            IDbFactory dbfactory = dbCreator.CreateInstance();

            return dbfactory.GetConnectionString();
        }
        /// <summary>
        /// Decides how each call runs. It returns a new service channel factory when the third
        /// setting is empty and null otherwise. Callers that get a factory must Close it, which the
        /// methods above do after each call.
        /// </summary>
        public static ChannelFactory<IDAL> CreateDAL()
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(DbAccess.configFileName);
            XmlNodeList list = doc.SelectNodes("configuration/appSettings/add");
            // The second add element supplies the service host, which is used as the host part of
            // the endpoint address.
            string dalserviceip = list[1].Attributes["value"].Value;
            string dalservice = list[2].Attributes["value"].Value;
            if (dalservice == "")
            {
                WSHttpBinding wsHttpBinding = new WSHttpBinding();
                // Transaction flow is off, so an ambient TransactionScope around a call is not
                // sent to the service.
                wsHttpBinding.TransactionFlow = false;
                // Message size and reader quotas are raised to their maximum so large compressed
                // result sets and long SQL strings fit in one message. The 10-minute send timeout
                // covers slow queries.
                wsHttpBinding.MaxReceivedMessageSize = int.MaxValue;
                wsHttpBinding.SendTimeout = TimeSpan.FromMinutes(10);
                wsHttpBinding.ReaderQuotas.MaxArrayLength = int.MaxValue;
                wsHttpBinding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
                wsHttpBinding.ReaderQuotas.MaxDepth = 32000;
                wsHttpBinding.Security.Mode = SecurityMode.None;


                // The endpoint is an HTTP address made from the configured host and a fixed
                // service path. With security mode None, messages go without WS-Security.
                EndpointAddress ea = new EndpointAddress("http://" + dalserviceip + "/DALService/DAL.svc");


                // A new factory is built on every call and is not cached. This pairs with each
                // caller closing its factory after one use.
                ChannelFactory<IDAL> dalService = new ChannelFactory<IDAL>(wsHttpBinding, ea);
                return dalService;
            }
            else
                return null;
        }
    }
}
