/*
 * Implements AbstractDatabase over one SqlConnection. Each SQL string gets a fresh SqlCommand,
 * which is stored in the shared command field and bound to the current transaction only for the
 * Transaction variants. Caller-built commands are attached to this connection before they run.
 */
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

namespace Elnevex.SigNETPro.TechnicalServices.DatabaseManager
{
    internal class SQLServerDatabase : AbstractDatabase
    {
        public SQLServerDatabase(string connectionString) : base(connectionString)
        {
            connection = new SqlConnection(this.connectionString);
        }

        public override void Open()
        {
            // Calling Open on a connection that is already open is a no-op, so callers may call it
            // repeatedly.
            if (connection.State != ConnectionState.Open)
            {
                connection.Open();
            }
        }

        public override void Close()
        {
            connection.Close();
        }

        private DbCommand NewCommand(string sql, DbTransaction transaction)
        {
            // A null transaction is allowed and runs the command outside any transaction. Each
            // call replaces the command field.
            command = new SqlCommand(sql, (SqlConnection)connection, (SqlTransaction)transaction);
            return command;
        }

        public override object ExecuteScalar(string sql)
        {
            return NewCommand(sql, null).ExecuteScalar();
        }

        public override DbDataReader ExecuteReader(string sql)
        {
            // The returned reader keeps the connection busy. Close it before running another
            // command on this connection, unless MARS is enabled.
            return NewCommand(sql, null).ExecuteReader();
        }

        public override int ExecuteNonQuery(string sql)
        {
            return NewCommand(sql, null).ExecuteNonQuery();
        }

        public override int ExecuteNonQuery(DbCommand command)
        {
            // Sets no transaction. SqlClient throws if the connection has an uncommitted local
            // transaction and the command is not enlisted in it.
            command.Connection = connection;
            return command.ExecuteNonQuery();
        }

        public override int ExecuteTransactionNonQuery(string sql)
        {
            return NewCommand(sql, _transaction).ExecuteNonQuery();
        }

        public override int ExecuteTransactionNonQuery(DbCommand command)
        {
            command.Connection = connection;
            // Overwrites any connection or transaction the caller's command already had.
            command.Transaction = _transaction;
            return command.ExecuteNonQuery();
        }

        public override object ExecuteTransactionScalar(string sql)
        {
            return NewCommand(sql, _transaction).ExecuteScalar();
        }

        public override DbDataReader ExecuteTransactionReader(string sql)
        {
            return NewCommand(sql, _transaction).ExecuteReader();
        }

        public override void BeginTransaction()
        {
            // The connection must already be open, and only one transaction at a time is tracked.
            _transaction = connection.BeginTransaction();
        }

        public override void Commit()
        {
            // Clearing the field afterwards means Commit or Rollback without a new
            // BeginTransaction throws.
            _transaction.Commit();
            _transaction = null;
        }

        public override void Rollback()
        {
            // Like Commit, this needs an open transaction and leaves none afterwards.
            _transaction.Rollback();
            _transaction = null;
        }
    }
}
