// Stands in for Microsoft SQL Server (TDS) for the project's database layer: listens on 127.0.0.1
// and serves each connection on its own thread with its own SQLite connection (Mono.Data.Sqlite).
// A transaction takes the whole file (BEGIN IMMEDIATE), where SQL Server locks rows; so [Log] lives in
// a file of its own beside it (<file>-log), and a log entry never waits for another connection's transaction.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    public class Server
    {
        private readonly int _port;
        private readonly string _dbFile;
        private readonly string _schemaFile;
        private TcpListener _listener;
        private readonly List<TcpClient> _clients = new List<TcpClient>();

        public Server(int port, string dbFile, string schemaFile)
        {
            _port = port;
            _dbFile = dbFile;
            _schemaFile = schemaFile;
        }

        /// <summary>Creates the database (running the schema) when the file is missing, then listens.</summary>
        public void Start()
        {
            if (!File.Exists(_dbFile))
            {
                File.Delete(_dbFile + "-log");   // a log kept from an earlier database goes with it
                using (SqliteConnection connection = OpenDatabase())
                using (SqliteCommand command = connection.CreateCommand())
                {
                    command.CommandText = "PRAGMA journal_mode=WAL;" + (_schemaFile != null ? File.ReadAllText(_schemaFile) : "");
                    command.ExecuteNonQuery();
                }
            }
            if (!File.Exists(_dbFile + "-log"))
            {
                using (SqliteConnection connection = OpenDatabase())
                using (SqliteCommand command = connection.CreateCommand())
                using (SqliteConnection log = OpenLog())
                using (SqliteCommand create = log.CreateCommand())
                {
                    command.CommandText = "SELECT sql FROM sqlite_master WHERE name = 'Log'";
                    create.CommandText = "PRAGMA journal_mode=WAL;" + command.ExecuteScalar();
                    create.ExecuteNonQuery();
                }
            }
            _listener = new TcpListener(IPAddress.Loopback, _port);
            _listener.Start();
            Thread accept = new Thread(Accept);
            accept.IsBackground = true;
            accept.Start();
        }

        public void Stop()
        {
            _listener.Stop();
            lock (_clients)
            {
                foreach (TcpClient client in _clients)
                {
                    client.Close();
                }
            }
        }

        internal SqliteConnection OpenDatabase()
        {
            return Open(_dbFile);
        }

        internal SqliteConnection OpenLog()
        {
            return Open(_dbFile + "-log");
        }

        private static SqliteConnection Open(string file)
        {
            SqliteConnection connection = new SqliteConnection("Data Source=" + file + ";Version=3");
            connection.Open();
            using (SqliteCommand command = connection.CreateCommand())
            {
                // another connection's open transaction makes this one wait, as SQL Server's locks do
                command.CommandText = "PRAGMA busy_timeout=10000";
                command.ExecuteNonQuery();
            }
            return connection;
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = _listener.AcceptTcpClient();
                    client.NoDelay = true;
                    lock (_clients)
                    {
                        _clients.Add(client);
                    }
                    Thread thread = new Thread(() => Serve(client));
                    thread.IsBackground = true;
                    thread.Start();
                }
            }
            catch (Exception)
            {
                // the listener was stopped
            }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                new TdsSession(this, client.GetStream()).Run();
            }
            catch (Exception)
            {
                // the client went away
            }
            finally
            {
                lock (_clients)
                {
                    _clients.Remove(client);
                }
                client.Close();
            }
        }
    }
}
