/*
 * Keeps one process-wide, in-memory map of User objects keyed by UserID. The map is created lazily
 * through a double-checked lock in the Instance property. Callers add, replace, remove, look up
 * and list users through that single instance, and all of them share the one dictionary. Each
 * method catches any exception, logs it at ERROR level through LogManager, and returns false or
 * null instead of throwing.
 */
using System;
using System.Collections.Generic;
using Elnevex.SigNETPro.TechnicalServices.LogManager;
using Elnevex.SigNETPro.TechnicalServices.Utility;
using Elnevex.SigNETPro.TechnicalServices.UserManagement;

namespace Elnevex.SigNETPro.UIServices.ClientUserManager
{
    /// <summary>
    /// This class holds the users that need to be always resident in memory on the client
    /// There is a single instance of this class
    /// 
    /// </summary>
    public class ClientUserManager
    {
        private Dictionary<int,User> _userDict;
		#region singleton definition 

		/// <summary>
		/// Volatile, so a thread that sees a non-null value on the unlocked check also sees a fully
		/// constructed object.
		/// </summary>
		private static volatile ClientUserManager _instance;
		private static object _syncLock = new object();
       
		/// <summary>
		/// method to return instance of this singleton class
		/// </summary>
		public static ClientUserManager Instance
		{
			get
			{
				// The first check skips the lock once the instance exists. The second check inside
				// the lock stops two threads that both saw null from each creating an instance.
				if (_instance == null)
                {
                    lock (_syncLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new ClientUserManager();
                        }
                    }
				}
				return _instance;
			}
		}
        #endregion

        /// <summary>
        /// Private, so the Instance property is the only way to obtain an object.
        /// </summary>
        private ClientUserManager()
		{
            _userDict = new Dictionary<int,User>();
        }

        public bool addUser(User user, bool sendToServer)
        {
            try
            {
                // Dictionary.Add throws on a duplicate key, so adding a UserID that is already
                // present logs an error, returns false and leaves the stored entry unchanged.
                _userDict.Add(user.UserID, user);

                return true;
            }
            catch (Exception e)
            {
              LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "ClientUserManager.addUser uid " + user.UserID + e.ToString());
              return false;
            }
        }

        public bool ContainsUser(User user, bool sendToServer)
        {
            try
            {
                if (_userDict.ContainsKey(user.UserID))
                { return true; }

                return false;
            }
            catch (Exception e)
            {
                LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "ClientUserManager.ContainsUser for uid " + user.UserID + e.ToString());
                return false;
            }

        }

        public bool updateUser(User user, bool sendToServer)
        {
            try
            {
                // Works as insert-or-replace: an existing UserID has its entry overwritten and a
                // new one is added, and both cases return true.
                if (_userDict.ContainsKey(user.UserID))
                {
                    _userDict[user.UserID] = user;
                }
                else
                {
                   _userDict.Add(user.UserID, user);
                }

                return true;
            }
            catch (Exception e)
            {
                LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "ClientEntityManager.updateUser for uid " + user.UserID + e.ToString());
                return false;
            }
        }

        public bool deleteUser (int uid, bool sendToServer)
        {
            try
            {
               // Remove returns false for an absent key rather than throwing, so deleting an
               // unknown uid still reports true.
               _userDict.Remove(uid);

                return true;
            }
            catch (Exception e)
            {
                LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "ClientEntityManager.deleteUser for uid " + uid + e.ToString());
                return false;
            }
        }
            
        public User GetUser(int uid)
        {
            try
            {
                // An absent uid raises KeyNotFoundException, which is logged and turned into a
                // null result.
                return _userDict[uid];
            }
            catch (Exception e)
            {
                LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "ClientEntityManager.GetUser for uid " + uid + e.ToString());
                return null;
            }
        }

        public ReadOnlyDictionary<int, User> GetReadOnlyUserDict()
        {
            try
            {
                // A null result means only that constructing the read-only wrapper threw an
                // exception.
                return new ReadOnlyDictionary<int,User>(_userDict);
            }
            catch (Exception e)
            {
                LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "ClientUserManager.GetReadOnlyUserDict " + e.ToString());
                return null;
            }
        }
}
}
