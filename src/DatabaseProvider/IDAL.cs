/*
 * Declares the WCF contract for running SQL on a remote service. Operations that read data return
 * the result as a byte array. Operations that write return nothing, and parameters travel as
 * CmdParameter lists.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace DatabaseProvider
{
    /// <summary>
    /// Contract of the remote DAL service that DbAccess calls when gmis.config names no database.
    /// Result sets travel as DbAccess.DsToBinary bytes, parameters as CmdParameter.
    /// </summary>
    [ServiceContract]
    public interface IDAL
    {
        /// <summary>
        /// No Namespace or Action is set, so WCF gives each operation the action tempuri
        /// IDAL/&lt;method name&gt;. Renaming a method therefore changes what goes over the wire.
        /// </summary>
        [OperationContract]
        byte[] Query(string sql);
        [OperationContract]
        byte[] QueryWithConn(string sql, string connectionString);
        [OperationContract]
        byte[] QueryWithPara(string sql, List<CmdParameter> paraList);
        [OperationContract]
        void ExecuteWithConn(string sql, string connString);
        [OperationContract]
        void ExecuteMulti(string[] sql);
        [OperationContract]
        void ExecuteMultiWithPara(string[] sql, List<CmdParameter> paraList);
        [OperationContract]
        void ExecuteMultiWithParaAndConn(string[] sql, List<CmdParameter> paraList, string connectionString);
        /// <summary>
        /// outparas is a ref parameter, so WCF sends its value to the service and takes the
        /// service's changed list back in the reply.
        /// </summary>
        [OperationContract]
        void ExecSP(string procName, List<CmdParameter> paras, ref List<CmdParameter> outparas);
        [OperationContract]
        byte[] ExecuteStoredProcedureResult(string procName, List<CmdParameter> paraList);
        [OperationContract]
        void ExecuteWithPara(string sql, List<CmdParameter> paraList);
        [OperationContract]
        void ExecuteWithParaAndConn(string sql, List<CmdParameter> paraList, string connString);
        [OperationContract]
        void ExecuteNonTransaction(string sql);
        [OperationContract]
        void ExecuteNonTransactionWithConn(string sql, string connectionString);
        [OperationContract]
        void ExecuteWithMaster(string sql);
        [OperationContract]
        byte[] QueryWithMaster(string sql);
    }
}
