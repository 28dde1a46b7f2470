/*
 * Exercises the DbAccess stored-procedure helpers directly against the database. ExecSP fills a
 * caller-supplied output list by reference, and ExecuteStoredProcedureResult returns each SELECT
 * as its own table. CreateDouble is shared with the remote test so both run against one procedure
 * definition.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;
using Pelleren.DatabaseProvider;
using Xunit;

namespace DatabaseProvider.Tests
{
    public class StoredProcedureTests
    {
        /// <summary>
        /// sp_double(n, OUT twice), which the remote test calls too
        /// </summary>
        internal static void CreateDouble()
        {
            // Dropping first lets the test rerun and replaces any older definition.
            DbAccess.Execute("DROP PROCEDURE IF EXISTS sp_double");
            DbAccess.Execute("CREATE PROCEDURE sp_double(IN n INT, OUT twice INT) BEGIN SET twice = n * 2; END");
        }

        [Fact]
        public void ProceduresFillOutputParametersAndResultSets()
        {
            CreateDouble();
            List<IDbDataParameter> outs = new List<IDbDataParameter> { new MySqlParameter("@twice", MySqlDbType.Int32) { Direction = ParameterDirection.Output } };
            DbAccess.ExecSP("sp_double", new List<IDbDataParameter> { new MySqlParameter("@n", 21) }, ref outs);
            // 21 doubled gives 42, read back from the list passed by ref.
            Assert.Equal(42, outs[0].Value);

            DbAccess.Execute("DROP PROCEDURE IF EXISTS sp_two_sets");
            DbAccess.Execute("CREATE PROCEDURE sp_two_sets(IN n INT) BEGIN SELECT n; SELECT n + 1; END");
            DataSet ds = DbAccess.ExecuteStoredProcedureResult("sp_two_sets", new ArrayList { new MySqlParameter("@n", 1) });
            Assert.Equal(2, ds.Tables.Count);
            // The second SELECT with n = 1 yields 2, which the test expects as an Int64.
            Assert.Equal(2L, ds.Tables[1].Rows[0][0]);
        }
    }
}
