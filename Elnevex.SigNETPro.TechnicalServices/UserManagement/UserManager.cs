using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

using Elnevex.SigNETPro.TechnicalServices.XmlParsing;
using Elnevex.SigNETPro.TechnicalServices.UserManagement;
using Elnevex.SigNETPro.TechnicalServices.Utility;

namespace Elnevex.SigNETPro.TechnicalServices.UserManagement
{
    /// <summary>
    /// Singeton Class to manage the users in the system.
    /// </summary>
    public class UserManager
    {
		/// <summary>
		/// Singleton
		/// </summary>
		private static volatile UserManager _instance;
		/// <summary>
		/// Lock for the singleton class.
		/// </summary>
		private static object _syncLock = new object();

		/// <summary>
		/// Userlist
		/// </summary>
		private Dictionary<int, User> _userDict;

        /// <summary>
        /// User persistence source
        /// </summary>
        private UsersPersistenceInterface userPersistence;

        private XMLFileManager _xfm;

        #region properties

        /// <summary>
        /// Singleton property for an instance of this class
        /// </summary>
        public static UserManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_syncLock)
                    {
                        if (_instance == null)
                            _instance = new UserManager();
                    }
                }
                return _instance;
            }
        }

        #endregion //  end properties


        #region public methods


        /// <summary>
        /// Loads the user configuration from the configuration file.
        /// </summary>
        private UserManager()
        {
            // read user persistence data from configuration file
            string dllFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);

            _xfm = new XMLFileManager(dllFolder + "\\TechnicalServices.xml");
            uint userType;

            try
            {
                userType = UInt32.Parse(_xfm.XMLFileReader("USERSOURCE", "type", 0));
            }
            catch (Exception e)
            {
                LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.ERROR, 1, "UserManager.Error reading user persistence source " + e.Message);
                _userDict = new Dictionary<int,User>();
                return;
            }

            // select the database containing the users
            switch (userType)
            {
                // access database
                case 0:

                    userPersistence = new UserDatabasePersistence();
                    break;

                default:

                    LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.ERROR, 1, "UserManager.unknown persistence source type ");
                    break;
            }
        }

        /// <summary>
        /// loads the user list from a persistence source.
        /// All the users are loaded, all users must be in the user list they will not be loaded on demand.
        /// </summary>
        /// <returns>True if the list was loaded successfully</returns>
        public bool loadUsers()
        {
            try
            {
                _userDict = userPersistence.loadUsers();
                return true;
            }
            catch (Exception e)
            {
                LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.ERROR, 1, "UserManager.failed to load user list" + e.Message);
                _userDict = new Dictionary<int,User>();
                return false;
            }
        }

        /// <summary>
        /// Creates a new user in the system.
        /// </summary>
        /// <param name="username">Username of the the user - must be supplied</param>
        /// <param name="password">Password of the user - must be supplied</param>
        /// <param name="fullname">The name of the person that the user is setup for</param>
        /// <param name="title">The title of the person</param>
        /// <param name="active">The active state of the user</param>
        /// <param name="type">The user type - NORMAL, CUSTOMER, SUPERVISOR , UNKNOWN</param>
        /// <param name="validTo">The expiry date for the user</param>
        /// <param name="phone">The phone number of the user</param>
        /// <param name="email">The email address of the user</param>
        /// <param name="department">The department the user belongs to</param>
        /// <param name="notes">Notes represent additional user information</param>
        /// <returns>True if the user is created successfully</returns>
        public bool createUser(string name, string password, string department, string fullName, string title, bool active, User.userTypes type, DateTime validTo, string phone, string email, string notes)
        {
            try
            {
                if ((name == null) || (password == null) || (fullName == null))
                    return false;
                if ((name.Length == 0) ||
                    (password.Length < 4) ||
                    (fullName.Length == 0))
                    return false;

                User newUser = BuildUser(name, password, getNextUserID(), DateTime.Now, DateTime.Now, validTo, fullName, title, department, phone, email, active, type, notes);

                if (newUser != null)
                    if (userPersistence.saveNewUser(newUser))
					{
                        _userDict.Add(newUser.UserID, newUser);
                        return true;
                    }
					else return false; 
				else return false;
			}
			catch (Exception e)
			{
                LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.ERROR, 1, "UserManager.User create  failed " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Creates a new user in the system.
        /// </summary>
        /// <param name="username">Username of the the user</param>
        /// <param name="password">Password of the user</param>
        /// <param name="fullname">The name of the person that the user is setup for</param>
        /// <param name="title">The title of the person</param>
        /// <param name="phone">The phone number of the user</param>
        /// <param name="email">The email address of the user</param>
        /// <param name="userTemplate">An existing user from which we will take the values for Expiry Date, Type, Active status and Department</param>
        /// <param name="notes">Notes represent additional user information</param>
        /// <returns>True if the user is created successfully</returns>
        public bool createUser(string name, string password, string fullName,
                                string title, string phone, string email, User userTemplate, string notes)
        {
            try
            {
                if ((name == null) || (password == null) || (fullName == null))
                        return false;
                if ((name.Length == 0) ||
                    (password.Length < 4) ||
                    (fullName.Length == 0))
                    return false;

                User newUser = BuildUser(name, password, getNextUserID(), userTemplate.PasswordChangeDate, userTemplate.ValidFrom, userTemplate.ValidTo, fullName, title, userTemplate.Department, phone, email, userTemplate.Active, userTemplate.Type, notes);

                if ( userPersistence.saveNewUser(newUser) )
				{
                    _userDict.Add(newUser.UserID, newUser);
                    return true;
                }
				else return false; 
			}
            catch (Exception e)
			{
                LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.ERROR, 1, "UserManager.User create with template failed " + e.Message);
                return false;
            }

        }



        /// <summary>
        /// Saves an existing user to the persistence source.
        /// </summary>
        /// <param name="user">the user to save</param>
        /// <returns>True if the user was saved.</returns>
        public bool saveExistingUser(User user)
        {
			try
			{
                if (userPersistence.saveExistingUser(user))
				{
					// Reference type so already updated but lets update anyway to be consistent
					_userDict[user.UserID] = user;
                    return true;
                }
				else return false;
			}
            catch (Exception e)
			{
                LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.ERROR, 1, "UserManager.User " + user.UserID + "save failed " + e.Message);
                return false;
            }
        }

        /// <summary>
        ///  Saves a new user to the persistence source.
        ///  Database will generate the user key
        /// </summary>
        /// <param name="user">the user to save</param>
        /// <returns>True if the user was saved.</returns>
        public bool saveNewUser(User user)
        {
			try
			{
				if (userPersistence.saveNewUser(user))
				{
					//New record will have updated object with the new details, so add it into the dictionary
					_userDict.Add(user.UserID, user);
					return true;
				}
				else return false; 
			}
			catch (Exception e)
			{
				LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.ERROR, 1, "UserManager.User " + user.UserID + "save failed " + e.Message);
				return false;
			}
        }

        /// <summary>
        /// Deletes a user from the persistence source.
        /// </summary>
        /// <param name="user">the user to delete</param>
        /// <returns>True if the user was deleted</returns>
        public bool DeleteUser(int userID)
        {
            try
            {
                if (userPersistence.deleteUser(userID))
                {
                    _userDict.Remove(userID);
                    return true;
                }
                else return false;
            }
            catch (Exception e)
            {
                LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.ERROR, 1, "UserManager.User " + userID + "delete failed " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// logs the user in to the system.
        /// </summary>
        /// <param name="username">The username the user is accessing the system with</param>
        /// <param name="password">the password the user is accessing the system with</param>
        /// <returns>A variable of User if a matching user is found.</returns>
        public User CheckUser(string username, string password)
        {
            try
            {
                foreach (KeyValuePair<int, User> user in _userDict)
                {
                    if (user.Value.UserName.Equals(username) && user.Value.Password.Equals(password))
                    {
                        if (user.Value.Active)
                        {
                            return user.Value;
                        }
                        else return null;
                    }
                }
                return null;
            }
            catch (Exception e)
            {
                LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.ERROR, 1, "UserManager.CheckUser " + username + "login failed " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// Logs the user out of the system
        /// LoggedIn Flag has no backing database so it's always reset on TS restart
        /// </summary>
        /// <param name="user">The user that is logging out</param>
        /// <returns>True if the user was logged out</returns>
        public bool logOut(User user)
        {
            try
            {
                user.LoggedIn = false;
                LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.INFORMATION, 1, "User " + user.UserID + "has logged out");
                return true;
            }
            catch (Exception e)
            {
                LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.ERROR, 1, "UserManager.User " + user.UserID + "logged out failed " + e.Message);
                return false;
            }
        }

        #endregion // end public interface methods

        #region private methods

        /// <summary>
        /// Builds a user for the caller.
        /// </summary>
        /// <param name="username">Username of the the user</param>
        /// <param name="password">Password of the user</param>
        /// <param name="validTo">The validity of the user's login</param>
        /// <param name="fullname">The name of the person that the user is setup for</param>
        /// <param name="title">The title of the person</param>
        /// <param name="phone">The phone number of the user</param>
        /// <param name="email">The email address of the user</param>
        /// <param name="userTemplate">The template user if this is being done with a user template</param>
        /// <param name="department">The department the user belongs to</param>
        /// <returns>the constructed user</returns>
        private User BuildUser(string username, string password, int userID, DateTime passwordChangeDate, DateTime validFrom, DateTime validTo, string fullName, string title, string department, string contactNo, string email, bool active, User.userTypes type, string notes)
        {
            try
            {
                if ((username == null) || (password == null) || (fullName == null))
                    return null;
                if ((username.Length == 0) ||
                    (password.Length < 4) ||
                    (fullName.Length == 0))
                    return null;

                User user = new User(-1, username, password, active, type, validFrom, validTo, fullName, title, department, contactNo, email, notes);

                return user;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Retrieve a users full name
        /// </summary>
        /// <param name="userId"></param>
        /// <returns>Full name on success, empty string if not found</returns>
        public string GetName(int userId)
        {
            try
            {
                return _userDict[userId].FullName;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

		/// <summary>
		/// The database generates the user id when the user is saved.
		/// </summary>
		/// <returns>Always 0.</returns>
		private int getNextUserID()
		{
			return 0;
        }

        /// <summary>
        /// Returns a read only representation of the user list suitable
        /// for iterating only.
        /// </summary>
        /// <returns>Read only version of the user list.</returns>
        public ReadOnlyDictionary<int, User> GetReadOnlyUserList()
        {
            return new ReadOnlyDictionary<int, User>(_userDict);
        }
        #endregion // end private methods
    }
}
