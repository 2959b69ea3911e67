/*
 * Exercises user management, database selection and database logging against the configured
 * database. Users are created, saved and deleted through UserManager, with loadUsers after each
 * change so every check reads stored rows. The database test swaps a private static field by
 * reflection and restores it in finally. The logger test writes a uniquely marked row through
 * LogManager and reads it back with DatabaseManager.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Reflection;
using Elnevex.SigNETPro.TechnicalServices.DatabaseManager;
using Elnevex.SigNETPro.TechnicalServices.LogManager;
using Elnevex.SigNETPro.TechnicalServices.UserManagement;
using Elnevex.SigNETPro.TechnicalServices.XmlParsing;
using Xunit;

namespace Tests
{
    public class UserAndLogTests
    {
        [Fact]
        public void UsersAreCreatedSavedLoggedInAndDeletedThroughTheDatabase()
        {
            UserManager users = UserManager.Instance;
            Assert.True(users.loadUsers());
            Assert.True(users.createUser("alice", "secret1", "Ops", "Alice Smith", "Ms", true, User.userTypes.User, DateTime.Now.AddYears(1), "123", "a@b.c", "n"));
            Assert.True(users.createUser("bob", "secret2", "Ops", "Bob Jones", "Mr", false, User.userTypes.User, DateTime.Now.AddYears(1), "456", "b@b.c", ""));

            Assert.True(users.loadUsers());
            User alice = users.CheckUser("alice", "secret1");
            Assert.NotNull(alice);
            Assert.Equal("Alice Smith", alice.FullName);
            Assert.Null(users.CheckUser("alice", "wrong"));
            // bob differs from alice in the boolean passed sixth, and his correct password is
            // still refused.
            Assert.Null(users.CheckUser("bob", "secret2"));

            alice.Department = "Sales";
            Assert.True(users.saveExistingUser(alice));
            Assert.True(users.loadUsers());
            Assert.Equal("Sales", users.CheckUser("alice", "secret1").Department);

            Assert.True(users.DeleteUser(alice.UserID));
            Assert.True(users.loadUsers());
            Assert.Null(users.CheckUser("alice", "secret1"));
        }

        [Fact]
        public void TheSourceGivenToTheDatabaseManagerChoosesItsDatabase()
        {
            // as in a process whose first database manager is given its source: the shared type is still 0 (Access)
            FieldInfo shared = typeof(DatabaseManager).GetField("_databaseSource", BindingFlags.NonPublic | BindingFlags.Static);
            object type = shared.GetValue(null);
            // With the shared field forced to 0u, a manager built with source 1 must still reach
            // the configured database. The old value is put back in finally so other tests keep
            // it.
            shared.SetValue(null, 0u);
            try
            {
                string connect = new XMLFileManager(Path.Combine(TechnicalServicesTests.BinFolder, "TechnicalServices.xml")).XMLFileReader("DATABASESOURCE", "connectString", 0);
                DatabaseManager db = new DatabaseManager(1, connect);
                Assert.True(db.TestDatabase());
                db.Close();
            }
            finally
            {
                shared.SetValue(null, type);
            }
        }

        [Fact]
        public void DatabaseLoggerWritesLogRowsThatAQueryReadsBack()
        {
            TechnicalServicesTests.SetLogger("0", "5", @"logs\SigNETPro.log");
            // The GUID makes the message unique, so the query matches only this row.
            string marker = "log row " + Guid.NewGuid();
            LogManager.Instance.log(abLogger.typeLog.WARNING, 2, marker, "42");
            DatabaseManager db = new DatabaseManager();
            DbDataReader reader = db.ExecuteReader("select Type, [Level], UserID from [Log] where Message = '" + marker + "'");
            Assert.True(reader.Read());
            Assert.Equal((int)abLogger.typeLog.WARNING, (int)reader[0]);
            Assert.Equal(2, (int)reader[1]);
            Assert.Equal(42, (int)reader[2]);
            reader.Close();
            db.Close();
        }
    }
}
