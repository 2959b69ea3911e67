/*
 * Reads and writes rows of the [User] table through DatabaseManager. loadUsers builds a dictionary
 * of non-deleted users keyed by Uid, saveExistingUser updates one row by Uid, and saveNewUser
 * inserts a row and then reads back the highest Uid for that user name. deleteUser flags a row as
 * deleted instead of removing it. Text and date fields are sent as SQL parameters, with null text
 * replaced by an empty string, while Active, Type and Uid are written into the SQL text as
 * numbers. Write failures are logged and returned as false, while loadUsers rethrows errors that
 * are not tied to a single row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.SqlTypes;

using Elnevex.SigNETPro.TechnicalServices.DatabaseManager;
using Elnevex.SigNETPro.TechnicalServices.LogManager;

namespace Elnevex.SigNETPro.TechnicalServices.UserManagement
{
    /// <summary>
    /// Persistence implementation for the access database.
    /// </summary>
    internal class UserDatabasePersistence : UsersPersistenceInterface
    {
        /// <summary>
        /// One DatabaseManager per instance carries every query this class issues.
        /// </summary>
        private DatabaseManager.DatabaseManager _databaseManager;

        /// <summary>
        /// Constructor.
        /// </summary>
        public UserDatabasePersistence()
        {
            _databaseManager = new DatabaseManager.DatabaseManager();
        }

        /// <summary>
        /// Load the users from the database.
        /// </summary>
        /// <returns>
        /// the users that are not deleted, keyed by user id
        /// </returns>
        public Dictionary<int, User> loadUsers()
        {
            Dictionary<int, User> tempDict = null;
            DbDataReader reader = null;
            try
            {
                tempDict = new Dictionary<int, User>();

                // The Deleted = 0 filter hides rows that deleteUser has flagged, so a deleted user
                // is not put in the dictionary.
                reader = _databaseManager.ExecuteReader("select * from [User] where Deleted = 0");

                // A null reader skips the loop, and an empty dictionary is returned instead of an
                // error.
                if (reader != null)
                {
                    // user table is used by TS and Server, table schema can be found in the Database project documentation
                    while (reader.Read())
                    {
                        try
                        {
                            User user = new User();
                            // Columns are read by position from select *, so the table's column
                            // order decides which value lands in each property. A DBNull or type
                            // mismatch in columns 0 to 3 throws here, and the per-row catch skips
                            // the whole user.
                            user.UserID = (int)reader[0];
                            user.UserName = (string)reader[1];
                            user.Password = (string)reader[2];
                            user.Active = (bool)reader[3];
                            try
                            {
                                // Unboxing straight to the enum works only when the column's boxed
                                // value is an int; otherwise the type falls back to User and the
                                // error is logged.
                                user.Type = (User.userTypes)reader[4];
                            }
                            catch (Exception e)
                            {
                                user.Type = User.userTypes.User;
                                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "UserDatabasePersistence.loadUsers Error " + e.ToString());
                            }
                            try
                            {
                                // A NULL or non-date value leaves ValidFrom as the User
                                // constructor set it, with nothing logged; ValidTo and
                                // PasswordChangeDate below behave the same way.
                                user.ValidFrom = (DateTime)reader[5];
                            } catch ( Exception )
                            {
                            }
                            try
                            {
                                user.ValidTo = (DateTime)reader[6];
                            } catch ( Exception )
                            {
                            }
                            try
                            {
                                // A NULL text column fails the string cast, so FullName becomes an
                                // empty string and the error is logged; the text columns that
                                // follow use the same pattern.
                                user.FullName = (string)reader[7];
                            }
                            catch (Exception e)
                            {
                                user.FullName = string.Empty;
                                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "UserDatabasePersistence.loadUsers Error " + e.ToString());
                            }
                            try
                            {
                                user.Title = (string)reader[8];
                            }
                            catch (Exception e)
                            {
                                user.Title = string.Empty;
                                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "UserDatabasePersistence.loadUsers Error " + e.ToString());
                            }
                            try
                            {
                                user.Department = (string)reader[9];
                            }
                            catch (Exception e)
                            {
                                user.Department = string.Empty;
                                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "UserDatabasePersistence.loadUsers Error " + e.ToString());
                            }
                            try
                            {
                                user.ContactNo = (string)reader[10];
                            }
                            catch (Exception e)
                            {
                                user.ContactNo = string.Empty;
                                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "UserDatabasePersistence.loadUsers Error " + e.ToString());
                            }
                            try
                            {
                                user.Email = (string)reader[11];
                            }
                            catch (Exception e)
                            {
                                user.Email = string.Empty;
                                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "UserDatabasePersistence.loadUsers Error " + e.ToString());
                            }
                            try
                            {
                                user.Notes = (string)reader[12];
                            }
                            catch (Exception e)
                            {
                                user.Notes = string.Empty;
                                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "UserDatabasePersistence.loadUsers Error " + e.ToString());
                            }
							try
							{
								// PasswordChangeDate is read from column 14; this method does not
								// read column 13.
								user.PasswordChangeDate = (DateTime)reader[14];
							}
							catch (Exception)
							{
							}
							// LoggedIn has no column here and starts as false for every loaded
							// user.
							user.LoggedIn = false;
                            // A duplicate Uid makes Add throw, and the per-row catch logs it, so
                            // the first row with that id stays and later ones are dropped.
                            tempDict.Add(user.UserID, user);


                        }
                        catch (Exception e)
                        {
                            // Catching per row lets one bad row be logged and skipped while the
                            // remaining rows still load.
                            LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "UserDatabasePersistence.loadUsers Error loading user" + e.ToString());
                        }

                    }
                    reader.Close();
                }

                return tempDict;
            }
            catch
            {
                // Errors outside a single row, such as a failing query or Read, close the reader
                // and are rethrown unchanged; UserManager.loadUsers logs them and falls back to an
                // empty dictionary.
                if (reader != null) reader.Close();

                throw;
            }

        }

        /// <summary>
        /// saves an existing user to the database
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public bool saveExistingUser(User user)
        {
            string sqlCommandText = null;
            SqlCommand command = null;
            try
            {
                // Active and Type go into the SQL text as numbers (true as 1, the enum as its
                // integer value), and the WHERE clause uses the integer UserID; only text and date
                // fields are passed as parameters.
                int tempActive;
                if (user.Active)
                {
                    tempActive = 1;
                }
                else
                {
                    tempActive = 0;
                }

                // user table is used by TS and Server, table schema can be found in the Database project documentation
                sqlCommandText = "UPDATE [User] set UserName=@UserName" +
                                                     ",Password=@Password" +
                                                     ",Active=" + tempActive +
                                                     ",Type=" + (int)user.Type +
                                                     ", FullName=@FullName" +
                                                     ",ValidFrom=@ValidFrom, ValidTo=@ValidTo" +
                                                     ", Title=@Title" +
                                                     ",Department=@Department" +
                                                     ",ContactNo=@ContactNo" +
                                                     ",Email=@Email" +
                                                     ",Notes=@Notes" +
													", PasswordChangeDate = @PasswordChangeDate" +
													" WHERE Uid=" + user.UserID;

                // The command has no connection yet; it is passed whole to _databaseManager, which
                // runs it.
                command = new SqlCommand(sqlCommandText);
                // Casting to object lets ?? substitute an empty string, so a null property is
                // stored as an empty string rather than NULL.
                command.Parameters.AddWithValue("@UserName", (object)user.UserName ?? string.Empty);
                command.Parameters.AddWithValue("@Password", (object)user.Password ?? string.Empty);
                command.Parameters.AddWithValue("@FullName", (object)user.FullName ?? string.Empty);
                command.Parameters.AddWithValue("@Title", (object)user.Title ?? string.Empty);
                command.Parameters.AddWithValue("@Department", (object)user.Department ?? string.Empty);
                command.Parameters.AddWithValue("@ContactNo", (object)user.ContactNo ?? string.Empty);
                command.Parameters.AddWithValue("@Email", (object)user.Email ?? string.Empty);
                command.Parameters.AddWithValue("@Notes", (object)user.Notes ?? string.Empty);
                // Date parameters are typed explicitly as SqlDbType.DateTime so that their value
                // can also be SqlDateTime.Null.
                SqlParameter validFromParam = new SqlParameter("@ValidFrom", SqlDbType.DateTime);
                try
                {
                    // SqlDateTime rejects values below its minimum, such as DateTime.MinValue,
                    // which an unset DateTime holds; such a date is logged and written as NULL
                    // instead of failing the whole update.
                    validFromParam.Value = new SqlDateTime(user.ValidFrom);
                }
                catch (Exception e)
                {
                    validFromParam.Value = SqlDateTime.Null;
                    LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "UserDatabasePersistence.saveExistingUser Error " + e.ToString());
                }
                command.Parameters.Add(validFromParam);
                SqlParameter validToParam = new SqlParameter("@ValidTo", SqlDbType.DateTime);
                try
                {
                    validToParam.Value = new SqlDateTime(user.ValidTo);
                }
                catch (Exception e)
                {
                    validToParam.Value = SqlDateTime.Null;
                    LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "UserDatabasePersistence.saveExistingUser Error " + e.ToString());
                }
                command.Parameters.Add(validToParam);
				SqlParameter PasswordChangeDateParam = new SqlParameter("@PasswordChangeDate", SqlDbType.DateTime);
				try
				{
					PasswordChangeDateParam.Value = new SqlDateTime(user.PasswordChangeDate);
				}
				catch (Exception e)
				{
					PasswordChangeDateParam.Value = SqlDateTime.Null;
					LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "UserDatabasePersistence.saveExistingUser Error " + e.ToString());
				}
				// The check that follows returns true only when exactly one row was updated; a
				// UserID that matches no row gives 0 and therefore false.
				command.Parameters.Add(PasswordChangeDateParam);

				// ExecuteNonQuery returns the number of affected records...
				if (_databaseManager.ExecuteNonQuery(command) == 1) { return true; } else { return false; }
            }
            catch (Exception e)
            {
                // Any other exception, including a failed query, is logged and returned as false
                // instead of being thrown.
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "UserDatabasePersistence.saveExistingUser Error saving user" + e.ToString());
                return false;
            }
        }

        /// <summary>
        /// save a new user to the database
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public bool saveNewUser(User user)
        {
			// Stays 0 unless the read-back below finds the inserted row.
			int newUid = 0;
			string sqlCommandText = null;
            SqlCommand command = null;
            try
            {
                // As in saveExistingUser, Active and Type go into the SQL text as numbers. Deleted
                // is inserted as a literal 0 so that loadUsers will pick the row up, and UserID is
                // left out because the database assigns Uid.
                int tempActive;
                if (user.Active)
                {
                    tempActive = 1;
                }
                else
                {
                    tempActive = 0;
                }

                // user table is used by TS and Server, table schema can be found in the Database project documentation
                sqlCommandText = "INSERT INTO [User] (UserName,Password,Active,Type,ValidFrom,ValidTo,FullName,Title,Department, ContactNo,Email,Notes, PasswordChangeDate, Deleted) values (@UserName," +
                                                  "@Password," +
                                                  tempActive + "," +
                                                  (int)user.Type + ",@ValidFrom, @ValidTo," +
                                                  "@FullName," +
                                                  "@Title," +
                                                  "@Department," +
                                                  "@ContactNo," +
                                                  "@Email," +
                                                  "@Notes," +
                                                  "@PasswordChangeDate,0)";

                command = new SqlCommand(sqlCommandText);
                command.Parameters.AddWithValue("@UserName", (object)user.UserName ?? string.Empty);
                command.Parameters.AddWithValue("@Password", (object)user.Password ?? string.Empty);
                command.Parameters.AddWithValue("@FullName", (object)user.FullName ?? string.Empty);
                command.Parameters.AddWithValue("@Title", (object)user.Title ?? string.Empty);
                command.Parameters.AddWithValue("@Department", (object)user.Department ?? string.Empty);
                command.Parameters.AddWithValue("@ContactNo", (object)user.ContactNo ?? string.Empty);
                command.Parameters.AddWithValue("@Email", (object)user.Email ?? string.Empty);
                command.Parameters.AddWithValue("@Notes", (object)user.Notes ?? string.Empty);

                // Dates outside the SqlDateTime range are logged and stored as NULL, the same as
                // in saveExistingUser.
                SqlParameter validFromParam = new SqlParameter("@ValidFrom", SqlDbType.DateTime);
                try
                {
                    validFromParam.Value = new SqlDateTime(user.ValidFrom);
                }
                catch (Exception e)
                {
                    validFromParam.Value = SqlDateTime.Null;
                    LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "UserDatabasePersistence.saveNewUser Error saving user" + e.ToString());
                }
                command.Parameters.Add(validFromParam);
                SqlParameter validToParam = new SqlParameter("@ValidTo", SqlDbType.DateTime);
                try
                {
                    validToParam.Value = new SqlDateTime(user.ValidTo);
                }
                catch (Exception e)
                {
                    validToParam.Value = SqlDateTime.Null;
                    LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "UserDatabasePersistence.saveNewUser Error saving user" + e.ToString());
                }
                command.Parameters.Add(validToParam);

				SqlParameter PasswordChangeDateParam = new SqlParameter("@PasswordChangeDate", SqlDbType.DateTime);
				try
				{
					PasswordChangeDateParam.Value = new SqlDateTime(user.PasswordChangeDate);
				}
				catch (Exception e)
				{
					PasswordChangeDateParam.Value = SqlDateTime.Null;
					LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "UserDatabasePersistence.saveNewUser Error saving user" + e.ToString());
				}
				command.Parameters.Add(PasswordChangeDateParam);


				// ExecuteNonQuery returns the number of affected records...
				if (_databaseManager.ExecuteNonQuery(command) == 1)
				{
					//Now do another database access to get the UID of the newest record with this user name (ie. the one we just inserted,
					//whatever other users are inserted meanwhile); the command keeps its connection and its @UserName parameter

					// user table is used by TS and Server, table schema can be found in the Database project documentation
					command.CommandText = "SELECT TOP (1) Uid FROM [User] WHERE UserName = @UserName ORDER BY Uid DESC";
					// Calling ExecuteScalar on the same command reuses its parameters. TOP (1)
					// with ORDER BY Uid DESC picks the highest Uid for the name: if an older row
					// for the same name has Uid 5 and the insert produced Uid 9, 9 is returned. If
					// no row matches, the result is null, the int cast throws, and the catch
					// returns false.
					newUid = (int)command.ExecuteScalar();
					if (newUid > 0)
					{
						// The new Uid is written back into the caller's object, and UserManager
						// then uses it as the dictionary key.
						user.UserID = newUid;
						return true;
					}
					else
					{
						// The inserted row stays in the table even though this path returns false.
						return false;
					}
				}
				else
				{
					// The insert reported a row count other than one.
					return false;
				}
			}
            catch (Exception e)
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "UserDatabasePersistence.saveExistingUser Error saving user" + e.ToString());
                return false;
            }
        }

        /// <summary>
        /// delete a user from the database
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public bool deleteUser(int userUid)
        {
            try
            {
					// Deletion only flags the row with Deleted = 1, so the row stays in the table.
					// The result is true only when exactly one row has this Uid, which includes a
					// row that is already flagged, and false when no row matches.
					if (_databaseManager.ExecuteNonQuery("Update [User] set Deleted=1 where Uid = " + userUid) == 1)
					{
						return true;
					}
					else
					{
						return false;
					}
				
            }
            catch (Exception e)
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "UserDatabasePersistence.deleteUser Error deleting user" + e.ToString());
                return false;
            }
        }
    }
}
