/*
 * Tests how DbAccess handles connections against a MySQL server. It covers the shared connection
 * that CreateConnection opens, the TransactionSupport switch, calls given their own connection
 * string, and calls on the master database. TransactionSupport and the shared Conn are static.
 * Each test that changes them therefore resets them in a finally block, so the next test starts
 * from the default.
 */
using System;
using System.Collections;
using System.Data;
using System.Threading;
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
                // COUNT(*) on shared_tmp works only on the connection that created the table. A
                // failed query gives no tables, as QueryTests shows, so a single table proves the
                // two calls shared the connection.
                Assert.Single(DbAccess.Query("SELECT COUNT(*) FROM shared_tmp").Tables);
                // With TransactionSupport on, the shared connection is expected to stay open after
                // each call.
                Assert.Equal(ConnectionState.Open, DbAccess.Conn.State);
            }
            finally
            {
                // The reset comes before CloseConnection. CloseConnection is expected to leave
                // Conn null, which is checked after the block.
                DbAccess.TransactionSupport = false;
                DbAccess.CloseConnection();
            }
            Assert.Null(DbAccess.Conn);
        }

        [Fact]
        public void WithoutTransactionSupportTheSharedConnectionIsOpenedAgain()
        {
            try
            {
                DbAccess.CreateConnection();
                // Each call closes it when it is done; the next call must open it again.
                DbAccess.Execute("SELECT 1");
                DbAccess.Execute("SELECT 1");
                // This is a third reuse, through the parameterised Query overload, which also has
                // to reopen the connection.
                Assert.Single(DbAccess.Query("SELECT 1", new ArrayList()).Tables);
            }
            finally
            {
                DbAccess.CloseConnection();
            }
        }

        [Fact]
        public void CallsOnAnotherConnectionCloseItUnderTransactionSupport()
        {
            // conn_ids collects the server-side CONNECTION_ID of each of the four calls below.
            DbAccess.Execute("CREATE TABLE IF NOT EXISTS conn_ids (id BIGINT)");
            DbAccess.Execute("DELETE FROM conn_ids");
            // With Pooling=false, closing a connection ends its server session. With pooling, the
            // driver would keep the session alive and the process-list count would never reach
            // zero.
            string conn = DbAccess.GetConnectionString() + ";Pooling=false";
            const string insert = "INSERT INTO conn_ids SELECT CONNECTION_ID()";
            DbAccess.TransactionSupport = true;
            try
            {
                DbAccess.Query(insert, conn);
                DbAccess.Execute(insert, conn);
                DbAccess.Execute(insert, new ArrayList(), conn);
                // The batch overload takes one inner ArrayList of parameters per statement; here
                // that list is empty.
                DbAccess.Execute(new[] { insert }, new ArrayList { new ArrayList() }, conn);
            }
            finally
            {
                DbAccess.TransactionSupport = false;
            }
            // A closed connection leaves the server's process list (soon after its quit arrives).
            string open = "SELECT COUNT(*) FROM information_schema.PROCESSLIST WHERE ID IN (SELECT id FROM conn_ids)";
            // Starting at the number of inserts makes the loop run at least once. It then polls up
            // to 50 times, 100 ms apart, so it waits about five seconds at most.
            int left = 4;
            for (int i = 0; i < 50 && left > 0; i++, Thread.Sleep(100))
                left = Convert.ToInt32(DbAccess.Query(open).Tables[0].Rows[0][0]);
            Assert.Equal(0, left);
        }

        [Fact]
        public void ServerLevelWorkRunsOnTheMasterDatabase()
        {
            Assert.Equal("gmis", new MySqlConnectionStringBuilder(DbAccess.GetConnectionString()).Database);
            MySqlConnectionStringBuilder other = new MySqlConnectionStringBuilder(DbAccess.GetConnectionString("otherhost", "u", "p", "otherdb"));
            Assert.Equal(("otherhost", "u", "otherdb"), (other.Server, other.UserID, other.Database));
            Assert.Equal("mysql", new MySqlConnectionStringBuilder(DbAccess.GetMasterConnectionString()).Database);

            // Dropping first lets the test rerun after a run that stopped before the final DROP.
            DbAccess.ExecuteWithMaster("DROP DATABASE IF EXISTS gmis_created");
            DbAccess.ExecuteWithMaster("CREATE DATABASE gmis_created");
            // SELECT DATABASE() shows that the master call actually connected to the mysql schema.
            Assert.Equal("mysql", DbAccess.QueryWithMaster("SELECT DATABASE()").Tables[0].Rows[0][0]);
            Assert.Single(DbAccess.QueryWithMaster("SHOW DATABASES LIKE 'gmis_created'").Tables[0].Rows);
            DbAccess.ExecuteWithMaster("DROP DATABASE gmis_created");
        }
    }
}
