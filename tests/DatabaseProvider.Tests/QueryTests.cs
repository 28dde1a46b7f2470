/*
 * Tests DbAccess.Query on query_test, which the constructor refills with rows 1 and 2 before each
 * test. It covers the plain, parameterised and connection-string overloads. It also checks that
 * bad SQL is logged and gives an empty DataSet through the plain overload.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;
using MySql.Data.MySqlClient;
using Pelleren.DatabaseProvider;
using Xunit;

namespace DatabaseProvider.Tests
{
    public class QueryTests
    {
        public QueryTests()
        {
            DbAccess.Execute("CREATE TABLE IF NOT EXISTS query_test (id INT PRIMARY KEY, name VARCHAR(20))");
            DbAccess.Execute("DELETE FROM query_test");
            DbAccess.Execute("INSERT INTO query_test VALUES (1, 'one'), (2, 'two')");
        }

        [Fact]
        public void QueryFillsADataSet()
        {
            DataSet ds = DbAccess.Query("SELECT name FROM query_test ORDER BY id");
            Assert.Equal(new object[] { "one", "two" }, ds.Tables[0].Rows.Cast<DataRow>().Select(r => r[0]));
            ArrayList paras = new ArrayList { new MySqlParameter("@id", 2) };
            Assert.Equal("two", DbAccess.Query("SELECT name FROM query_test WHERE id = @id", paras).Tables[0].Rows[0][0]);
            Assert.Equal(2, DbAccess.Query("SELECT * FROM query_test", DbAccess.GetConnectionString()).Tables[0].Rows.Count);
        }

        [Fact]
        public void BadSqlIsLoggedAndGivesAnEmptyDataSetButThrowsWithParameters()
        {
            Assert.Empty(DbAccess.Query("SELECT * FROM no_such_query_table").Tables);
            Assert.Contains("no_such_query_table", File.ReadAllText(DbAccess.GetLogFile()));
            // The same bad SQL throws once a parameter list is passed, even an empty one.
            Assert.ThrowsAny<Exception>(() => DbAccess.Query("SELECT * FROM no_such_query_table", new ArrayList()));
        }
    }
}
