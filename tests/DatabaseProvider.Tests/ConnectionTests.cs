using System.Data;
using MySql.Data.MySqlClient;
using Pelleren.DatabaseProvider;
using Xunit;

namespace DatabaseProvider.Tests
{
    public class ConnectionTests
    {
        [Fact]
        public void CreateConnectionOpensOneSharedConnection()
        {
            DbAccess.TransactionSupport = true;
            try
            {
                DbAccess.CreateConnection();
                Assert.Equal(ConnectionState.Open, DbAccess.Conn.State);
                // A temporary table is seen only on the connection that made it.
                DbAccess.Execute("CREATE TEMPORARY TABLE shared_tmp (id INT)");
                Assert.Single(DbAccess.Query("SELECT COUNT(*) FROM shared_tmp").Tables);
                Assert.Equal(ConnectionState.Open, DbAccess.Conn.State);
            }
            finally
            {
                DbAccess.TransactionSupport = false;
                DbAccess.CloseConnection();
            }
            Assert.Null(DbAccess.Conn);
        }

        [Fact]
        public void ServerLevelWorkRunsOnTheMasterDatabase()
        {
            Assert.Equal("gmis", new MySqlConnectionStringBuilder(DbAccess.GetConnectionString()).Database);
            MySqlConnectionStringBuilder other = new MySqlConnectionStringBuilder(DbAccess.GetConnectionString("otherhost", "u", "p", "otherdb"));
            Assert.Equal(("otherhost", "u", "otherdb"), (other.Server, other.UserID, other.Database));
            Assert.Equal("mysql", new MySqlConnectionStringBuilder(DbAccess.GetMasterConnectionString()).Database);

            DbAccess.ExecuteWithMaster("DROP DATABASE IF EXISTS gmis_created");
            DbAccess.ExecuteWithMaster("CREATE DATABASE gmis_created");
            Assert.Equal("mysql", DbAccess.QueryWithMaster("SELECT DATABASE()").Tables[0].Rows[0][0]);
            Assert.Single(DbAccess.QueryWithMaster("SHOW DATABASES LIKE 'gmis_created'").Tables[0].Rows);
            DbAccess.ExecuteWithMaster("DROP DATABASE gmis_created");
        }
    }
}
