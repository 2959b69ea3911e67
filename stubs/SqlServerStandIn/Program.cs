// Stands in for Microsoft SQL Server (TDS) for the project's database layer.
using System;
using System.Threading;

namespace SqlServerStandIn
{
    public static class Program
    {
        /// <summary>SqlServerStandIn.exe port sqlite-db-file [schema.sql]; runs until killed.</summary>
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: SqlServerStandIn.exe <port> <sqlite-db-file> [<schema.sql>]");
                return 2;
            }
            Server server = new Server(int.Parse(args[0]), args[1], args.Length > 2 ? args[2] : null);
            server.Start();
            Console.WriteLine("SqlServerStandIn listening on 127.0.0.1:" + args[0]);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
