/*
 * Each log call that passes the base class filters becomes one INSERT into the [Log] table, run
 * through the DatabaseManager this logger is given. write opens that manager's connection itself
 * when it is not open. The base class holds a lock around each write and swallows any exception it
 * throws, so a failed insert drops the entry without the caller seeing it. CleanUp closes the
 * connection through the same manager.
 */
using System;
using System.Data;
using System.Data.Common;

namespace Elnevex.SigNETPro.TechnicalServices.LogManager
{
    /// <summary>
    /// Writes log entries as rows of the [Log] table (Date, Type, Level, Message, UserID).
    /// </summary>
    public class databaseLogger : abLogger
    {
        private DatabaseManager.DatabaseManager _databaseManager;

        public databaseLogger(DatabaseManager.DatabaseManager databaseManager, uint levelFilter, uint typeFilter) : base(levelFilter, typeFilter)
        {
            _databaseManager = databaseManager;
        }

        protected override void write(uint type, uint level, string message, string user)
        {
            int userID;
            DbConnection connection = _databaseManager.Connection();
            if (connection.State != ConnectionState.Open)
            {
                // Opened here rather than through DatabaseManager.Open, which logs its failures.
                connection.Open();
            }
            DbCommand command = connection.CreateCommand();
            command.CommandText = "INSERT INTO [Log] (Date, Type, [Level], Message, UserID) values (@Date, @Type, @Level, @Message, @UserID)";
            AddParameter(command, "@Date", DbType.DateTime, DateTime.Now);
            AddParameter(command, "@Type", DbType.Int32, (int)type);
            AddParameter(command, "@Level", DbType.Int32, (int)level);
            AddParameter(command, "@Message", DbType.String, message);
            // A user that does not parse as an integer, null included, stores NULL in UserID; "42"
            // stores 42.
            AddParameter(command, "@UserID", DbType.Int32, int.TryParse(user, out userID) ? (object)userID : DBNull.Value);
            _databaseManager.ExecuteNonQuery(command);
        }

        private static void AddParameter(DbCommand command, string name, DbType type, object value)
        {
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.DbType = type;
            parameter.Value = value;
            command.Parameters.Add(parameter);
        }

        public override void CleanUp()
        {
            _databaseManager.Close();
        }
    }
}
