/*
 * Runs SQL against an OLE DB connection for AbstractDatabase. The constructor builds the
 * connection from the inherited connection string, and Open and Close manage that connection. Each
 * Execute method binds a command to the connection and runs it. The string overloads create a new
 * OleDbCommand and store it in the inherited command field, while the DbCommand overloads use the
 * caller's command. The Transaction variants attach the inherited _transaction before executing.
 * Open must succeed before any Execute call, because ADO.NET commands throw on a closed
 * connection.
 */
using System.Data;
using System.Data.Common;
using System.Data.OleDb;

namespace Elnevex.SigNETPro.TechnicalServices.DatabaseManager
{
    internal class AccessDatabase : AbstractDatabase
    {
        public AccessDatabase(string connectionString) : base(connectionString)
        {
            connection = new OleDbConnection();
            // this.connectionString is the inherited field, filled by base(connectionString)
            // before this body runs, so the connection gets its string only after the base
            // constructor has finished.
            connection.ConnectionString = this.connectionString;
        }

        public override void Open()
        {
            connection.Open();
            if (connection.State != ConnectionState.Open)
            {
                // working around connection pooling
                connection.Open();
            }
        }

        public override void Close()
        {
            connection.Close();
        }

        public override object ExecuteScalar(string sql)
        {
            command = new OleDbCommand();
            command.Connection = connection;
            command.CommandText = sql;
            return command.ExecuteScalar();
        }

        public override DbDataReader ExecuteReader(string sql)
        {
            command = new OleDbCommand();
            command.Connection = connection;
            command.CommandText = sql;
            // The returned reader keeps the connection busy until the caller closes it, so the
            // caller owns closing it.
            return command.ExecuteReader();
        }

        public override int ExecuteNonQuery(string sql)
        {
            command = new OleDbCommand();
            command.Connection = connection;
            command.CommandText = sql;
            return command.ExecuteNonQuery();
        }

        public override int ExecuteNonQuery(DbCommand command)
        {
            // The parameter hides the command field, so the caller's command is rebound to this
            // connection, replacing any connection it had, and the field is left unchanged.
            command.Connection = connection;
            return command.ExecuteNonQuery();
        }

        public override int ExecuteTransactionNonQuery(string sql)
        {
            command = new OleDbCommand();
            command.Connection = connection;
            command.CommandText = sql;
            command.Transaction = _transaction;
            return command.ExecuteNonQuery();
        }

        public override int ExecuteTransactionNonQuery(DbCommand command)
        {
            command.Connection = connection;
            command.Transaction = _transaction;
            return command.ExecuteNonQuery();
        }

        public override object ExecuteTransactionScalar(string sql)
        {
            command = new OleDbCommand();
            command.Connection = connection;
            command.CommandText = sql;
            command.Transaction = _transaction;
            return command.ExecuteScalar();
        }

        public override DbDataReader ExecuteTransactionReader(string sql)
        {
            command = new OleDbCommand();
            command.Connection = connection;
            command.CommandText = sql;
            command.Transaction = _transaction;
            return command.ExecuteReader();
        }

        public override void BeginTransaction()
        {
        }

        public override void Commit()
        {
        }

        public override void Rollback()
        {
        }
    }
}
