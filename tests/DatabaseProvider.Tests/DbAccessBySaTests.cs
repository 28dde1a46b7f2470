/*
 * Tests DbAccessBySa, which takes its own server, user and password, using the gmis_sa login. Both
 * tests share one instance per test. They check that queries, batches and stored procedures run
 * under that login, and that a failing batch leaves no rows.
 */
using System;
using System.Collections;
using MySql.Data.MySqlClient;
using Pelleren.DatabaseProvider;
using Xunit;

namespace DatabaseProvider.Tests
{
    public class DbAccessBySaTests
    {
        // The second login that tests/run.sh makes
        readonly DbAccessBySa sa = new DbAccessBySa("127.0.0.1", "gmis_sa", "gmis_sa_pwd");

        int Count()
        {
            return Convert.ToInt32(sa.Query("SELECT COUNT(*) FROM sa_test").Tables[0].Rows[0][0]);
        }

        [Fact]
        public void CallsRunAsTheGivenLogin()
        {
            // CURRENT_USER() reports the account the server matched, as user@host, where % is the
            // any-host account. This proves the call used gmis_sa.
            Assert.Equal("gmis_sa@%", sa.Query("SELECT CURRENT_USER()").Tables[0].Rows[0][0]);
            sa.Execute("CREATE TABLE IF NOT EXISTS sa_test (id INT PRIMARY KEY)");
            sa.Execute("DELETE FROM sa_test");
            sa.Execute(new[] { "INSERT INTO sa_test VALUES (1)", "INSERT INTO sa_test VALUES (2)" });
            sa.Execute("DROP PROCEDURE IF EXISTS sp_sa_delete");
            sa.Execute("CREATE PROCEDURE sp_sa_delete(IN n INT) BEGIN DELETE FROM sa_test WHERE id = n; END");
            // The procedure deletes exactly one row, so the expected 1 means
            // ExecuteStoredProcedure returns the affected-row count.
            Assert.Equal(1, sa.ExecuteStoredProcedure("sp_sa_delete", new ArrayList { new MySqlParameter("@n", 2) }));
            sa.Execute("DROP PROCEDURE IF EXISTS sp_sa_list");
            sa.Execute("CREATE PROCEDURE sp_sa_list() BEGIN SELECT id FROM sa_test; END");
            Assert.Single(sa.ExecuteStoredProcedureResult("sp_sa_list", new ArrayList()).Tables[0].Rows);
        }

        [Fact]
        public void ABatchIsAllOrNothing()
        {
            sa.Execute("CREATE TABLE IF NOT EXISTS sa_test (id INT PRIMARY KEY)");
            sa.Execute("DELETE FROM sa_test");
            // Both inserts use id 3, so the second breaks the primary key. A count of 0 afterwards
            // shows the first insert was undone with it.
            Assert.ThrowsAny<Exception>(() => sa.Execute(new[] { "INSERT INTO sa_test VALUES (3)", "INSERT INTO sa_test VALUES (3)" }));
            Assert.Equal(0, Count());
        }
    }
}
