/*
 * Abstract base for one provider-specific connection that runs SQL text or prepared commands,
 * either on their own or inside the one transaction it tracks. Subclasses create the connection
 * and the commands; callers open it, optionally begin a transaction, run statements, then commit
 * or roll back.
 */
using System.Data.Common;

namespace Elnevex.SigNETPro.TechnicalServices.DatabaseManager
{
    /// <summary>
    /// One database connection of a given provider; DatabaseManager hands every call on to it.
    /// </summary>
    internal abstract class AbstractDatabase
    {
        protected string connectionString;
        protected DbConnection connection;
        /// <summary>
        /// Subclasses may keep the most recently built command here.
        /// </summary>
        protected DbCommand command;
        /// <summary>
        /// Holds the open transaction. Subclasses set it to null once the transaction has been
        /// committed or rolled back.
        /// </summary>
        protected DbTransaction _transaction;

        protected AbstractDatabase(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public DbConnection Connection
        {
            get { return connection; }
        }

        public abstract void Open();
        public abstract void Close();
        public abstract object ExecuteScalar(string sql);
        public abstract DbDataReader ExecuteReader(string sql);
        public abstract int ExecuteNonQuery(string sql);
        public abstract int ExecuteNonQuery(DbCommand command);
        /// <summary>
        /// The Transaction variants run inside the transaction started by BeginTransaction.
        /// </summary>
        public abstract int ExecuteTransactionNonQuery(string sql);
        public abstract int ExecuteTransactionNonQuery(DbCommand command);
        public abstract object ExecuteTransactionScalar(string sql);
        public abstract DbDataReader ExecuteTransactionReader(string sql);
        public abstract void BeginTransaction();
        public abstract void Commit();
        public abstract void Rollback();
    }
}
