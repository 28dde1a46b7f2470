/*
 * Writes one error and one info entry through DbAccess and checks that both reach the file
 * GetLogFile names. It also checks that GetStackTraceModelName names this test method.
 */
using System;
using System.IO;
using Pelleren.DatabaseProvider;
using Xunit;

namespace DatabaseProvider.Tests
{
    public class LogTests
    {
        [Fact]
        public void ErrorsAndInfoGoIntoTheHoursLogFile()
        {
            DbAccess.WriteLog("SELECT 'log me'", new Exception("boom"));
            DbAccess.WriteInfo("plain info");
            string log = File.ReadAllText(DbAccess.GetLogFile());
            // The expected labels use a full-width colon, so an ASCII colon would not match.
            Assert.Contains("Sql：SELECT 'log me'", log);
            Assert.Contains("Error：boom", log);
            Assert.Contains("plain info", log);
            Assert.Contains("LogTests.ErrorsAndInfoGoIntoTheHoursLogFile()", DbAccess.GetStackTraceModelName());
        }
    }
}
