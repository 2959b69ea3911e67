using System;
using System.Collections.Generic;
using Elnevex.SigNETPro.Business.Entity;
using Elnevex.SigNETPro.TechnicalServices.LogManager;
using Elnevex.SigNETPro.TechnicalServices.UserManagement;
using Elnevex.SigNETPro.TechnicalServices.Utility;
using LogManager = Elnevex.SigNETPro.TechnicalServices.LogManager;


namespace Elnevex.SigNETPro.UIServices.ClientEntityManager
{
    /// <summary>
    /// The classes in the ClientServices namespace provide access to server data, as 
    /// it represents that data at any time on the client side. Because the client and the
    /// server operate in an environment that is not "real time", data access of some form
    /// is needed in the client area.
    /// </summary>
    /// <remarks>The classes in this namespace represent a mirror copy of appropriate data 
    /// (based on the client's access levels) in the server. This mirror copy can leave the 
    /// client in an inconsistent state / unsynchronized with the server. The server may also
    /// push data to the client in an attempt to rectify the situation.</remarks>
    public class ClientEntityManager
    {
        #region --Set: Data Members--

        #region --Set: Collections--
        /// <summary>
        /// Collection of entities
        /// </summary>
        private Dictionary<int, Entity> _entityDict;

        /// <summary>
        /// Collection of client entities
        /// </summary>
        private Dictionary<int, Entity> _entityClients;

        /// <summary>
        /// Collection of firmware versions
        /// </summary>
        private Dictionary<int, string> _firmwareVersions;

        /// <summary>
        /// Collection of panel types
        /// </summary>
        private Dictionary<int, string> _panelTypes;

        /// <summary>
        /// Collection of service companies
        /// </summary>
        private Dictionary<int, string> _serviceCompanies;
        #endregion

        #region --Set: Locking--
        /// <summary>
        /// object for sync lock
        /// </summary>
        private static object _syncLock = new object();
        #endregion

        /// <summary>
        /// The one instance of ClientEntityManager allowed in the system.
        /// </summary>
        /// <remarks>Singleton objects should reference locks in the acquisition of the instance</remarks>
        private static volatile ClientEntityManager _instance;

        /// <summary>
        /// Collection of users
        /// </summary>
        private Dictionary<int, User> _users;
        #endregion

        #region --Set: Properties--
        /// <summary>
        /// Singleton accessor for the ClientEntityManager class
        /// </summary>
        /// <remarks></remarks>
        public static ClientEntityManager Instance
        {
            // Double-checked creation of the single instance, as in LanguageResourceManager.
            get 
            {
                //if this is the first call then create a ClientEntityManager
                if (_instance == null)
                {
                    lock (_syncLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new ClientEntityManager();
                        }
                    }
                }
                return _instance;
            }
        }
        #endregion

        #region --Set: Constructor(s)--
         /// <summary>
         /// Default constructor
         /// </summary>
        private ClientEntityManager()
        {
            _entityDict = new Dictionary<int, Entity>();
            _entityClients = new Dictionary<int, Entity>();
            _firmwareVersions = new Dictionary<int, string>();
            _panelTypes = new Dictionary<int, string>();
            _serviceCompanies = new Dictionary<int, string>();
            _users = new Dictionary<int, User>();
        } // ClientEntityManager()
        #endregion

        #region --Set: Collection Access Methods--

        /// <summary>
        /// Method used to add an entity into the client entity manager
        /// </summary>
        /// <param name="entity">entity streamed from the server</param>
        /// <returns>the result of the add</returns>
        /// <remarks></remarks>
        public bool addEntity(Entity entity, bool sendToServer)
        {
            try
            {
                // A duplicate Uid throws here, so nothing is added to the other dictionaries and
                // false is returned.
                _entityDict.Add(entity.Uid, entity);
                if (entity.Type == Entity.entityType.CLIENT)
                {
                    _entityClients.Add(entity.Uid, entity);
                    return true;
                }
                else if (entity.Type == Entity.entityType.SERVICECOMPANY)
                {
                    // A service company is stored twice: as an entity, and its ID string under the
                    // same Uid in _serviceCompanies, replacing one that addServiceCompany stored.
                    _serviceCompanies[entity.Uid] = entity.ID;
                    return true;
                }// if entity.Type
                return true;
            }
            catch (Exception e)
            {
                // A null entity makes this line throw again from the catch.
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "ClientEntityManager.addEntity uid " + entity.Uid.ToString() + e.ToString());
                return false;
            }
        } //addEntity()

        /// <summary>
        /// Method used to check the existence of an entity within the client entity manager
        /// </summary>
        /// <param name="entity">entity to check for</param>
        /// <returns>true if entity exists</returns>
        public bool ContainsEntity(Entity entity, bool sendToServer)
        {
            try
            {
                if (_entityDict.ContainsKey(entity.Uid))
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
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "ClientEntityManager.ContainsEntity for uid " + entity.Uid.ToString() + e.ToString());
                return false;
            }
        }//ContainsEntity()

        /// <summary>
        /// Method used to return the uid of a panel that has the specified installation id
        /// </summary>
        /// <param name="installationId">installation id of the panel</param>
        /// <returns>uid of the panel with the installation id</returns>
        public int ContainsPanelByInstallationId(int installationId)
        {
            try
            {
                // Linear scan; the first panel with a matching installation id wins.
                foreach (KeyValuePair<int, Entity> item in _entityDict)
                {
                    if (item.Value.Type == Entity.entityType.PANEL)
                    {
                        if (((Panel)(item.Value)).InstallationID == installationId)
                        {
                            return item.Value.Uid;
                        }//if
                    }//if type is panel
                }//foreach
                // 0 means "not found", so a panel whose Uid is 0 cannot be told apart from a miss.
                return 0;
            }
            catch (Exception e)
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "ClientEntityManager.ContainsPanelByInstallationId for installation id " + installationId + " " + e.ToString());
                return 0;
            }
        }

        /// <summary>
        /// Method used to update an entity within the client entity manager
        /// </summary>
        /// <param name="entity">entity to be updated</param>
        /// <returns>result of the update</returns>
        public bool updateEntity(Entity entity, bool sendToServer)
        {
            try
            {
                // A new entity without children takes over the stored child list, so an update
                // from the server does not drop children already held here.
                if (_entityDict.ContainsKey(entity.Uid))
                {
                    // do this so that a partial entity is not saved to the manager as it will mean child entities will be lost
                    // they should turn up once the panel opens them - they get saved to the manager when they are closed
                    List<Entity> list = _entityDict[entity.Uid].GetChildList();
                    if (list.Count > 0)
                    {
                        entity.SetChildList(list);
                    }
                    // Replacing the entry keeps the key; the new object becomes the one every
                    // later GetEntity returns.
                    _entityDict[entity.Uid] = entity;
                    

                }//if contains key
                else
                {
                    _entityDict.Add(entity.Uid, entity);
                }
                if (entity.Type == Entity.entityType.CLIENT)
                {
                    // The indexer adds or replaces, so updating a client that was never added
                    // still records it.
                    _entityClients[entity.Uid] = entity;
                }
                else if (entity.Type == Entity.entityType.SERVICECOMPANY)
                {
                    _serviceCompanies[entity.Uid] = entity.ID;
                }

                return true;
            }
            catch (Exception e)
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "ClientEntityManager.updateEntity for uid " + entity.Uid + e.ToString());
                return false;
            }
        } //updateEntity()

        /// <summary>
        /// Method used to delete an entity within the client entity manager
        /// </summary>
        /// <param name="entity">entity to be deleted</param>
        /// <returns>result of the deletion</returns>
        public bool deleteEntity(Entity entity, bool sendToServer)
        {
            try
            {
                // Remove on a missing key is a no-op, so deleting an unknown entity still returns
                // true.
                _entityDict.Remove(entity.Uid);
                if (entity.Type == Entity.entityType.CLIENT)
                {
                    _entityClients.Remove(entity.Uid);
                }
                if (entity.Type == Entity.entityType.SERVICECOMPANY)
                {
                    _serviceCompanies.Remove(entity.Uid);
                }

                return true;
            }
            catch (Exception e)
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "ClientEntityManager.deleteEntity for uid " + entity.Uid + e.ToString());
                return false;
            }
        } //deleteEntity()

        /// <summary>
        /// Method used to get an entity from the entity manager
        /// </summary>
        /// <param name="uid">uid of the entity required</param>
        /// <returns>entity</returns>
        public Entity GetEntity(int uid)
        {
            try
            {
                // A missing uid throws, is logged as an error, and null comes back, so a lookup
                // miss fills the log.
                return _entityDict[uid];
            }
            catch (Exception e)
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "ClientEntityManager.GetEntity for uid " + uid + e.ToString());
                return null;
            }
        } //GetEntity()

        public string GetFirmwareVersion(int uid)
        {
            try
            {
                // A missing uid is logged and gives null.
                return _firmwareVersions[uid];
            }
            catch (Exception e)
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "ClientEntityManager.GetFirmwareVersion for uid " + uid + e.ToString());
                return null;
            }
        } //GetFirmwareVersion()

        /// <summary>
        /// Reverse lookup by exact, case-sensitive text; 0 means no match.
        /// </summary>
        public int GetFirmwareVersion(string ver)
        {
            try
            {
                foreach (KeyValuePair<int, string> item in _firmwareVersions)
                {
                    if (item.Value == ver)
                    {
                        return item.Key;
                    }//if
                }//foreach
                return 0;
            }
            catch (Exception e)
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "ClientEntityManager.GetFirmwareVersion for version " + ver + " " + e.ToString());
                return 0;
            }
        } //GetFirmwareVersion()

        public string GetClient(int uid)
        {
            try
            {
                // Uids of zero or below give an empty string without a lookup; a positive uid not
                // held gives null.
                if (uid > 0)
                {
                    return _entityClients[uid].ID;
                }//if
                return string.Empty;
            }
            catch (Exception e)
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "ClientEntityManager.GetClient for uid " + uid + e.ToString());
                return null;
            }
        } //GetClient()

        public string GetPanelType(int uid)
        {
            try
            {
                return _panelTypes[uid];
            }
            catch (Exception e)
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "ClientEntityManager.GetPanelType for uid " + uid + e.ToString());
                return null;
            }
        } //GetPanelType()

        /// <summary>
        /// Reverse lookup of a panel type name; 0 means no match.
        /// </summary>
        public int GetPanelType(string name)
        {
            try
            {
                foreach (KeyValuePair<int, string> item in _panelTypes)
                {
                    if (item.Value == name)
                    {
                        return item.Key;
                    }//if
                }//foreach
                return 0;
            }
            catch (Exception e)
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "ClientEntityManager.GetFirmwareVersion for version " + name + " " + e.ToString());
                return 0;
            }
        } //GetPanelType()


        public string GetServiceCompany(int uid)
        {
            try
            {
                // Same rule as GetClient: zero or below gives empty, unknown positive gives null.
                if (uid > 0)
                {
                    return _serviceCompanies[uid];
                }//if
                return string.Empty;
            }
            catch (Exception e)
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "ClientEntityManager.GetServiceCompany for uid " + uid + e.ToString());
                return null;
            }
        } //GetServiceCompany()

        public bool addFirmwareVersion(int uid, string name)
        {
            try
            {
                // A uid already present makes Add throw, and false is returned with the first name
                // kept.
                _firmwareVersions.Add(uid, name);
                return true;
            }
            catch (Exception e)
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "ClientEntityManager.addFirmwareVersion for uid " + uid + e.ToString());
                return false;
            }
        } //addFirmwareVersion()

        public bool addPanelType(int uid, string name)
        {
            try
            {
                _panelTypes.Add(uid, name);
                return true;
            }
            catch (Exception e)
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "ClientEntityManager.addPanelType for uid " + uid + e.ToString());
                return false;
            }
        } //addPanelType()

        public bool addServiceCompany(int uid, string name)
        {
            try
            {
                // Fails when the Uid was already filled by addEntity or updateEntity for a service
                // company.
                _serviceCompanies.Add(uid, name);
                return true;
            }
            catch (Exception e)
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "ClientEntityManager.addServiceCompany for uid" + uid + e.ToString());
                return false;
            }
        }//addServiceCompany()

        public ReadOnlyDictionary<int, Entity> GetReadOnlyEntityDict()
        {
            try
            {
                // The wrapper reads through to the live dictionary, so later changes here show in
                // it, and changing the dictionary while a caller enumerates the wrapper throws.
                return new ReadOnlyDictionary<int, Entity>(_entityDict);
            }
            catch (Exception e)
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "ClientEntityManager.GetReadOnlyEntityDict " + e.ToString());
                return null;
            }
        } //GetReadOnlyEntityDict()

        public ReadOnlyDictionary<int, Entity> GetReadOnlyEntityClientDict()
        {
            try
            {
                return new ReadOnlyDictionary<int, Entity>(_entityClients);
            }
            catch (Exception e)
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "ClientEntityManager.GetReadOnlyEntityClientDict " + e.ToString());
                return null;
            }
        } //GetReadOnlyEntityClientDict()

        public ReadOnlyDictionary<int, string> GetReadOnlyFirmwareVersionDict()
        {
            try
            {
                return new ReadOnlyDictionary<int, string>(_firmwareVersions);
            }
            catch (Exception e)
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "ClientEntityManager.GetReadOnlyFirmwareVersionDict " + e.ToString());
                return null;
            }
        } //GetReadOnlyFirmwareVersionDict()

        public ReadOnlyDictionary<int, string> GetReadOnlyPanelTypesDict()
        {
            try
            {
                return new ReadOnlyDictionary<int, string>(_panelTypes);
            }
            catch (Exception e)
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "ClientEntityManager.GetReadOnlyPanelTypesDict " + e.ToString());
                return null;
            }
        } //GetReadOnlyPanelTypesDict()

        public ReadOnlyDictionary<int, string> GetReadOnlyServiceCompanyDict()
        {
            try
            {
                return new ReadOnlyDictionary<int, string>(_serviceCompanies);
            }
            catch (Exception e)
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "ClientEntityManager.GetReadOnlyServiceCompanyDict " + e.ToString());
                return null;
            }
        } //GetReadOnlyServiceCompanyDict()

        /// <summary>
        /// Method used to get read only list of the users
        /// </summary>
        /// <returns>read only list of the users</returns>
        public ReadOnlyDictionary<int,User> GetReadOnlyUserDict()
        {
            try
            {
                return new ReadOnlyDictionary<int, User>(_users);
            }//try
            catch(Exception e)
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "ClientEntityManager.GetReadOnlyUserDict " + e.ToString());
                return null;
            }//catch
        }//GetReadOnlyUserDict()

        /// <summary>
        /// Method used to add a user into the client entity manager
        /// </summary>
        /// <param name="user">user streamed from the server</param>
        /// <param name="sendToServer">value whether to update the server or not</param>
        /// <returns>the result of the add</returns>
        /// <remarks></remarks>
        public bool addUser(User user, bool sendToServer)
        {
            try
            {
                // A duplicate UserID throws and false is returned; updateUser adds or replaces
                // instead.
                _users.Add(user.UserID, user);
                return true;
            }
            catch (Exception e)
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "ClientEntityManager.addUser uid " + user.UserID.ToString() + " " + e.ToString());
                return false;
            }
        } //addUser()

        /// <summary>
        /// Method used to check the existence of a user within the client entity manager
        /// </summary>
        /// <param name="user">user to check for</param>
        /// <returns>true if user exists</returns>
        public bool ContainsUser(User user, bool sendToServer)
        {
            try
            {
                if (_users.ContainsKey(user.UserID))
                { 
                    return true;
                }
                else
                {
                    return false;
                }//else
            }//try
            catch (Exception e)
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "ClientEntityManager.ContainsUser for uid " + user.UserID.ToString() + " " + e.ToString());
                return false;
            }//catch
        }//ContainsUser()

        /// <summary>
        /// Method used to update a user within the client entity manager
        /// </summary>
        /// <param name="user">user to be updated</param>
        /// <param name="sendToServer">value whether to update the server or not</param>
        /// <returns>result of the update</returns>
        public bool updateUser(User user, bool sendToServer)
        {
            try
            {
                // Adds the user when absent, replaces it when present.
                if (_users.ContainsKey(user.UserID))
                {
                    _users[user.UserID] = user;					
                }//if contains key
                else
                {
                    _users.Add(user.UserID, user);
                }
                return true;
            }
            catch (Exception e)
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "ClientEntityManager.updateUser for uid " + user.UserID + " " + e.ToString());
                return false;
            }
        } //updateUser()

        /// <summary>
        /// Method used to delete a user within the client entity manager
        /// </summary>
        /// <param name="user">user to be deleted</param>
        /// <param name="sendToServer">value whether to update the server or not</param>
        /// <returns>result of the deletion</returns>
        public bool deleteUser(User user, bool sendToServer)
        {
            try
            {
                // Removing an unknown user still returns true.
                _users.Remove(user.UserID);
                return true;
            }
            catch (Exception e)
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "ClientEntityManager.deleteUser for uid " + user.UserID + " " + e.ToString());
                return false;
            }
        } //deleteUser()

        /// <summary>
        /// Method used to get a user from the client entity manager
        /// </summary>
        /// <param name="uid">uid of the user required</param>
        /// <returns>user</returns>
        public User GetUser(int uid)
        {
            try
            {
                // A missing uid is logged as an error and null is returned.
                return _users[uid];
            }
            catch (Exception e)
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "ClientEntityManager.GetUser for uid " + uid + " " + e.ToString());
                return null;
            }
        } //GetUser()

        /// <summary>
        /// Empties the whole mirror, so every lookup misses until data is loaded from the server
        /// again.
        /// </summary>
        public void ClearCollections()
        {
            try
            {
                _entityDict.Clear();
                _entityClients.Clear();
                _firmwareVersions.Clear();
                _panelTypes.Clear();
                _serviceCompanies.Clear();
                _users.Clear();
            }
            catch (Exception e)
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "ClientEntityManager.ClearCollections " + e.ToString());
            }
        } //ClearCollections()


        #endregion

    }//class ClientEntityManager

    #region XML comments

    /// <summary>
    /// The classes in the ClientServices namespace provide access to server data, as 
    /// it represents that data at any time on the client side. Because the client and the
    /// server operate in an environment that is not "realtime", data access of some form
    /// is needed in the client area.
    /// </summary>
    /// <remarks>The classes in this namespace represent a mirror copy of appropriate data 
    /// (based on the client's access levels) in the server. This mirror copy can leave the 
    /// client in an inconsistent state / unsynchronized with the server. The server may also
    /// push data to the client in an attempt to rectify the situation.</remarks>
    /// 

    [System.Runtime.CompilerServices.CompilerGenerated]
    internal class NamespaceDoc
    {
    }

    #endregion
}
