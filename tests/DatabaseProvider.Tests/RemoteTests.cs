/*
 * Checks that DbAccess calls still work when the configuration names a separately launched service
 * instead of a database. The table and sp_double are prepared first under the default
 * configuration. The test then reserves a free loopback port and starts the service on it with
 * dotnet. It waits for the service's first output line before switching settings inside a
 * GmisConfig scope. In that scope it runs an insert, a query, a procedure call and a failing call,
 * and it kills the process in finally.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using MySql.Data.MySqlClient;
using Pelleren.DatabaseProvider;
using Xunit;

namespace DatabaseProvider.Tests
{
    public class RemoteTests
    {
        [Fact]
        public void CallsGoOverTheDalService()
        {
            DbAccess.Execute("CREATE TABLE IF NOT EXISTS remote_test (id INT PRIMARY KEY, name VARCHAR(20))");
            // Emptying the table lets the insert of id 1 below succeed on reruns despite the
            // primary key.
            DbAccess.Execute("DELETE FROM remote_test");
            // The procedure is created here, before the configuration switch, so the remote call
            // has one to reach.
            StoredProcedureTests.CreateDouble();

            // Port 0 makes the OS choose a free port, which is read back and released so the
            // service can bind it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // The stand-in is built beside this project, with its own gmis.config (database set).
            string dll = Path.Combine(AppContext.BaseDirectory.Replace(Path.Combine("tests", "DatabaseProvider.Tests"), Path.Combine("stubs", "DalService")), "DalService.dll");
            // Standard output is redirected so the test can block on the service's first line.
            Process service = Process.Start(new ProcessStartInfo("dotnet", dll + " 127.0.0.1:" + port) { RedirectStandardOutput = true });
            try
            {
                // Reading one line holds the test until the service has printed, so no call races
                // its startup.
                service.StandardOutput.ReadLine(); // "listening"
                // With no database the calls can only reach MariaDB through the service.
                using (new GmisConfig("MySql", "127.0.0.1:" + port, "", "gmis", GmisConfig.Password, "3306"))
                {
                    DbAccess.Execute("INSERT INTO remote_test VALUES (@id, @name)", new ArrayList { new MySqlParameter("@id", 1), new MySqlParameter("@name", "far") });
                    Assert.Equal("far", DbAccess.Query("SELECT name FROM remote_test WHERE id = 1").Tables[0].Rows[0][0]);
                    // Unlike the local test, this output parameter carries only a name and a null
                    // value, yet 4 in must still yield 8.
                    List<IDbDataParameter> outs = new List<IDbDataParameter> { new MySqlParameter("@twice", null) };
                    DbAccess.ExecSP("sp_double", new List<IDbDataParameter> { new MySqlParameter("@n", 4) }, ref outs);
                    Assert.Equal(8, outs[0].Value);
                    // An unknown procedure has to come back through the service as an exception;
                    // outs is reused.
                    Assert.ThrowsAny<Exception>(() => DbAccess.ExecSP("no_such_sp", new List<IDbDataParameter>(), ref outs));
                }
            }
            finally
            {
                // Kill in finally so the child process does not outlive a failed assertion.
                service.Kill();
            }
        }
    }
}
