using System;
using System.IO;

namespace Tests
{
    /// <summary>
    /// Starts the SQL Server stand-in once per test run, on a fresh database made from the
    /// shipped schema, at the port TechnicalServices.xml names.
    /// </summary>
    internal static class Database
    {
        private static SqlServerStandIn.Server _server;

        public static void Ensure()
        {
            lock (typeof(Database))
            {
                if (_server != null)
                {
                    return;
                }
                string file = Path.Combine(Path.GetTempPath(), "signet-tests-" + Guid.NewGuid() + ".db");
                _server = new SqlServerStandIn.Server(14330, file, Path.Combine(TechnicalServicesTests.BinFolder, "schema.sql"));
                _server.Start();
                AppDomain.CurrentDomain.ProcessExit += (sender, e) => { _server.Stop(); File.Delete(file); };
            }
        }
    }
}
