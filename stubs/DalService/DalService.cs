// Part of the stand-in DAL service (see Program.cs): each IDAL operation run through DbAccess in
// direct mode.
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DatabaseProvider;
using Pelleren.DatabaseProvider;

public class DalService : IDAL
{
    public byte[] Query(string sql)
    {
        return DbAccess.DsToBinary(DbAccess.Query(sql));
    }

    public byte[] QueryWithConn(string sql, string connectionString)
    {
        return DbAccess.DsToBinary(DbAccess.Query(sql, connectionString));
    }

    public byte[] QueryWithPara(string sql, List<CmdParameter> paraList)
    {
        return DbAccess.DsToBinary(DbAccess.Query(sql, DbAccess.ConvertParameter(paraList)));
    }

    public void ExecuteWithConn(string sql, string connString)
    {
        DbAccess.Execute(sql, connString);
    }

    public void ExecuteMulti(string[] sql)
    {
        DbAccess.Execute(sql);
    }

    public void ExecuteMultiWithPara(string[] sql, List<CmdParameter> paraList)
    {
        DbAccess.Execute(sql, EachStatement(sql, paraList));
    }

    public void ExecuteMultiWithParaAndConn(string[] sql, List<CmdParameter> paraList, string connectionString)
    {
        DbAccess.Execute(sql, EachStatement(sql, paraList), connectionString);
    }

    /// <summary>
    /// The client sends one flat list for the whole batch; every statement gets it.
    /// </summary>
    private static ArrayList EachStatement(string[] sql, List<CmdParameter> paraList)
    {
        return new ArrayList(Enumerable.Repeat(DbAccess.ConvertParameter(paraList), sql.Length).ToList());
    }

    public void ExecSP(string procName, List<CmdParameter> paras, ref List<CmdParameter> outparas)
    {
        List<IDbDataParameter> outs = DbAccess.ConvertToDBParameter(outparas);
        foreach (IDbDataParameter p in outs)
            p.Direction = ParameterDirection.Output;
        DbAccess.ExecSP(procName, DbAccess.ConvertToDBParameter(paras), ref outs);
        outparas = DbAccess.ConvertParameter(outs);
    }

    public byte[] ExecuteStoredProcedureResult(string procName, List<CmdParameter> paraList)
    {
        return DbAccess.DsToBinary(DbAccess.ExecuteStoredProcedureResult(procName, DbAccess.ConvertParameter(paraList)));
    }

    public void ExecuteWithPara(string sql, List<CmdParameter> paraList)
    {
        DbAccess.Execute(sql, DbAccess.ConvertParameter(paraList));
    }

    public void ExecuteWithParaAndConn(string sql, List<CmdParameter> paraList, string connString)
    {
        DbAccess.Execute(sql, DbAccess.ConvertParameter(paraList), connString);
    }

    public void ExecuteNonTransaction(string sql)
    {
        DbAccess.ExecuteNonTransaction(sql);
    }

    public void ExecuteNonTransactionWithConn(string sql, string connectionString)
    {
        DbAccess.ExecuteNonTransaction(sql, connectionString);
    }

    public void ExecuteWithMaster(string sql)
    {
        DbAccess.ExecuteWithMaster(sql);
    }

    public byte[] QueryWithMaster(string sql)
    {
        return DbAccess.DsToBinary(DbAccess.QueryWithMaster(sql));
    }
}
