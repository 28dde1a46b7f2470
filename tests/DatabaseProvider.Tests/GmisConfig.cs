using System;
using System.IO;
using System.Linq;
using DatabaseProvider;
using Pelleren.DatabaseProvider;

// The library keeps static state and reads one gmis.config: the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace DatabaseProvider.Tests
{
    /// <summary>
    /// Rewrites the test program's gmis.config with the given entries, in order, and puts the
    /// shipped one back on Dispose, which also makes the next Factory call read it again.
    /// </summary>
    public sealed class GmisConfig : IDisposable
    {
        /// <summary>"gmis_pwd" as gmis.config stores it</summary>
        public const string Password = "HqZJlH9//Ex1foywBRh13A==";
        private readonly string shipped = File.ReadAllText(DbAccess.configFileName);

        public GmisConfig(params string[] values)
        {
            File.WriteAllText(DbAccess.configFileName, "<configuration><appSettings>"
                + string.Concat(values.Select(v => "<add key=\"k\" value=\"" + v + "\" />"))
                + "</appSettings></configuration>");
        }

        public void Dispose()
        {
            File.WriteAllText(DbAccess.configFileName, shipped);
            DatabaseContext.Clear();
        }
    }
}
