/*
 * Checks that a DataSet survives both serialization pairs in DbAccess. It also checks that
 * parameters convert between provider types and CmdParameter in both directions.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;
using Pelleren.DatabaseProvider;
using Xunit;

namespace DatabaseProvider.Tests
{
    public class TransportTests
    {
        [Fact]
        public void DataSetsAndParametersSurviveTheRoundTrip()
        {
            DataSet ds = new DataSet();
            ds.Tables.Add("t").Columns.Add("name");
            ds.Tables[0].Rows.Add("x");
            // Each pair is tested only as a round trip, so the encoded form itself is not checked.
            Assert.Equal("x", DbAccess.BinaryToDs(DbAccess.DsToBinary(ds)).Tables[0].Rows[0][0]);
            Assert.Equal("x", DbAccess.ByteToDataset(DbAccess.DataToByte(ds)).Tables[0].Rows[0][0]);

            // Items that are not parameters are left out.
            List<CmdParameter> cps = DbAccess.ConvertParameter(new ArrayList { new MySqlParameter("@a", 1), "not a parameter" });
            // Comparing tuples checks name and value together; the value is boxed to match the
            // object-typed Value.
            Assert.Equal(("@a", (object)1), (cps[0].ParameterName, cps[0].Value));
            List<IDbDataParameter> dbps = DbAccess.ConvertToDBParameter(cps);
            Assert.IsType<MySqlParameter>(dbps[0]);
            Assert.Equal(1, DbAccess.ConvertParameter(dbps)[0].Value);
            // Converting CmdParameter items back gives objects that can be cast to MySqlParameter.
            Assert.Equal("@a", ((MySqlParameter)DbAccess.ConvertParameter(cps)[0]).ParameterName);
        }
    }
}
