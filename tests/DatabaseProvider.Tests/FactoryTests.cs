/*
 * Tests how Factory.GetInstance().CreateInstance picks an IDbFactory from gmis.config, and how the
 * SQL Server and Access factories build their strings. GmisConfig rewrites the file for one block.
 * DatabaseContext.Clear must be called before CreateInstance so that the new file is read. Without
 * it, the earlier settings stay in use, as ClearMakesTheNextCallReadTheFileAgain checks.
 */
using System;
using System.Data.SqlClient;
using Pelleren.DatabaseProvider;
using Xunit;

namespace DatabaseProvider.Tests
{
    public class FactoryTests
    {
        [Fact]
        public void CreateInstanceReadsTheShippedSettings()
        {
            DatabaseContext.Clear();
            Assert.IsType<MySqlFactory>(Factory.GetInstance().CreateInstance());
            // The file holds the password encrypted, yet Pwd must hold the plain value after
            // CreateInstance.
            Assert.Equal("gmis_pwd", DatabaseContext.Pwd);
            Assert.Equal(3306, DatabaseContext.Port);
        }

        /// <summary>
        /// Type names are matched case-sensitively: lower-case "mysql" falls back to
        /// SqlServerFactory.
        /// </summary>
        [Theory]
        [InlineData("Access", typeof(AccessFactory))]
        [InlineData("SqlServer", typeof(SqlServerFactory))]
        [InlineData("mysql", typeof(SqlServerFactory))]
        public void AnyOtherTypeFallsBackToSqlServer(string type, Type expected)
        {
            // GmisConfig gives every entry the same key, so only the order tells them apart: type,
            // server, database, user, encrypted password, then an optional port.
            using (new GmisConfig(type, "host", "db", "user", GmisConfig.Password))
            {
                DatabaseContext.Clear();
                Assert.IsType(expected, Factory.GetInstance().CreateInstance());
            }
        }

        [Fact]
        public void ClearMakesTheNextCallReadTheFileAgain()
        {
            // Loads the shipped settings first, so the next call has earlier values it could keep.
            Factory.GetInstance().CreateInstance();
            using (new GmisConfig("Access", "host", "db", "user", GmisConfig.Password))
            {
                // The rewritten file has not been read yet, so the shipped MySQL settings still
                // decide.
                Assert.IsType<MySqlFactory>(Factory.GetInstance().CreateInstance());
                DatabaseContext.Clear();
                Assert.IsType<AccessFactory>(Factory.GetInstance().CreateInstance());
            }
        }

        [Fact]
        public void SqlServerAndAccessBuildTheirConnectionStrings()
        {
            using (new GmisConfig("SqlServer", "sqlhost", "sales", "sa", GmisConfig.Password, "1433"))
            {
                DatabaseContext.Clear();
                IDbFactory factory = Factory.GetInstance().CreateInstance();
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(factory.GetConnectionString());
                Assert.Equal(("sqlhost,1433", "sales", "sa", "gmis_pwd"), (builder.DataSource, builder.InitialCatalog, builder.UserID, builder.Password));
                Assert.Equal("master", new SqlConnectionStringBuilder(factory.GetMasterConnectionString()).InitialCatalog);
            }
            // Access ignores the server, so it is left empty, and the database is the file path.
            using (new GmisConfig("Access", "", "/data/gmis.mdb", "admin", GmisConfig.Password))
            {
                DatabaseContext.Clear();
                IDbFactory factory = Factory.GetInstance().CreateInstance();
                Assert.Contains("Data Source=/data/gmis.mdb;Jet OLEDB:Database Password=gmis_pwd", factory.GetConnectionString());
                // Access has no master database, so the master string must equal the normal one.
                Assert.Equal(factory.GetConnectionString(), factory.GetMasterConnectionString());
            }
        }
    }
}
