/*
 * Tests DbAccess's write calls on exec_test. xUnit builds a new instance for each test, so the
 * constructor empties the table before every test. The tests cover each Execute overload, a batch
 * with fewer parameter lists than statements, rollback of a failing statement, and errors that
 * come back as text.
 */
using System;
using System.Collections;
using MySql.Data.MySqlClient;
using Pelleren.DatabaseProvider;
using Xunit;

namespace DatabaseProvider.Tests
{
    public class ExecuteTests
    {
        public ExecuteTests()
        {
            DbAccess.Execute("CREATE TABLE IF NOT EXISTS exec_test (id INT PRIMARY KEY, name VARCHAR(20))");
            DbAccess.Execute("DELETE FROM exec_test");
        }

        static int Count()
        {
            return Convert.ToInt32(DbAccess.Query("SELECT COUNT(*) FROM exec_test").Tables[0].Rows[0][0]);
        }

        static ArrayList Id(int id)
        {
            return new ArrayList { new MySqlParameter("@id", id) };
        }

        [Fact]
        public void EveryExecuteOverloadWrites()
        {
            string conn = DbAccess.GetConnectionString();
            DbAccess.Execute("INSERT INTO exec_test VALUES (1, 'a')");
            DbAccess.Execute("INSERT INTO exec_test VALUES (@id, 'b')", Id(2));
            DbAccess.Execute("INSERT INTO exec_test VALUES (3, 'c')", conn);
            DbAccess.Execute("INSERT INTO exec_test VALUES (@id, 'd')", Id(4), conn);
            // An empty statement sits between two inserts, and the test still expects both rows, 5
            // and 6.
            DbAccess.Execute(new[] { "INSERT INTO exec_test VALUES (5, 'e')", "", "INSERT INTO exec_test VALUES (6, 'f')" });
            // Parameter lists pair with statements by position, so the first @id is 7 and the
            // second is 8.
            DbAccess.Execute(new[] { "INSERT INTO exec_test VALUES (@id, 'g')", "INSERT INTO exec_test VALUES (@id, 'h')" }, new ArrayList { Id(7), Id(8) });
            DbAccess.Execute(new[] { "INSERT INTO exec_test VALUES (@id, 'i')" }, new ArrayList { Id(9) }, conn);
            DbAccess.ExecuteNonTransaction("INSERT INTO exec_test VALUES (10, 'j')");
            DbAccess.ExecuteNonTransaction("INSERT INTO exec_test VALUES (11, 'k')", conn);
            // Nine calls insert ids 1 to 11, since two of the calls are batches of two rows.
            Assert.Equal(11, Count());
            // An empty string is the expected result on success. The out overload also returns the
            // selected value, here 'z' from the update just made.
            Assert.Equal("", DbAccess.ExecuteWithException("UPDATE exec_test SET name = 'z' WHERE id = 1"));
            Assert.Equal("", DbAccess.ExecuteWithException("SELECT name FROM exec_test WHERE id = 1", out string ret));
            Assert.Equal("z", ret);
        }

        [Fact]
        public void StatementsPastTheParameterListRunWithoutParameters()
        {
            // There are two statements but only one parameter list. The second statement has no
            // @id and is expected to run with no parameters.
            DbAccess.Execute(new[] { "INSERT INTO exec_test VALUES (@id, 'a')", "INSERT INTO exec_test VALUES (2, 'b')" }, new ArrayList { Id(1) }, DbAccess.GetConnectionString());
            Assert.Equal(2, Count());
        }

        [Fact]
        public void FailuresRollBackOrComeBackAsText()
        {
            // The first insert runs, the second fails: the transaction takes both back.
            Assert.ThrowsAny<Exception>(() => DbAccess.Execute("INSERT INTO exec_test VALUES (1, 'a'); INSERT INTO exec_test VALUES (1, 'b')", DbAccess.GetConnectionString()));
            Assert.Equal(0, Count());
            // With no exception thrown, the server's error text comes back as the result. MySQL's
            // message for a missing table contains "doesn't exist".
            Assert.Contains("doesn't exist", DbAccess.ExecuteWithException("UPDATE no_such_exec_table SET id = 1"));
        }
    }
}
