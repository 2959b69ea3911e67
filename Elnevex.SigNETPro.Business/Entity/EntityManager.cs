/*
 * Keeps an in-memory cache of entity tree nodes (generic nodes, panels, clients and service
 * companies) keyed by entity uid and keeps it in step with SQL tables through DatabaseManager. It
 * also stores and fetches panel installation binaries, engineer diffgrams, log lines, panel type
 * names and firmware version names. One lazily created instance holds all state: its constructor
 * reads firmware names from a text file, while LoadEntities and LoadPanelTypes must be called
 * before GetEntity or GetLongPanelType can find anything. Adding and updating write the Entity row
 * and the matching subtype row in one transaction and touch the cache only after the commit, while
 * deleting only flags the Entity row and drops the cached object. Most methods open their own
 * DatabaseManager, close it in a finally block, log exceptions and return false, null, 0 or an
 * empty result instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Text;
using System.Threading;
using System.Data.Common;
using System.IO;
using System.Diagnostics.CodeAnalysis;
using Elnevex.SigNETPro.TechnicalServices;
using Elnevex.SigNETPro.TechnicalServices.Utility;
using Elnevex.SigNETPro.TechnicalServices.DatabaseManager;
using Elnevex.SigNETPro.TechnicalServices.LogManager;
using Elnevex.SigNETPro.TechnicalServices.UserManagement;
using System.Reflection;

namespace Elnevex.SigNETPro.Business.Entity
{
    /// <summary>
    ///  <para>Overview : This class manages the entity tree (which holds panels, clients, service companys and generic entities)</para>
    /// </summary>
    public class EntityManager
    {
        #region Private Members

        /// <summary>
        /// Lock object for the double-checked creation of the single instance; it is static because
        /// it must exist before any instance does.
        /// </summary>
        static private object _syncLock = new object();
    
        /// <summary>
        /// Cache of every loaded, non-deleted entity keyed by its Entity table Uid. Values are
        /// Panel, Client, ServiceCompany or Generic objects, so callers check Type before casting.
        /// Most reads and writes lock on this dictionary itself, while the writer methods also
        /// serialise on the instance lock.
        /// </summary>
        private Dictionary<int, Entity> _entityDict;
        /// <summary>
        /// Firmware version names keyed by number, filled only by LoadFirmwareVersionsFile from the
        /// constructor, so once cleanUp empties it, it stays empty for the life of the instance.
        /// </summary>
        private Dictionary<int, string> _firmwareVersionDict;
        /// <summary>
        /// Panel type names keyed by PanelType Uid, filled only by LoadPanelTypes and read by
        /// GetLongPanelType.
        /// </summary>
        private Dictionary<int, string> _panelTypeDict;

        /// <summary>
        /// volatile so that a thread seeing a non-null reference outside the lock also sees a fully
        /// constructed object.
        /// </summary>
        private static volatile EntityManager _instance;
        private LogManager _logManager;

        #endregion


        #region Public Properties
        /// <summary>
        /// Used to the create the instance of the singleton EntityManager
        /// </summary>
        public static EntityManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    // The first null check skips the lock once the instance exists; the second
                    // one, inside the lock, stops two threads that both saw null from each
                    // building an instance.
                    lock (_syncLock)
                    {
                        if (_instance == null) _instance = new EntityManager();
                    }
                }
                return _instance;
            }
        }
        #endregion


        #region Constructor/Destructor

        /// <summary>
        /// Private Contructor
        /// </summary>
        private EntityManager()
        {
            // The dictionaries must exist before LoadFirmwareVersionsFile runs, because that
            // method adds into _firmwareVersionDict; the entity and panel type caches stay empty
            // until LoadEntities and LoadPanelTypes are called.
            _entityDict = new Dictionary<int, Entity>();
            _firmwareVersionDict = new Dictionary<int, string>();
            _panelTypeDict = new Dictionary<int, string>();
            // Fetched once here and used for logging by every other method.
            _logManager = LogManager.Instance;
            LoadFirmwareVersionsFile();
        }
        #endregion


        #region Public Interface 

        


        /// <summary>
        /// loads all entities from db into Entity manager
        /// </summary>
        /// <returns></returns>
        public bool LoadEntities()
        {
            // Reads every Entity row with Deleted=0, builds the subclass its Type column names,
            // fills the shared columns by position, and for panels, clients and service companies
            // runs a second query on its own connection to read the subtype row. A row that throws
            // part way is logged and the loop moves on, so the cache can end up with fewer
            // entities than the table. The result is false only when the first query cannot be run
            // or the read loop fails outside the per-row guard.
            DbDataReader dataReader = null;
            DbDataReader dataReader2 = null;
            Entity entity;
            int type;
            DatabaseManager dbMgr = null;
            DatabaseManager dbMgr2 = null;



            try
            {
                // This connection and its reader stay open for the whole loop and are closed only
                // in the outer finally.
                dbMgr = new DatabaseManager();
                dataReader = dbMgr.ExecuteReader("select * from entity where Deleted=0");

                // A null reader means the query could not be run; the cache is left exactly as it
                // was.
                if (dataReader == null) return false;
                while (dataReader.Read())
                {
                    // Per-row guard: any exception raised while reading one row is logged by the
                    // catch below and the loop continues with the next row.
                    try
                    {
                        try
                        {
                            // Entity columns are read by position, so this code depends on the
                            // table's column order: 0 Uid, 1 ParentUid, 2 ID, 3 Description, 4 to
                            // 7 icon X, Y, width and height, 8 Type, 9 Deleted, 10 Icon, 11
                            // Background.
                            type = (int)dataReader[8];
                        }
                        catch (Exception e)
                        {
                            // A NULL or non-integer Type becomes 0; unless 0 is one of the named
                            // type codes, the default case below then builds a Generic.
                            type = 0;
                            _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default generic.Type to 0 " + e.ToString());
                        }
                        // Every row gets an object, even one with a type code not listed here, so
                        // it can be cached; the second switch further down is where unknown codes
                        // are logged.
                        switch (type)
                        {
                            case (int)Entity.entityType.GENERIC:
                                entity = new Generic();
                                break;
                            case (int)Entity.entityType.PANEL:
                                entity = new Panel();
                                break;
                            case (int)Entity.entityType.CLIENT:
                                entity = new Client();
                                break;
                            case (int)Entity.entityType.SERVICECOMPANY:
                                entity = new ServiceCompany();
                                break;
                            default:
                                entity = new Generic();
                                break;
                        }

                        // Uid, ParentUid, ID and Description have no fallback: a NULL in any of
                        // them throws, the per-row catch logs it and the row is never cached
                        // because the Add below is not reached.
                        entity.Uid = (int)dataReader[0];
                        entity.ParentID = (int)dataReader[1];
                        entity.ID = (string)dataReader[2];
                        entity.Description = (string)dataReader[3];
                        // Each optional column is cast in its own try, so a NULL (DBNull fails the
                        // cast) costs one default value and one log line rather than the whole
                        // row.
                        try
                        {
                            entity.IconX = (int)dataReader[4];
                        }
                        catch (Exception e)
                        {
                            entity.IconX = 0;
                            _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default generic.IconX to 0 for uid " + entity.Uid + " " + e.ToString());
                        }
                        try
                        {
                            entity.IconY = (int)dataReader[5];
                        }
                        catch (Exception e)
                        {
                            entity.IconY = 0;
                            _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default generic.IconY to 0 for uid " + entity.Uid + " " + e.ToString());
                        }
                        try
                        {
                            entity.IconWidth = (int)dataReader[6];
                        }
                        catch (Exception e)
                        {
                            entity.IconWidth = 0;
                            _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default generic.IconWidth to 0 for uid " + entity.Uid + " " + e.ToString());
                        }
                        try
                        {
                            entity.IconHeight = (int)dataReader[7];
                        }
                        catch (Exception e)
                        {
                            entity.IconHeight = 0;
                            _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default generic.IconHeight to 0 for uid " + entity.Uid + " " + e.ToString());
                        }
                        try
                        {
                            // The query already filters on Deleted=0, so this normally reads
                            // false; the fallback is also false.
                            entity.Deleted = (bool)dataReader[9];
                        }
                        catch (Exception e)
                        {
                            entity.Deleted = false;
                            _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default generic.Deleted to 0 for uid " + entity.Uid + " " + e.ToString());
                        }
                        try
                        {
                            // Icon and Background fall back to empty strings, while the other
                            // optional Entity columns fall back to 0 or false.
                            entity.Icon = (string)dataReader[10];
                        }
                        catch (Exception e)
                        {
                            entity.Icon = "";
                            _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default generic.Icon to 0 for uid " + entity.Uid + " " + e.ToString());
                        }
                        try
                        {
                            entity.Background = (string)dataReader[11];
                        }
                        catch (Exception e)
                        {
                            entity.Background = "";
                            _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default generic.Background to 0 for uid " + entity.Uid + " " + e.ToString());
                        }


                        // The object is cached before its subtype row is read, so a failure in the
                        // subtype read still leaves a partly filled object in the cache. Add
                        // throws when the Uid is already present, for example when LoadEntities
                        // runs again without cleanUp; the per-row catch then logs it and the
                        // earlier object stays.
                        _entityDict.Add(entity.Uid, entity);


                        // Type is cast again here without a fallback; when the earlier cast
                        // failed, this one throws too, and the entity, already cached as a
                        // Generic, skips the subtype read.
                        switch ((int)dataReader[8])
                        {
                            case (int)Entity.entityType.GENERIC:
                                break;
                            case (int)Entity.entityType.PANEL:
                                // A second DatabaseManager is opened while the outer reader stays
                                // open on the first one; the per-row finally closes it whatever
                                // path the row takes.
                                dbMgr2 = new DatabaseManager();
                                // The join on Entity.Deleted = 0 repeats the outer filter. Only
                                // the first matching Panel row is read, so any further Panel row
                                // for the same entity is ignored.
                                dataReader2 = dbMgr2.ExecuteReader("SELECT Panel.* FROM Panel, Entity Where Panel.EntityUID = Entity.Uid And (Entity.Deleted = 0) And EntityUID =" + dataReader[0]);

                                // A null reader leaves the panel with its constructor defaults;
                                // the per-row finally still closes the second manager.
                                if (dataReader2 == null) break;
                                if (dataReader2.Read())
                                {
                                    // The object is a Panel because the first switch built one for
                                    // this same type code.
                                    Panel panelEntity = (Panel)entity;
                                    // PanelUid is the Panel table's own key, not the entity Uid:
                                    // UpdateEntity and MoveEntity address the Panel row by it,
                                    // while the installation methods match Panel.EntityUID. It has
                                    // no fallback, so a NULL here sends the row to the per-row
                                    // catch.
                                    panelEntity.PanelUid = (int)dataReader2[0];

                                    // Panel columns by position: 0 Uid, 1 InstallationID, 2
                                    // ClientID, 3 Type, 4 FirmwareVersion, 5 IPAddress, 6 Port, 7
                                    // and 8 phone numbers, 9 Name, 10 to 12 address lines, 13
                                    // Town, 14 PostCode, 15 Country, 16 OnSiteLocation, 17
                                    // CurrentConfigurationID, 18 TimeZone, 19 Notes, 20
                                    // LastEventLogEntry, 21 StartWindow, 22 EndWindow, 23
                                    // EntityUid, 24 Password, 25 InSyncWithPanel, 26 TimeSync, 27
                                    // SerialNumber, 28 ServiceCompanyID.
                                    try
                                    {
                                        panelEntity.InstallationID = (int)dataReader2[1];
                                    }
                                    catch (Exception e)
                                    {
                                        panelEntity.InstallationID = 0;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default panel.SerialNumber to 0 for uid " + entity.Uid + " " + e.ToString());
                                    }
                                    try
                                    {
                                        panelEntity.ClientID = (int)dataReader2[2];
                                    }
                                    catch (Exception e)
                                    {
                                        panelEntity.ClientID = 0;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default panel.ClientID to 0 for uid " + entity.Uid + " " + e.ToString());
                                    }

                                    try
                                    {
                                        panelEntity.PanelType = (int)dataReader2[3];
                                    }
                                    catch (Exception e)
                                    {
                                        // PanelType and FirmwareVersion fall back to 1 rather than
                                        // 0 when the column cannot be cast.
                                        panelEntity.PanelType = 1;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default panel.paneltype to empty for uid " + entity.Uid + " " + e.ToString());
                                    }
                                    try
                                    {
                                        panelEntity.FirmwareVersion = (int)dataReader2[4];
                                    }
                                    catch (Exception e)
                                    {
                                        panelEntity.FirmwareVersion = 1;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default panel.FirmwareVersion to empty for uid " + entity.Uid + " " + e.ToString());
                                    }

                                    try
                                    {
                                        panelEntity.IPAddress = (string)dataReader2[5];
                                    }
                                    catch (Exception e)
                                    {
                                        panelEntity.IPAddress = string.Empty;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default panel.IPAddress to 0 for uid " + entity.Uid + " " + e.ToString());
                                    }
                                    try
                                    {
                                        panelEntity.Port = (int)dataReader2[6];
                                    }
                                    catch (Exception e)
                                    {
                                        panelEntity.Port = 0;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default panel.Port to 0 for uid " + entity.Uid + " " + e.ToString());
                                    }
                                    try
                                    {
                                        panelEntity.PhoneNumber1 = (string)dataReader2[7];
                                    }
                                    catch (Exception e)
                                    {
                                        panelEntity.PhoneNumber1 = string.Empty;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default panel.PhoneNumber1 to 0 for uid " + entity.Uid + " " + e.ToString());
                                    }
                                    try
                                    {
                                        panelEntity.PhoneNumber2 = (string)dataReader2[8];
                                    }
                                    catch (Exception e)
                                    {
                                        panelEntity.PhoneNumber2 = string.Empty;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default panel.PhoneNumber2 to empty for uid " + entity.Uid + " " + e.ToString());
                                    }
                                    try
                                    {
                                        panelEntity.Name = (string)dataReader2[9];
                                    }
                                    catch (Exception e)
                                    {
                                        panelEntity.Name = string.Empty;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default panel.Name to empty for uid " + entity.Uid + " " + e.ToString());
                                    }
                                    try
                                    {
                                        panelEntity.Address1 = (string)dataReader2[10];
                                    }
                                    catch (Exception e)
                                    {
                                        panelEntity.Address1 = string.Empty;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default panel.Address1 to empty for uid " + entity.Uid + " " + e.ToString());
                                    }
                                    try
                                    {
                                        panelEntity.Address2 = (string)dataReader2[11];
                                    }
                                    catch (Exception e)
                                    {
                                        panelEntity.Address2 = string.Empty;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default panel.Address2 to empty for uid " + entity.Uid + " " + e.ToString());
                                    }
                                    try
                                    {
                                        panelEntity.Address3 = (string)dataReader2[12];
                                    }
                                    catch (Exception e)
                                    {
                                        panelEntity.Address3 = string.Empty;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default panel.Address3 to empty for uid " + entity.Uid + " " + e.ToString());
                                    }
                                    try
                                    {
                                        panelEntity.Town = (string)dataReader2[13];
                                    }
                                    catch (Exception e)
                                    {
                                        panelEntity.Town = string.Empty;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default panel.Town to empty for uid " + entity.Uid + " " + e.ToString());
                                    }
                                    try
                                    {
                                        panelEntity.PostCode = (string)dataReader2[14];
                                    }
                                    catch (Exception e)
                                    {
                                        panelEntity.PostCode = string.Empty;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default panel.PostCode to empty for uid " + entity.Uid + " " + e.ToString());
                                    }
                                    try
                                    {
                                        panelEntity.Country = (string)dataReader2[15];
                                    }
                                    catch (Exception e)
                                    {
                                        panelEntity.Country = string.Empty;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default panel.Country to empty for uid " + entity.Uid + " " + e.ToString());
                                    }
                                    try
                                    {
                                        panelEntity.OnSiteLocation = (string)dataReader2[16];
                                    }
                                    catch (Exception e)
                                    {
                                        panelEntity.OnSiteLocation = string.Empty;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default panel.OnSiteLocation to empty for uid " + entity.Uid + " " + e.ToString());
                                    }
                                    try
                                    {
                                        panelEntity.CurrentConfigurationID = (int)dataReader2[17];
                                    }
                                    catch (Exception e)
                                    {
                                        panelEntity.CurrentConfigurationID = 0;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default panel.CurrentConfigurationID to empty for uid " + entity.Uid + " " + e.ToString());
                                    }
                                    try
                                    {
                                        panelEntity.TimeZone = (int)dataReader2[18];
                                    }
                                    catch (Exception e)
                                    {
                                        panelEntity.TimeZone = 0;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default panel.TimeZone to 0 for uid " + entity.Uid + " " + e.ToString());
                                    }
                                    try
                                    {
                                        panelEntity.Notes = (string)dataReader2[19];
                                    }
                                    catch (Exception e)
                                    {
                                        panelEntity.Notes = string.Empty;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default panel.Notes to 0 for uid " + entity.Uid + " " + e.ToString());
                                    }
                                    // A NULL date leaves the panel's default, which UpdateEntity writes back as NULL.
                                    try { panelEntity.LastEventLogEntry = (DateTime)dataReader2[20]; } catch (Exception) { }
                                    try { panelEntity.StartWindow = (DateTime)dataReader2[21]; } catch (Exception) { }
                                    try { panelEntity.EndWindow = (DateTime)dataReader2[22]; } catch (Exception) { }
                                    try
                                    {
                                        // EntityUid is taken from the Panel row rather than copied
                                        // from entity.Uid; UpdateEntity writes this value back
                                        // into Panel.EntityUID.
                                        panelEntity.EntityUid = (int)dataReader2[23];
                                    }
                                    catch (Exception e)
                                    {
                                        panelEntity.EntityUid = 0;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default Background to 0 for uid " + entity.Uid + " " + e.ToString());
                                    }
                                    try
                                    {
                                        panelEntity.Password = (string)dataReader2[24];
                                    }
                                    catch (Exception e)
                                    {
                                        panelEntity.Password = "";
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default Password to blank for uid " + entity.Uid + " " + e.ToString());
                                    }

                                    try
                                    {
                                        panelEntity.InSyncWithPanel = (bool)dataReader2[25];
                                    }
                                    catch (Exception e)
                                    {
                                        panelEntity.InSyncWithPanel = false;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default InSyncWithPanel to false for uid " + entity.Uid + " " + e.ToString());
                                    }

                                    try
                                    {
                                        panelEntity.TimeSync = (bool)dataReader2[26];
                                    }
                                    catch (Exception e)
                                    {
                                        panelEntity.TimeSync = false;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default TimeSync to false for uid " + entity.Uid + " " + e.ToString());
                                    }

                                    try
                                    {
                                        // SerialNumber is the only column whose failed cast is not
                                        // logged; it simply becomes empty.
                                        panelEntity.SerialNumber = (string)dataReader2[27];
                                    }
                                    catch (Exception)
                                    {
                                        panelEntity.SerialNumber = "";
                                    }


                                    try
                                    {
                                        panelEntity.ServiceCompanyID = (int)dataReader2[28];
                                    }
                                    catch (Exception e)
                                    {
                                        // ServiceCompanyID falls back to -1, unlike the other
                                        // numeric panel columns, which fall back to 0 or 1.
                                        panelEntity.ServiceCompanyID = -1;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default generic.ServiceCompanyID to -1 for uid " + entity.Uid + " " + e.ToString());
                                    }


                                }
                                dataReader2.Close();
                                dbMgr2.Close();

                                _entityDict[entity.Uid] = entity;
                                break;
                            case (int)Entity.entityType.CLIENT:

                                dbMgr2 = new DatabaseManager();
                                dataReader2 = dbMgr2.ExecuteReader("SELECT Client.* FROM Client, Entity Where Client.EntityUID = Entity.Uid And (Entity.Deleted = 0) And EntityUID =" + dataReader[0]);

                                if (dataReader2 == null) break;


                                if (dataReader2.Read())
                                {
                                    Client clientEntity = (Client)entity;
                                    // Client columns by position: 0 Uid, 1 AccountNumber, 2 Name,
                                    // 3 to 5 address lines, 6 Town, 7 PostCode, 8 Country, 9 Fax,
                                    // 10 Email, 11 ContactName, 12 and 13 contact phone numbers,
                                    // 14 ContactEmail, 15 Notes, 16 EntityUid. Unlike PanelUid,
                                    // ClientUid has a fallback of 0.
                                    try
                                    {
                                        clientEntity.ClientUid = (int)dataReader2[0];
                                    }
                                    catch (Exception e)
                                    {
                                        clientEntity.ClientUid = 0;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default client.ClientUid to 0 for uid " + entity.Uid + " " + e.ToString());
                                    }
                                    try
                                    {
                                        clientEntity.AccountNumber = (int)dataReader2[1];
                                    }
                                    catch (Exception e)
                                    {
                                        clientEntity.AccountNumber = 0;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default client.AccountNumber to 0 for uid " + entity.Uid + " " + e.ToString());
                                    }
                                    try
                                    {
                                        clientEntity.Name = (string)dataReader2[2];
                                    }
                                    catch (Exception e)
                                    {
                                        clientEntity.Name = string.Empty;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default client.Name to null for uid " + entity.Uid + " " + e.ToString());
                                    }
                                    try
                                    {
                                        clientEntity.Address1 = (string)dataReader2[3];
                                    }
                                    catch (Exception e)
                                    {
                                        clientEntity.Address1 = string.Empty;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default client.Address1 to empty for uid " + entity.Uid + " " + e.ToString());
                                    }
                                    try
                                    {
                                        clientEntity.Address2 = (string)dataReader2[4];
                                    }
                                    catch (Exception e)
                                    {
                                        clientEntity.Address2 = string.Empty;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default client.Address2 to empty for uid " + entity.Uid + " " + e.ToString());
                                    }
                                    try
                                    {
                                        clientEntity.Address3 = (string)dataReader2[5];
                                    }
                                    catch (Exception e)
                                    {
                                        clientEntity.Address3 = string.Empty;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default client.Address3 to empty for uid " + entity.Uid + " " + e.ToString());
                                    }
                                    try
                                    {
                                        clientEntity.Town = (string)dataReader2[6];
                                    }
                                    catch (Exception e)
                                    {
                                        clientEntity.Town = string.Empty;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default client.Town to empty for uid " + entity.Uid + " " + e.ToString());
                                    }
                                    try
                                    {
                                        clientEntity.PostCode = (string)dataReader2[7];
                                    }
                                    catch (Exception e)
                                    {
                                        clientEntity.PostCode = string.Empty;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default client.PostCode to empty for uid " + entity.Uid + " " + e.ToString());
                                    }
                                    try
                                    {
                                        clientEntity.Country = (string)dataReader2[8];
                                    }
                                    catch (Exception e)
                                    {
                                        clientEntity.Country = string.Empty;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default client.Country to empty for uid " + entity.Uid + " " + e.ToString());
                                    }
                                    try
                                    {
                                        clientEntity.Fax = (string)dataReader2[9];
                                    }
                                    catch (Exception e)
                                    {
                                        clientEntity.Fax = string.Empty;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default client.Fax to empty for uid " + entity.Uid + " " + e.ToString());
                                    }
                                    try
                                    {
                                        clientEntity.Email = (string)dataReader2[10];
                                    }
                                    catch (Exception e)
                                    {
                                        clientEntity.Email = string.Empty;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default client.Email to empty for uid " + entity.Uid + " " + e.ToString());
                                    }
                                    try
                                    {
                                        clientEntity.ContactName = (string)dataReader2[11];
                                    }
                                    catch (Exception e)
                                    {
                                        clientEntity.ContactName = string.Empty;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default client.ContactName to empty for uid " + entity.Uid + " " + e.ToString());
                                    }
                                    try
                                    {
                                        clientEntity.ContactPhoneNumber1 = (string)dataReader2[12];
                                    }
                                    catch (Exception e)
                                    {
                                        clientEntity.ContactPhoneNumber1 = string.Empty;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default client.ContactPhoneNumber1 to empty for uid " + entity.Uid + " " + e.ToString());
                                    }
                                    try
                                    {
                                        clientEntity.ContactPhoneNumber2 = (string)dataReader2[13];
                                    }
                                    catch (Exception e)
                                    {
                                        clientEntity.ContactPhoneNumber2 = string.Empty;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default client.ContactPhoneNumber2 to empty for uid " + entity.Uid + " " + e.ToString());
                                    }
                                    try
                                    {
                                        clientEntity.ContactEmail = (string)dataReader2[14];
                                    }
                                    catch (Exception e)
                                    {
                                        clientEntity.ContactEmail = "";
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default client.ContactEmail to empty for uid " + entity.Uid + " " + e.ToString());
                                    }
                                    try
                                    {
                                        clientEntity.Notes = (string)dataReader2[15];
                                    }
                                    catch (Exception e)
                                    {
                                        clientEntity.Notes = string.Empty;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default client.Notes to 0 for uid " + entity.Uid + " " + e.ToString());
                                    }
                                    try
                                    {
                                        // Read from the Client row, and written back unchanged by
                                        // UpdateEntity.
                                        clientEntity.EntityUid = (int)dataReader2[16];
                                    }
                                    catch (Exception e)
                                    {
                                        clientEntity.EntityUid = 0;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default client.EntityUid to 0 for uid " + entity.Uid + " " + e.ToString());
                                    }

                                }
                                dataReader2.Close();
                                dbMgr2.Close();

                                _entityDict[entity.Uid] = entity;
                                break;
                            case (int)Entity.entityType.SERVICECOMPANY:
                                dbMgr2 = new DatabaseManager();
                                dataReader2 = dbMgr2.ExecuteReader("SELECT ServiceCompany.* FROM ServiceCompany, Entity Where ServiceCompany.EntityUID = Entity.Uid And (Entity.Deleted = 0) And EntityUID =" + dataReader[0]);

                                if (dataReader2 == null) break;

                                if (dataReader2.Read())
                                {
                                    ServiceCompany companyEntity = (ServiceCompany)entity;
                                    // Service company columns by position: 0 Uid, 1 CompanyID, 2
                                    // CompanyName, 3 to 5 address lines, 6 Town, 7 PostCode, 8
                                    // Country, 9 Phone, 10 Fax, 11 Email, 12 Notes, 13 EntityUid,
                                    // 14 CompanyLogo.
                                    try
                                    {
                                        companyEntity.ServiceCompanyUid = (int)dataReader2[0];
                                    }
                                    catch (Exception e)
                                    {
                                        companyEntity.ServiceCompanyUid = 0;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default serviceCompany.ServiceCompanyUid to 0 for uid " + entity.Uid + " " + e.ToString());
                                    }
                                    try
                                    {
                                        companyEntity.CompanyID = (int)dataReader2[1];
                                    }
                                    catch (Exception e)
                                    {
                                        companyEntity.CompanyID = 0;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default serviceCompany.CompanyID to 0 for uid " + entity.Uid + " " + e.ToString());
                                    }
                                    try
                                    {
                                        companyEntity.CompanyName = (string)dataReader2[2];
                                    }
                                    catch (Exception e)
                                    {
                                        companyEntity.CompanyName = string.Empty;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default serviceCompany.CompanyName to 0 for uid " + entity.Uid + " " + e.ToString());
                                    }
                                    try
                                    {
                                        companyEntity.Address1 = (string)dataReader2[3];
                                    }
                                    catch (Exception e)
                                    {
                                        companyEntity.Address1 = string.Empty;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default serviceCompany.Address1 to 0empty for uid " + entity.Uid + " " + e.ToString());
                                    }
                                    try
                                    {
                                        companyEntity.Address2 = (string)dataReader2[4];
                                    }
                                    catch (Exception e)
                                    {
                                        companyEntity.Address2 = string.Empty;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default serviceCompany.Address2 to empty for uid " + entity.Uid + " " + e.ToString());
                                    }
                                    try
                                    {
                                        companyEntity.Address3 = (string)dataReader2[5];
                                    }
                                    catch (Exception e)
                                    {
                                        companyEntity.Address3 = string.Empty;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default serviceCompany.Address3 to empty for uid " + entity.Uid + " " + e.ToString());
                                    }
                                    try
                                    {
                                        companyEntity.Town = (string)dataReader2[6];
                                    }
                                    catch (Exception e)
                                    {
                                        companyEntity.Town = string.Empty;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default serviceCompany.Town to empty for uid " + entity.Uid + " " + e.ToString());
                                    }
                                    try
                                    {
                                        companyEntity.PostCode = (string)dataReader2[7];
                                    }
                                    catch (Exception e)
                                    {
                                        companyEntity.PostCode = string.Empty;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default serviceCompany.PostCode to empty for uid " + entity.Uid + " " + e.ToString());
                                    }
                                    try
                                    {
                                        companyEntity.Country = (string)dataReader2[8];
                                    }
                                    catch (Exception e)
                                    {
                                        companyEntity.Country = string.Empty;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default serviceCompany.Country to empty for uid " + entity.Uid + " " + e.ToString());
                                    }
                                    try
                                    {
                                        companyEntity.Phone = (string)dataReader2[9];
                                    }
                                    catch (Exception e)
                                    {
                                        companyEntity.Phone = string.Empty;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default serviceCompany.Phone to empty for uid " + entity.Uid + " " + e.ToString());
                                    }
                                    try
                                    {
                                        companyEntity.Fax = (string)dataReader2[10];
                                    }
                                    catch (Exception e)
                                    {
                                        companyEntity.Fax = "";
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default Background to 0 for uid " + entity.Uid + " " + e.ToString());
                                    }
                                    try
                                    {
                                        companyEntity.Email = (string)dataReader2[11];
                                    }
                                    catch (Exception e)
                                    {
                                        companyEntity.Email = string.Empty;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default serviceCompany.Email to 0 for uid " + entity.Uid + " " + e.ToString());
                                    }
                                    try
                                    {
                                        companyEntity.Notes = (string)dataReader2[12];
                                    }
                                    catch (Exception e)
                                    {
                                        companyEntity.Notes = string.Empty;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default serviceCompany.Notes to empty for uid " + entity.Uid + " " + e.ToString());
                                    }
                                    try
                                    {
                                        companyEntity.EntityUid = (int)dataReader2[13];
                                    }
                                    catch (Exception e)
                                    {
                                        companyEntity.EntityUid = 0;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default serviceCompany.EntityUid to 0 for uid " + entity.Uid + " " + e.ToString());
                                    }
                                    try
                                    {
                                        companyEntity.CompanyLogo = (string)dataReader2[14];
                                    }
                                    catch (Exception e)
                                    {
                                        companyEntity.CompanyLogo = string.Empty;
                                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities default serviceCompany.CompanyLogo to empty for uid " + entity.Uid + " " + e.ToString());
                                    }
                                }
                                dataReader2.Close();
                                dbMgr2.Close();

                                _entityDict[entity.Uid] = entity;
                                break;
                            default:
                                // Reached for type codes outside the four known types; the Generic
                                // built for such a row stays cached with only the Entity columns
                                // filled.
                                _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.unknown entity type, uid " + (int)dataReader[0]);
                                break;
                        }
                    }
                    catch (Exception e)
                    {
                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadEntities problem reading entity from db " + e.ToString());
                    }
                    finally
                    {
                        // Runs after every row, so no second connection stays open into the next
                        // row; the outer finally repeats the reader close once the loop ends.
                        if (dataReader2 != null) dataReader2.Close();
                        if (dbMgr2 != null) dbMgr2.Close();
                    }
                }
                // True means the loop ran to the end, not that every row loaded; skipped rows show
                // only in the log.
                return true;
            }
            catch (Exception)
            {
                // Reached when the first query or a Read call throws; nothing is logged on this
                // path.
                return false;
            }
            finally
            {
                if (dataReader2 != null) dataReader2.Close();
                if (dataReader != null) dataReader.Close();
                if (dbMgr != null) dbMgr.Close();
            }
        }


        /// <summary>
        /// Adds a new entity to db, returns true if succesful
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public bool AddEntity(Entity entity)
        {
            // Inserts the Entity row, reads back its new Uid, inserts the subtype row pointing at
            // it and commits both together; the object is cached only after the commit. The passed
            // object is changed in place: Uid, and for subtypes EntityUid, are set even when the
            // subtype insert then fails and everything is rolled back, while the subtype key is
            // set only on success.
            bool succesful = false;
            int uid = 0;
            DatabaseManager dbMgr = null;

            try
            {

                // Serialises adds with the other writers that lock the instance, so two adds in
                // this process cannot interleave between an insert and the following read of the
                // newest Uid.
                lock (this)
                {

                    dbMgr = new DatabaseManager();
                    dbMgr.BeginTransaction();

                    // Deleted is always inserted as 0 and Type as the enum's integer value; text
                    // goes through EscapeSql, so a value such as it's is written as it''s inside
                    // the literal.
                    if (dbMgr.ExecuteTransactionNonQuery("INSERT INTO entity (ParentUid,ID,Description, Icon, Background, IconX, IconY, IconWidth, IconHeight, Type, Deleted) values (" +
                        entity.ParentID + ",'" + EscapeSql(entity.ID) + "','" + EscapeSql(entity.Description) + "','" + EscapeSql(entity.Icon) + "','" + EscapeSql(entity.Background) + "'," + entity.IconX + "," + entity.IconY + "," + entity.IconWidth +
                        "," + entity.IconHeight + "," + (int)entity.Type + "," + 0 + ")") == 1)
                    {
                        // The new Uid is taken as the highest Uid in Entity, read inside the same
                        // transaction; this relies on the key growing with each insert.
                        uid = (int)dbMgr.ExecuteTransactionScalar("SELECT TOP (1) Uid FROM Entity ORDER BY Uid DESC");
                        if (uid > 0) entity.Uid = uid;
                        succesful = true;
                    }
                    else succesful = false;

                    // If the Entity insert did not change exactly one row, no subtype insert is
                    // tried and the transaction is undone.
                    if (!succesful)
                    {
                        dbMgr.Rollback();
                        return false;
                    }

                    // Generic entities have no subtype row, so succesful stays true from the
                    // Entity insert and the commit below runs.
                    switch (entity.Type)
                    {
                        case Entity.entityType.PANEL:
                            Panel panel = (Panel)entity;
                            // EntityUid is set before uid is reused for the Panel key; the insert
                            // below writes panel.Uid, which holds the same value once the Entity
                            // insert returned a positive Uid.
                            panel.EntityUid = uid;
                            string theQuery = null;
                            SqlCommand theCommand = null;
                            int timeSync;
                            if (panel.TimeSync) timeSync = 1;
                            else timeSync = 0;


                            // InSyncWithPanel is always inserted as 0, TimeSync as 1 or 0 from the
                            // bool, and SerialNumber is left out of the column list. The three
                            // dates go in as parameters rather than as text.
                            theQuery = "INSERT INTO Panel (InstallationID, ClientID, Type, FirmwareVersion, IPAddress, Port, PhoneNumber1, PhoneNumber2, Name, Address1, Address2, Address3, Town, PostCode, Country, OnSiteLocation, CurrentConfigurationID, TimeZone, Notes, EntityUid, LastEventLogEntry, StartWindow, EndWindow,Password, InSyncWithPanel, TimeSync, ServiceCompanyID) values (" + panel.InstallationID + "," + panel.ClientID +
                        ",'" + panel.PanelType + "','" + panel.FirmwareVersion + "','" + EscapeSql(panel.IPAddress) + "'," + panel.Port +
                    ",'" + EscapeSql(panel.PhoneNumber1) + "','" + EscapeSql(panel.PhoneNumber2) + "','" + EscapeSql(panel.Name) + "','" + EscapeSql(panel.Address1) + "','" + EscapeSql(panel.Address2) + "','" + EscapeSql(panel.Address3) + "','" + EscapeSql(panel.Town) + "','" + EscapeSql(panel.PostCode) + "','" + EscapeSql(panel.Country) +
                    "','" + EscapeSql(panel.OnSiteLocation) + "'," + panel.CurrentConfigurationID + "," + panel.TimeZone + ",'" + EscapeSql(panel.Notes) + "'," + panel.Uid + ", @LastEventLogEntry, @StartWindow, @EndWindow,'" + EscapeSql(panel.Password) + "'," + "0," + timeSync + "," + panel.ServiceCompanyID + ")";

                            theCommand = new SqlCommand(theQuery);

                            // A DateTime before 1 January 1753, such as the default
                            // DateTime.MinValue, makes the SqlDateTime constructor throw, so the
                            // catch stores NULL instead; the same holds for the two window dates
                            // below.
                            SqlParameter LastTimeParam = new SqlParameter("@LastEventLogEntry", System.Data.SqlDbType.DateTime);
                            try
                            {
                                LastTimeParam.Value = new SqlDateTime(panel.LastEventLogEntry);
                            }
                            catch (Exception)
                            {
                                LastTimeParam.Value = SqlDateTime.Null;
                            }
                            theCommand.Parameters.Add(LastTimeParam);

                            SqlParameter StartWindowParam = new SqlParameter("@StartWindow", System.Data.SqlDbType.DateTime);
                            try
                            {
                                StartWindowParam.Value = new SqlDateTime(panel.StartWindow);
                            }
                            catch (Exception)
                            {
                                StartWindowParam.Value = SqlDateTime.Null;
                            }
                            theCommand.Parameters.Add(StartWindowParam);

                            SqlParameter EndWindowParam = new SqlParameter("@EndWindow", System.Data.SqlDbType.DateTime);
                            try
                            {
                                EndWindowParam.Value = new SqlDateTime(panel.EndWindow);
                            }
                            catch (Exception)
                            {
                                EndWindowParam.Value = SqlDateTime.Null;
                            }
                            theCommand.Parameters.Add(EndWindowParam);


                            // Exactly one changed row counts as success; the Panel key is then
                            // taken as the highest Uid in Panel, and a non-positive result fails
                            // the whole add.
                            if (dbMgr.ExecuteTransactionNonQuery(theCommand) == 1)
                            {
                                succesful = true;
                                uid = (int)dbMgr.ExecuteTransactionScalar("SELECT TOP (1) Uid FROM Panel ORDER BY Uid DESC");
                                if (uid > 0) panel.PanelUid = uid;
                                else succesful = false;
                            }
                            else succesful = false;
                            break;
                        case Entity.entityType.CLIENT:
                            Client client = (Client)entity;
                            client.EntityUid = uid;


                            // Client insert: each text field is escaped, EntityUid takes the
                            // entity key, and ClientUid is then read back as the highest Client
                            // Uid.
                            if (dbMgr.ExecuteTransactionNonQuery("INSERT INTO Client (AccountNumber, Name, Address1, Address2, Address3, Town, PostCode, Country, Fax, Email, ContactName, ContactPhoneNumber1, ContactPhoneNumber2, ContactEmail, Notes, EntityUid) values (" + client.AccountNumber +
                                ",'" + EscapeSql(client.Name) + "','" + EscapeSql(client.Address1) + "','" + EscapeSql(client.Address2) + "','" + EscapeSql(client.Address3) + "','" + EscapeSql(client.Town) + "','" + EscapeSql(client.PostCode) + "','" + EscapeSql(client.Country) + "','" + EscapeSql(client.Fax) + "','" + EscapeSql(client.Email) + "','" + EscapeSql(client.ContactName) + "','" + EscapeSql(client.ContactPhoneNumber1) + "','" + EscapeSql(client.ContactPhoneNumber2) + "','" + EscapeSql(client.ContactEmail) + "','" + EscapeSql(client.Notes) + "'," + client.Uid + ")") == 1)
                            {
                                succesful = true;
                                uid = (int)dbMgr.ExecuteTransactionScalar("SELECT TOP (1) Uid FROM Client ORDER BY Uid DESC");
                                if (uid > 0) client.ClientUid = uid;
                                else succesful = false;
                            }
                            else succesful = false;
                            break;
                        case Entity.entityType.SERVICECOMPANY:
                            ServiceCompany service = (ServiceCompany)entity;
                            service.EntityUid = uid;

                            // Service company insert, following the same pattern; CompanyLogo is
                            // stored as text like the other fields.
                            if (dbMgr.ExecuteTransactionNonQuery("INSERT INTO ServiceCompany (CompanyID, CompanyLogo, CompanyName, Address1, Address2,Address3,Town, PostCode, Country, Phone, Fax, Email,Notes, EntityUid) values (" + service.CompanyID + ",'" + EscapeSql(service.CompanyLogo) +
                                "','" + EscapeSql(service.CompanyName) + "','" + EscapeSql(service.Address1) + "','" + EscapeSql(service.Address2) + "','" + EscapeSql(service.Address3) + "','" + EscapeSql(service.Town) + "','" + EscapeSql(service.PostCode) + "','" + EscapeSql(service.Country) + "','" + EscapeSql(service.Phone) + "','" + EscapeSql(service.Fax) + "','" + EscapeSql(service.Email) + "','" + EscapeSql(service.Notes) +
                                "'," + service.Uid + ")") == 1)
                            {
                                succesful = true;
                                uid = (int)dbMgr.ExecuteTransactionScalar("SELECT TOP (1) Uid FROM ServiceCompany ORDER BY Uid DESC");
                                if (uid > 0) service.ServiceCompanyUid = uid;
                                else succesful = false;
                            }
                            else succesful = false;
                            break;
                        case Entity.entityType.GENERIC:
                            break;
                    }

                    // Commit comes before caching, so a rolled back add never appears in the
                    // dictionary.
                    if (succesful)
                    {
                        dbMgr.Commit();
                        lock (_entityDict) _entityDict.Add(entity.Uid, entity);
                    }
                    else
                    {
                        dbMgr.Rollback();
                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.Error adding superclass table " + entity.Uid);
                    }

                }

                return succesful;
            }
            catch (Exception e)
            {
                dbMgr.Rollback();
                _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.Error adding entity " + entity.Uid + " " + e.ToString());
                return false;
            }
            finally
            {
                if (dbMgr != null) dbMgr.Close();
            }
        }



        /// <summary>
        /// updates entity, true = success
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public bool UpdateEntity(Entity entity)
        {
            // Rewrites the Entity row and then the subtype row, which is addressed by its own key
            // (PanelUid, ClientUid or ServiceCompanyUid), in one transaction, and on success
            // stores the object in the cache under its entity Uid. The Entity update sets only
            // ParentUid, ID, Description, Type and Deleted; icon position, size, Icon and
            // Background are not written here.
            bool succesful = false;
            int rowsaffected = 0;
            DatabaseManager dbMgr = null;


            try
            {

                lock (this)
                {
    System.Console.WriteLine("Update Entity's thread id : " + Thread.CurrentThread.ManagedThreadId);

                    dbMgr = new DatabaseManager();
                    dbMgr.BeginTransaction();

                    // Replace throws on a null string, so a null ID, Description or, further down,
                    // any subtype text property goes to the outer catch: rollback, log line and
                    // false.
                    string ID = entity.ID.Replace("'", "''");
                    string Description = entity.Description.Replace("'", "''");


                    // Deleted=0 is written on every update, so updating a flagged row clears its
                    // flag in the table.
                    rowsaffected = dbMgr.ExecuteTransactionNonQuery("UPDATE Entity set ParentUid=" + entity.ParentID + ",ID='" + ID + "',Description='" + Description + "',Type=" + (int)entity.Type + ",Deleted=0 WHERE Uid=" + entity.Uid);
                    if (rowsaffected == 1)
                    {
                        // For generic entities this is the only check; for the subtypes the result
                        // of the subtype update alone sets succesful below.
                        succesful = true;
                    }

                    switch (entity.Type)
                    {
                        case Entity.entityType.PANEL:
                            Panel panel = (Panel)entity;
                            int InSyncWithPanel;
                            if (panel.InSyncWithPanel) InSyncWithPanel = 1;
                            else InSyncWithPanel = 0;

                            int timeSync;
                            if (panel.TimeSync) timeSync = 1;
                            else timeSync = 0;

                            // These locals are declared in the panel section and reassigned in the
                            // client and service company sections. C# switch sections share one
                            // scope, so the later sections assign rather than redeclare, and
                            // moving the panel section after them would stop this compiling.
                            string PhoneNumber1 = panel.PhoneNumber1.Replace("'", "''");
                            string PhoneNumber2 = panel.PhoneNumber2.Replace("'", "''");
                            string Name = panel.Name.Replace("'", "''");
                            string Address1 = panel.Address1.Replace("'", "''");
                            string Address2 = panel.Address2.Replace("'", "''");
                            string Address3 = panel.Address3.Replace("'", "''");
                            string Town = panel.Town.Replace("'", "''");
                            string PostCode = panel.PostCode.Replace("'", "''");
                            string Country = panel.Country.Replace("'", "''");
                            string OnSiteLocation = panel.OnSiteLocation.Replace("'", "''");
                            string Notes = panel.Notes.Replace("'", "''");
                            string Password = panel.Password.Replace("'", "''");

                            // Unlike the insert, the update writes InSyncWithPanel from the object
                            // and includes SerialNumber; the WHERE uses PanelUid, the Panel table
                            // key, not the entity Uid.
                            string theUpdateQuery = "UPDATE Panel set InstallationID=" + panel.InstallationID + ",ClientId=" + panel.ClientID
                            + ",Type='" + panel.PanelType + "',FirmwareVersion='" + panel.FirmwareVersion + "',IPAddress='" + EscapeSql(panel.IPAddress) + "',Port=" + panel.Port +
                            ",PhoneNumber1='" + PhoneNumber1 + "',PhoneNumber2='" + PhoneNumber2 + "',Name='" + Name + "',Address1='" + Address1 + "',Address2='" + Address2 + "',Address3='" + Address3 + "',Town='" + Town + "',PostCode='" + PostCode + "',Country='" + Country +
                            "',OnSiteLocation='" + OnSiteLocation + "',CurrentConfigurationID='" + panel.CurrentConfigurationID + "',TimeZone=" + panel.TimeZone + ",Notes='" + Notes + "',EntityUID=" + panel.EntityUid + ",LastEventLogEntry=@LastEventLogEntry " +
                            ",StartWindow=@StartWindow,EndWindow=@EndWindow, Password='" + Password + "',InSyncWithPanel=" + InSyncWithPanel + ",TimeSync=" + timeSync + ",SerialNumber='" + EscapeSql(panel.SerialNumber) + "', " +
                            "ServiceCompanyID=" + panel.ServiceCompanyID + " WHERE Uid=" + panel.PanelUid;

                            SqlCommand updateCommand = new SqlCommand(theUpdateQuery);

                            // Same date handling as in AddEntity: any value the SqlDateTime
                            // constructor rejects, including the default DateTime, is written as
                            // NULL, so a panel loaded with a NULL date keeps NULL here.
                            SqlParameter LastTimeParam = new SqlParameter("@LastEventLogEntry", System.Data.SqlDbType.DateTime);
                            try
                            {
                                LastTimeParam.Value = new SqlDateTime(panel.LastEventLogEntry);
                            }
                            catch (Exception)
                            {
                                LastTimeParam.Value = SqlDateTime.Null;
                            }
                            updateCommand.Parameters.Add(LastTimeParam);

                            SqlParameter StartWindowParam = new SqlParameter("@StartWindow", System.Data.SqlDbType.DateTime);
                            try
                            {
                                StartWindowParam.Value = new SqlDateTime(panel.StartWindow);
                            }
                            catch (Exception)
                            {
                                StartWindowParam.Value = SqlDateTime.Null;
                            }
                            updateCommand.Parameters.Add(StartWindowParam);

                            SqlParameter EndWindowParam = new SqlParameter("@EndWindow", System.Data.SqlDbType.DateTime);
                            try
                            {
                                EndWindowParam.Value = new SqlDateTime(panel.EndWindow);
                            }
                            catch (Exception)
                            {
                                EndWindowParam.Value = SqlDateTime.Null;
                            }
                            updateCommand.Parameters.Add(EndWindowParam);

                            rowsaffected = dbMgr.ExecuteTransactionNonQuery(updateCommand);
                            if (rowsaffected == 1)
                            {
                                succesful = true;
                            }
                            else
                            {
                                succesful = false;
                            }
                            break;
                        case Entity.entityType.CLIENT:
                            Client client = (Client)entity;
                            Name = client.Name.Replace("'", "''");
                            Address1 = client.Address1.Replace("'", "''");
                            Address2 = client.Address2.Replace("'", "''");
                            Address3 = client.Address3.Replace("'", "''");
                            Town = client.Town.Replace("'", "''");
                            PostCode = client.PostCode.Replace("'", "''");
                            Country = client.Country.Replace("'", "''");
                            string Fax = client.Fax.Replace("'", "''");
                            string Email = client.Email.Replace("'", "''");
                            string ContactName = client.ContactName.Replace("'", "''");
                            string ContactPhoneNumber1 = client.ContactPhoneNumber1.Replace("'", "''");
                            string ContactPhoneNumber2 = client.ContactPhoneNumber2.Replace("'", "''");
                            string ContactEmail = client.ContactEmail.Replace("'", "''");
                            Notes = client.Notes.Replace("'", "''");

                            // Matched by ClientUid; exactly one changed row is success.
                            rowsaffected = dbMgr.ExecuteTransactionNonQuery("UPDATE Client set AccountNumber=" + client.AccountNumber + ",Name='" + Name
                                + "',Address1='" + Address1 + "',Address2='" + Address2 + "',Address3='" + Address3 + "',Town='" + Town + "',PostCode='" + PostCode + "',Country='" + Country + "',Fax='" + Fax
                                + "',Email='" + Email + "',ContactName='" + ContactName + "',ContactPhoneNumber1='" + ContactPhoneNumber1 + "',ContactPhoneNumber2='" + ContactPhoneNumber2
                                + "',ContactEmail='" + ContactEmail + "',Notes='" + Notes + "',EntityUID=" + client.EntityUid + " WHERE Uid=" + client.ClientUid);
                            if (rowsaffected == 1)
                            {
                                succesful = true;
                            }
                            else succesful = false;
                            break;
                        case Entity.entityType.SERVICECOMPANY:
                            ServiceCompany service = (ServiceCompany)entity;
                            string CompanyName = service.CompanyName.Replace("'", "''");
                            Address1 = service.Address1.Replace("'", "''");
                            Address2 = service.Address2.Replace("'", "''");
                            Address3 = service.Address3.Replace("'", "''");
                            Town = service.Town.Replace("'", "''");
                            PostCode = service.PostCode.Replace("'", "''");
                            Country = service.Country.Replace("'", "''");
                            string Phone = service.Phone.Replace("'", "''");
                            Fax = service.Fax.Replace("'", "''");
                            Email = service.Email.Replace("'", "''");

                            Notes = service.Notes.Replace("'", "''");

                            // Matched by ServiceCompanyUid; CompanyLogo goes through EscapeSql
                            // while the other text fields use the Replace calls above, which have
                            // the same quoting effect.
                            rowsaffected = dbMgr.ExecuteTransactionNonQuery("UPDATE ServiceCompany set CompanyID='" + service.CompanyID + "',CompanyLogo='" + EscapeSql(service.CompanyLogo) +
                               "',CompanyName='" + CompanyName + "',Address1='" + Address1 + "',Address2='" + Address2 + "',Address3='" + Address3 + "',Town='" + Town + "',PostCode='" + PostCode + "',Country='" +
                               Country + "',Phone='" + Phone + "',Fax='" + Fax + "',Email='" + Email + "',Notes='" + Notes + "',EntityUID=" + service.EntityUid + " WHERE Uid=" + service.ServiceCompanyUid);

                            if (rowsaffected == 1) succesful = true;
                            else succesful = false;
                            break;
                        case Entity.entityType.GENERIC:
                            break;
                    }
                    // The indexer is used here, so an entity not yet cached is inserted and a
                    // cached one is replaced by the passed object.
                    if (succesful)
                    {
                        dbMgr.Commit();
                        lock (_entityDict) _entityDict[entity.Uid] = entity;
                    }
                    else
                    {
                        dbMgr.Rollback();
                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.Error updating superclass table " + entity.Uid);
                    }
                }

                return succesful;
            }
            catch (Exception e)
            {
                dbMgr.Rollback();
                _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.Error updating entity " + entity.Uid + " " + e.ToString());
                return false;
            }
            finally
            {
                if (dbMgr != null) dbMgr.Close();
            }
        }

        /// <summary>
        /// will move the specified entity, from current parent entity to new parent entity. This is a essentially an easier way to "UPDATE Parent=xx" for a given entity
        /// parentUid is the new parent entity uid, and clientUid is the client that will be attributed to the entity
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="parentUid"></param>
        /// <param name="clientId"></param>
        /// <param name="serviceCompanyId"></param>
        /// <param name="panelUid"></param>
        /// <returns></returns>
        public bool MoveEntity(int uid, int parentUid, int clientId, int serviceCompanyId, int panelUid)
        {
            // Changes ParentUid of one entity and, for a panel, its ClientID and ServiceCompanyID
            // in one transaction, then updates the cached object. panelUid here is the Panel table
            // key (the object's PanelUid), not the entity uid that the installation methods take.
            // Unlike the other writers, this method takes no lock.
            bool succesful = false;
            int rowsaffected = 0;

            DatabaseManager dbMgr = null;
            try
            {
                dbMgr = new DatabaseManager();
                dbMgr.BeginTransaction();

                // The parent change is written first; for panels it is committed or rolled back
                // together with the Panel update.
                rowsaffected = dbMgr.ExecuteTransactionNonQuery("UPDATE Entity set ParentUid=" + parentUid + " WHERE Uid=" + uid);
                if (rowsaffected == 1)
                {
                    // The entity must be cached: GetEntity returns null otherwise and the property
                    // write throws into the catch, which rolls back the parent change.
                    Entity entity = GetEntity(uid);
                    entity.ParentID = parentUid;

                    if (entity.Type == Entity.entityType.PANEL)
                    {
                        rowsaffected = dbMgr.ExecuteTransactionNonQuery("UPDATE Panel set ClientID=" + clientId + " ,ServiceCompanyID=" + serviceCompanyId + " WHERE Uid=" + panelUid);
                        // Fewer than one changed row means no Panel row had that key, so the
                        // parent change is rolled back as well.
                        if (rowsaffected < 1)
                        {
                            dbMgr.Rollback();
                            succesful = false;
                        }
                        else
                        {
                            succesful = true;
                            dbMgr.Commit();
                            ((Panel)entity).ClientID = clientId;
                            ((Panel)entity).ServiceCompanyID = serviceCompanyId;
                        }
                    }
                    else
                    {
                        // Non-panel entities need only the Entity row change, so clientId,
                        // serviceCompanyId and panelUid are not used for them.
                        succesful = true;
                        dbMgr.Commit();
                    }
                }
                else
                {
                    // No Entity row with that uid, or more than one: the transaction is rolled
                    // back and the result is false.
                    _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.Error moving entity " + uid);
                    dbMgr.Rollback();
                }


                return succesful;
            }
            catch (Exception e)
            {
                dbMgr.Rollback();
                _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.Error moving entity " + uid + " " + e.ToString());
                return false;
            }
            finally
            {
                if (dbMgr != null) dbMgr.Close();
            }
        }

        /// <summary>
        /// deletes an entity from the db and local data structure
        /// </summary>
        /// <param name="entityUid"></param>
        /// <returns></returns>
        public bool DeleteEntity(int entityUid)
        {
            // Soft delete: sets Deleted=1 on the Entity row and drops the object from the cache,
            // leaving the subtype row in place. LoadEntities and its subtype joins skip flagged
            // rows, so the entity stays gone after the next load. No transaction is opened; the
            // one update is the whole change.
            DatabaseManager dbMgr = null;

            try
            {

                lock (this)
                {
                    dbMgr = new DatabaseManager();
                    // Anything other than exactly one changed row, such as an unknown uid, returns
                    // false and leaves the cache as it was.
                    if (dbMgr.ExecuteNonQuery("UPDATE Entity set Deleted=1 WHERE Uid=" + entityUid) != 1)
                    {
                        dbMgr.Close();
                        return false;
                    }
                    else
                    {
                        lock (_entityDict) _entityDict.Remove(entityUid);
                        dbMgr.Close();
                        return true;
                    }
                }

            }
            catch (Exception e)
            {
                _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.Error marking entity as deleted " + entityUid + " " + e.ToString());
                dbMgr.Close();
                return false;
            }
        }


        /// <summary>
        /// will return a entity. can return null if entity doesn't exist
        /// </summary>
        /// <param name="entityUid"></param>
        /// <returns></returns>
        public Entity GetEntity(int entityUid)
        {
            try
            {
                // The indexer throws KeyNotFoundException for an unknown uid; the catch logs it
                // and returns null, so each miss costs an exception and a log line, and callers
                // that cast the result must check for null first.
                lock (_entityDict) return _entityDict[entityUid];
            }
            catch (Exception e)
            {
                _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.Error getting entity " + entityUid + " " + e.ToString());
                return null;
            }
        }


        /// <summary>
        /// returns a read only copy of the entity list, taken under its lock
        /// </summary>
        /// <returns></returns>
        public ReadOnlyDictionary<int, Entity> GetReadOnlyEntityList()
        {
            // Copies the dictionary while holding its lock, so the caller gets a snapshot that
            // later adds and removes do not change; the Entity objects in it are the same
            // references the cache holds.
            lock (_entityDict) return new ReadOnlyDictionary<int, Entity>(new Dictionary<int, Entity>(_entityDict));
        }

        
        /// <summary>
        /// load all the firmware versions from the db for use within the system
        /// </summary>
        /// <returns></returns>
        public bool LoadFirmwareVersions()
        {
            
            try
            {
                return true;

            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// load all the panel types from the db for use within the system
        /// </summary>
        /// <returns></returns>
        public bool LoadPanelTypes()
        {
            // Reads every PanelType row into _panelTypeDict as uid to name. A uid already present
            // makes Add throw; the per-row catch logs that and moves on, so running this again
            // only adds types that are new. The result is false when the query cannot be run or
            // the loop fails outside the per-row guard.
            DbDataReader dataReader = null;
            DatabaseManager dbMgr = null;

            try
            {
                dbMgr = new DatabaseManager();
                dataReader = dbMgr.ExecuteReader("select * from paneltype");

                if (dataReader == null) return false;
                while (dataReader.Read())
                {
                    try
                    {
                        int uid;
                        try
                        {
                            uid = (int)dataReader[0];
                        }
                        catch (Exception e)
                        {
                            // A failed uid cast gives 0, so two such rows collide on key 0 and the
                            // second one is skipped by the Add failing.
                            uid = 0;
                            _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadPanelTypes default uid to 0  " + e.ToString());
                        }
                        string type;
                        try
                        {
                            type = (string)dataReader[1];
                        }
                        catch (Exception e)
                        {
                            type = string.Empty;
                            _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadPanelTypes default version to empty  " + e.ToString());
                        }

                        _panelTypeDict.Add(uid, type);                        

                    }
                    catch (Exception e)
                    {
                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadPanelTypes " + e.ToString());
                    }
                }
                return true;

            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (dataReader != null) dataReader.Close();
                if (dbMgr != null) dbMgr.Close();
            }
        }


        /// <summary>
        /// will return a read only version of the firmware version dictionary
        /// </summary>
        /// <returns></returns>
        public ReadOnlyDictionary<int, string> GetReadOnlyFirmwareVersionList()
        {
            // Hands over the dictionary field directly, unlike GetReadOnlyEntityList, which copies
            // under a lock first.
            return new ReadOnlyDictionary<int, string>(_firmwareVersionDict);
        }
        /// <summary>
        /// will return a read only version of the panel type dictionary
        /// </summary>
        /// <returns></returns>
        public ReadOnlyDictionary<int, string> GetReadOnlyPanelTypeList()
        {
            // Same as above for the panel type names.
            return new ReadOnlyDictionary<int, string>(_panelTypeDict);
        }

        public byte[] GetInstallation(int uid)
        {
            // Returns the stored binary of one Installations row found by its Uid, or null when
            // there is no such row, the query fails, or the value cannot be cast to a byte array
            // (NULL included).
            DbDataReader dataReader = null;
            byte[] installation;
            DatabaseManager dbMgr = null;
            try
            {
                dbMgr = new DatabaseManager();
                installation = null;
                dataReader = dbMgr.ExecuteReader("select Installation from Installations where Uid = " + uid);
                if (dataReader == null) return null;
                if (dataReader.Read())
                {
                    installation = (byte[])dataReader[0];
                }

                return installation;

            }
            catch (Exception e)
            {
                _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.GetInstallation failed for uid " + uid + " " + e.ToString());
                return null;
            }
            finally
            {
                if (dataReader != null) dataReader.Close();
                if (dbMgr != null) dbMgr.Close();
            }
        }

        public int GetInstallationState(int uid)
        {
            // Returns ChangeViaPanel of one Installations row. A missing row, a NULL (its cast
            // throws into the catch) and any failure all read as 0, the same as a stored 0, so
            // callers cannot tell these cases apart.
            DbDataReader dataReader = null;
            DatabaseManager dbMgr = null;
            try
            {
                dbMgr = new DatabaseManager();
                dataReader = dbMgr.ExecuteReader("select ChangeViaPanel from Installations where Uid = " + uid);
                if (dataReader == null) return 0;
                if (dataReader.Read())
                {
                    return (int)dataReader[0];
                }

                return 0;

            }
            catch (Exception e)
            {
                _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.GetInstallation failed for uid " + uid + " " + e.ToString());
                return 0;
            }
            finally
            {
                if (dataReader != null) dataReader.Close();
                if (dbMgr != null) dbMgr.Close();
            }
        }

        /// <summary>
        /// save a binary configuration to the db and attach it to the specified panel
        /// </summary>
        /// <param name="panelUid"></param>
        /// <param name="configFile"></param>
        /// <returns></returns>
        public bool SaveNewInstallation(int panelUid, byte[] configFile, int status)
        {
            try
            {
                // Delegates with DateTime.MaxValue as the panel time. The overload takes the same
                // lock again; C# locks are re-entrant for the thread that holds them, so the
                // nesting does not block.
                lock (this)
                {
                    return SaveNewInstallation(panelUid, configFile, status, DateTime.MaxValue);
                }

            }
            catch (Exception e)
            {
                _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.SaveNewInstallation failed for uid " + panelUid + " " + e.ToString());
                return false;
            }
        }

        public bool SaveNewInstallation(int panelUid, byte[] configFile, int status, DateTime panelTime)
        {
            // Stores a new installation binary for a panel and makes it the panel's current
            // configuration, in one transaction. panelUid is the entity uid: it goes into
            // Installations.PanelUid, matches Panel.EntityUID and is the key for the cache lookup
            // at the end. Steps: insert the blob, read back the panel's highest Installations Uid,
            // point Panel.CurrentConfigurationID at it, commit, then update the cached Panel.
            string theQuery = null;
            SqlCommand theCommand = null;
            int uid = 0;
            bool succesful = false;
            DatabaseManager dbMgr = null;
            try
            {

                lock (this)
                {

                    dbMgr = new DatabaseManager();
                    dbMgr.BeginTransaction();
                    //need to update installations table with new binary install   

                    theQuery = "INSERT into Installations (Installation, Modified, PanelUid, ChangeViaPanel, PanelTime) values (@installation, @Modified," + panelUid + "," + status + ", @PanelTime)";
                    theCommand = new SqlCommand(theQuery, (SqlConnection)dbMgr.Connection());
                    SqlParameter PanelTimeParam = null;
                    // The VarBinary size is the array length, so a null configFile throws here,
                    // before anything is written, and the catch rolls back.
                    SqlParameter param = new SqlParameter("@installation", System.Data.SqlDbType.VarBinary, configFile.Length);
                    param.Value = configFile;
                    theCommand.Parameters.Add(param);

                    SqlParameter DateTimeParam = new SqlParameter("@Modified", System.Data.SqlDbType.DateTime);
                    // Modified records the local time at the moment of saving, while PanelTime
                    // stores whatever the caller passed.
                    DateTimeParam.Value = DateTime.Now;

                    theCommand.Parameters.Add(DateTimeParam);

                    PanelTimeParam = new SqlParameter("@PanelTime", System.Data.SqlDbType.DateTime);
                    PanelTimeParam.Value = panelTime;

                    theCommand.Parameters.Add(PanelTimeParam);

                    if (dbMgr.ExecuteTransactionNonQuery(theCommand) == 1)
                    {
                        // The new row is found as the highest Uid for this panel: if the panel
                        // already has rows 12 and 15 and the insert got 16, 16 is read back and
                        // becomes current.
                        uid = (int)dbMgr.ExecuteTransactionScalar("SELECT TOP (1) Uid FROM Installations where PanelUid = " + panelUid + "  ORDER BY Uid DESC");
                        if (uid > 0)
                        {
                            theQuery = "UPDATE Panel set CurrentConfigurationID=" + uid + "  WHERE EntityUID=" + panelUid;


                            // Exactly one Panel row must carry this entity uid; none or several
                            // roll back the new installation too.
                            if (dbMgr.ExecuteTransactionNonQuery(theQuery) == 1)
                            {
                                succesful = true;
                            }
                            else
                            {
                                succesful = false;
                            }
                        }
                        else succesful = false;
                    }
                    else succesful = false;

                    if (!succesful)
                    {
                        dbMgr.Rollback();
                        return false;
                    }

                    dbMgr.Commit();

                    // Runs after the commit; the panel must be cached, since GetEntity returns
                    // null for an unknown uid.
                    Panel entity = (Panel)GetEntity(panelUid);
                    entity.CurrentConfigurationID = uid;

                }
                return succesful;

            }
            catch (Exception e)
            {
                _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.SaveNewInstallation failed for uid " + panelUid + " " + e.ToString());
                dbMgr.Rollback();
                return false;
            }
            finally
            {
                if (dbMgr != null) dbMgr.Close();
            }
        }



        /// <summary>
        /// save a binary configuration to the db and attach it to the specified panel
        /// </summary>
        /// <param name="panelUid"></param>
        /// <param name="configurationID"></param>
        /// <param name="configFile"></param>
        /// <returns></returns>
        public bool SaveInstallation(int panelUid,int configurationID, byte[] configFile)
        {
            // Overwrites the binary and Modified time of an existing Installations row, then
            // points the panel at its newest installation and clears InSyncWithPanel, both in the
            // table and in the cached Panel. The current configuration becomes the panel's highest
            // Uid, not necessarily configurationID: overwriting row 12 while row 15 exists leaves
            // 15 current.
            string theQuery = null;
            SqlCommand theCommand = null;
            int uid = 0;
            int rowsaffected = 0;
            bool succesful = false;
            DatabaseManager dbMgr = null;
            try
            {

                lock (this)
                {

                    //need to update installations table with new binary install   
                    dbMgr = new DatabaseManager();
                    dbMgr.BeginTransaction();
                    theQuery = "UPDATE Installations set Installation= @installation, Modified = @datetime WHERE Uid=" + configurationID;
                    theCommand = new SqlCommand(theQuery, (SqlConnection)dbMgr.Connection());

                    SqlParameter param = new SqlParameter("@installation", System.Data.SqlDbType.VarBinary, configFile.Length);
                    param.Value = configFile;
                    theCommand.Parameters.Add(param);

                    SqlParameter DateTimeParam = new SqlParameter("@datetime", System.Data.SqlDbType.DateTime);
                    DateTimeParam.Value = DateTime.Now;
                    theCommand.Parameters.Add(DateTimeParam);

                    rowsaffected = dbMgr.ExecuteTransactionNonQuery(theCommand);
                    // configurationID must match exactly one row; otherwise no Panel update is
                    // tried and everything is rolled back.
                    if (rowsaffected == 1)
                    {
                        succesful = true;
                    }
                    else
                    {
                        succesful = false;
                    }

                    if (succesful)
                    {
                        uid = (int)dbMgr.ExecuteTransactionScalar("SELECT TOP (1) Uid FROM Installations where PanelUid = " + panelUid + "  ORDER BY Uid DESC");
                        if (uid > 0)
                        {
                            // Clears InSyncWithPanel together with moving the configuration
                            // pointer; SaveNewInstallation moves the pointer but leaves that flag
                            // alone.
                            theQuery = "UPDATE Panel set CurrentConfigurationID=" + uid + ", InSyncWithPanel=0" + "  WHERE EntityUID=" + panelUid;


                            if (dbMgr.ExecuteTransactionNonQuery(theQuery) == 1)
                            {
                                succesful = true;
                            }
                            else
                            {
                                succesful = false;
                            }
                        }
                        else succesful = false;
                    }
                    else succesful = false;

                    if (!succesful)
                    {
                        dbMgr.Rollback();
                        return false;
                    }

                    dbMgr.Commit();

                    // Cache update after the commit, mirroring both columns just written; the
                    // panel must be cached for this step to succeed.
                    Panel entity = (Panel)GetEntity(panelUid);
                    entity.CurrentConfigurationID = uid;
                    entity.InSyncWithPanel = false;


                }
                return succesful;

            }
            catch (Exception e)
            {
                _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.SaveNewInstallation failed for uid " + panelUid + " " + e.ToString());
                dbMgr.Rollback();
                return false;
            }
            finally
            {
                if (dbMgr != null) dbMgr.Close();
            }
        }



        /// <summary>
        /// get logs for the query sent to us from the panel. 
        /// </summary>
        /// <param name="query">as defined in Protocol version 1.51</param>
        /// <returns></returns>
        public List<string> GetLogs(string query)
        {
            // Builds a filtered read of the Log table from a colon-separated query string and
            // returns one pipe-separated line per row, oldest first. Any parse or query failure is
            // logged and yields whatever list has been built, usually empty.
            DbDataReader dataReader = null;
            DatabaseManager dbMgr = null;

            string querystr;
            SqlCommand command = null;
            SqlParameter Time1 = null;
            SqlParameter Time2 = null;
            SqlParameter userID = null;
            SqlParameter logLvl = null;

            List<string> retData = new List<string>();

            string[] theQueryData;
            try
            {
                dbMgr = new DatabaseManager();
                // Fields 0 and 1 are the from and to times as DateTime tick counts; each later
                // field starts with a letter: T caps Type and L caps Level (both with <=), U
                // matches one UserID, and any other letter is ignored. For example "A:B:L2:U7",
                // with A and B tick counts, returns rows between A and B inclusive with Level at
                // most 2 for user 7.
                theQueryData = query.Split(new char[] { ':' });
                // Fewer than two fields returns the empty list without running a query.
                if (theQueryData == null || theQueryData.Length < 2) return retData;

                querystr = "Select Date,Type,[Level],Message,UserID from [Log] where Date >= @FromTime And Date <= @ToTime ";

                command = new SqlCommand(querystr, (SqlConnection)dbMgr.Connection());
                Time1 = new SqlParameter("@FromTime", System.Data.SqlDbType.DateTime);
                // long.Parse throws on a non-numeric time, and the outer catch then logs and
                // returns the empty list.
                Time1.Value = new DateTime(long.Parse(theQueryData[0]));
                command.Parameters.Add(Time1);

                Time2 = new SqlParameter("@ToTime", System.Data.SqlDbType.DateTime);
                Time2.Value = new DateTime(long.Parse(theQueryData[1]));
                command.Parameters.Add(Time2);

                for (int i = 2; i < theQueryData.Length; ++i)
                {
                    // An empty field, as left by a trailing colon in "A:B:", makes the [0] index
                    // throw, so the whole call returns the empty list.
                    switch (theQueryData[i][0])
                    {
                        case 'T':
                            command.CommandText += " And Type<=@Type";
                            // logLvl is reused by both the T and L cases, but each adds its own
                            // named parameter, so both filters can be combined in one query.
                            logLvl = new SqlParameter("@Type", System.Data.SqlDbType.Int);
                            logLvl.Value = int.Parse(theQueryData[i].Substring(1));
                            command.Parameters.Add(logLvl);
                            break;
                        case 'U':
                            command.CommandText += " And UserID=@User";
                            userID = new SqlParameter("@User", System.Data.SqlDbType.Int);
                            userID.Value = int.Parse(theQueryData[i].Substring(1));
                            command.Parameters.Add(userID);
                            break;
                        case 'L':
                            command.CommandText += " And [Level]<=@Level";
                            logLvl = new SqlParameter("@Level", System.Data.SqlDbType.Int);
                            logLvl.Value = int.Parse(theQueryData[i].Substring(1));
                            command.Parameters.Add(logLvl);
                            break;
                        default:
                            break;

                    }

                }
                // Appended after every filter, so ORDER BY always ends the statement.
                command.CommandText += " order by Date asc";

                dataReader = command.ExecuteReader();

                if (dataReader == null) return retData;

                while (dataReader.Read())
                {
                    try //try incase there's a bad entry in the db
                    {
                        StringBuilder logLine = new StringBuilder();
                        // Each line reads ticks|type|level|message|user name; the name becomes
                        // None when the lookup throws, for example on a NULL UserID. A row that
                        // fails any other cast is dropped without a log line.
                        logLine.Append(((DateTime)dataReader[0]).Ticks.ToString());
                        logLine.Append('|');
                        logLine.Append((int)dataReader[1]);
                        logLine.Append('|');
                        logLine.Append((int)dataReader[2]);
                        logLine.Append('|');
                        logLine.Append((string)dataReader[3]);
                        logLine.Append('|');
                        try
                        {
                            logLine.Append(UserManager.Instance.GetName((int)dataReader[4]));
                        }
                        catch (Exception)
                        {
                            logLine.Append("None");
                        }
                        retData.Add(logLine.ToString());
                    }
                    catch (Exception)
                    {

                    }

                }

                return retData;

            }
            catch (Exception e)
            {
                _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.GetLogs failed for query " + e.ToString());
                return retData;
            }
            finally
            {
                if (dataReader != null) dataReader.Close();
                if (dbMgr != null) dbMgr.Close();
            }


        }

        /// <summary>
        /// returns the uid of the previous installation. this will aslo work for the baseline installation
        /// </summary>
        /// <param name="panelUid"></param>
        /// <returns></returns>
        public int GetPreviousConfigUid(int panelUid)
        {
            // Reads up to the two newest Installations Uids for the panel and keeps the last one
            // read: with rows 15 and 12 it returns 12, with only row 15 it returns 15, and with
            // none or on failure it returns 0. So for a panel with a single installation, the
            // previous uid is the current one.
            int uid = 0;
            DbDataReader dataReader = null;
            DatabaseManager dbMgr = null;
            try
            {
                dbMgr = new DatabaseManager();
                //find install uid, to get previous baseline
                dataReader = dbMgr.ExecuteReader("SELECT TOP (2) Uid FROM Installations where PanelUID = " + panelUid + "ORDER BY Uid DESC");
                if (dataReader == null) return 0;
                for (int i = 0; i < 2; i++)
                {
                    if (dataReader.Read())
                    {
                        uid = (int)dataReader[0];
                    }
                }

                if (dataReader != null) dataReader.Close();
                return uid;
            }
            catch (Exception e)
            {
                if (dataReader != null) dataReader.Close();
                _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.GetPreviousConfigUid " + e.ToString());
                return 0;
            }
            finally
            {
                if (dbMgr != null) dbMgr.Close();
            }
        }

        public bool RevertToPreviousConfigUid(int panelUid)
        {
            //need to make the penultimate config, the last one, by making inserting it to the end of the table

            DbDataReader dataReader = null;
            // Makes the second newest installation current by copying its binary, Modified time
            // and ChangeViaPanel into a new row and pointing Panel.CurrentConfigurationID at that
            // row. With rows 12 and 15, a copy of 12 is inserted, say as 16, and 16 becomes
            // current while 15 stays in the table. PanelTime is not in the insert. With fewer than
            // two rows nothing is written.
            string theQuery;
            int currentconfig = 0;
            bool succesful = false;
            Panel entity = null;
            DatabaseManager dbMgr = null;
            try
            {
                dbMgr = new DatabaseManager();
                dbMgr.BeginTransaction();
                //find install uid, to get previous baseline
                dataReader = dbMgr.ExecuteTransactionReader("SELECT TOP (2) Installation,  Modified, ChangeViaPanel FROM Installations where PanelUID = " + panelUid + "ORDER BY Uid DESC");

                if (dataReader == null) return false;
                for (int i = 0; i < 2; i++)
                {
                    if (dataReader.Read())
                    {
                        // Only the second row read, the one just below the newest, is copied; the
                        // first row is read and passed over.
                        if (i == 1)
                        {
                            byte[] installation = (byte[])dataReader[0];
                            DateTime modifiedTime = (DateTime)dataReader[1];
                            int changeViaPanel = (int)dataReader[2];

                            // The reader is closed before the insert runs on the same connection,
                            // because ADO.NET does not allow another command on a connection while
                            // a reader on it is open unless multiple active result sets are
                            // enabled.
                            if (dataReader != null) dataReader.Close();

                            theQuery = "INSERT into Installations (Installation, Modified, PanelUid, ChangeViaPanel) values (@installation, @Modified," + panelUid + "," + changeViaPanel + ")";

                            SqlCommand theCommand = new SqlCommand(theQuery, (SqlConnection)dbMgr.Connection());

                            SqlParameter param = new SqlParameter("@installation", System.Data.SqlDbType.VarBinary, installation.Length);
                            param.Value = installation;
                            theCommand.Parameters.Add(param);
                            SqlParameter DateTimeParam = new SqlParameter("@Modified", System.Data.SqlDbType.DateTime);
                            // The copy keeps the old Modified time, so GetConfigTimestamp for the
                            // new row reports when the original was saved.
                            DateTimeParam.Value = modifiedTime;
                            theCommand.Parameters.Add(DateTimeParam);

                            if (dbMgr.ExecuteTransactionNonQuery(theCommand) == 1)
                            {
                                currentconfig = (int)dbMgr.ExecuteTransactionScalar("SELECT TOP (1) Uid FROM Installations where PanelUid = " + panelUid + "  ORDER BY Uid DESC");
                                if (currentconfig > 0)
                                {
                                    theQuery = "UPDATE Panel set CurrentConfigurationID=" + currentconfig + "  WHERE EntityUID=" + panelUid;

                                    if (dbMgr.ExecuteTransactionNonQuery(theQuery) == 1)
                                    {
                                        succesful = true;
                                    }
                                    else
                                    {
                                        succesful = false;
                                    }
                                }
                                else succesful = false;
                            }
                            else succesful = false;

                            if (!succesful)
                            {
                                dbMgr.Rollback();
                                if (dataReader != null) dataReader.Close();
                                return false;
                            }

                            // The cache is updated only after the commit, and the panel must be
                            // cached for this step to succeed.
                            dbMgr.Commit();

                            entity = (Panel)GetEntity(panelUid);
                            entity.CurrentConfigurationID = currentconfig;

                            if (dataReader != null) dataReader.Close();
                            return succesful;
                        }

                    }
                }
                if (dataReader != null) dataReader.Close();
                // Reached when the panel has fewer than two installations; nothing was written and
                // the result is still true.
                return true;
            }
            catch (Exception e)
            {
                if (dataReader != null) dataReader.Close();
                _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.RevertToPreviousConfigUid " + e.ToString());
                return false;
            }
            finally
            {
                if (dbMgr != null) dbMgr.Close();
            }
        }

        public bool ResetPanelSerialNum(int panelUid)
        {
            // Blanks the SerialNumber of the Panel row whose EntityUID is panelUid; true only when
            // exactly one row changed. The cached Panel keeps its old SerialNumber, and a later
            // UpdateEntity writes that cached value back to the table.
            string theQuery = null;
            bool succesful = false;
            DatabaseManager dbMgr = null;

            try
            {
                dbMgr = new DatabaseManager();
                theQuery = "UPDATE Panel set SerialNumber='' WHERE EntityUID=" + panelUid;
                SqlCommand theCommand = new SqlCommand(theQuery, (SqlConnection)dbMgr.Connection());
                if (dbMgr.ExecuteTransactionNonQuery(theCommand) == 1)
                {
                    succesful = true;
                }
                else
                {
                    succesful = false;
                }

                return succesful;

            }
            catch (Exception e)
            {
                _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.ResetPanelPassword " + e.ToString());
                return false;
            }
            finally
            {
                if (dbMgr != null) dbMgr.Close();
            }
        }

        /// <summary>
        /// returns the time stamp for a config file
        /// </summary>
        /// <param name="installationUid"></param>
        /// <returns></returns>
        public DateTime GetConfigTimestamp(int installationUid)
        {
            // Returns the Modified time of one Installations row, or DateTime.MinValue when the
            // row is missing, the value is NULL or the query fails.
            DateTime retVal = DateTime.MinValue;
            DbDataReader dataReader = null;
            DatabaseManager dbMgr = null;

            try
            {
                dbMgr = new DatabaseManager();
                dataReader = dbMgr.ExecuteReader("SELECT Modified FROM Installations where Uid = " + installationUid);
                if (dataReader == null) return DateTime.MinValue;

                try //incase dodgey db
                {
                    if (dataReader.Read())
                    {
                        retVal = (DateTime)dataReader[0]; // conversion should be ok
                    }
                }
                catch (Exception e)
                {
                    retVal = DateTime.MinValue;
                    _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.GetConfigTimestamp default timestamp to null for installation uid " + installationUid + " " + e.ToString());
                }


                if (dataReader != null) dataReader.Close();
                return retVal;
            }
            catch (Exception e)
            {
                if (dataReader != null) dataReader.Close();
                _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.GetPreviousConfigUid " + e.ToString());
                return DateTime.MinValue;
            }
            finally
            {
                if (dbMgr != null) dbMgr.Close();
            }
        }


        /// <summary>
        /// save a cbc pattern change to the db, in the form of a diff gram
        /// </summary>
        /// <param name="diffGram"></param>
        /// <param name="oldConfigId"></param>
        /// <param name="newConfigId"></param>
        /// <param name="panelUid"></param>
        /// <param name="changeViaPanel"></param>
        /// <param name="panelTime"></param>
        /// <returns></returns>
        public bool SaveDiffGram(byte[] diffGram, int oldConfigId, int newConfigId, int panelUid, int changeViaPanel, DateTime panelTime)
        {
            // Records one engineer change as a binary diffgram between two installation ids for a
            // panel, stamped with the local time now as DiffTime and with the caller's panel time.
            // DiffTime is what GetDiffHistory filters on and what GetDiffGram(panelUid, ticks)
            // matches exactly. The cache is not touched.
            string theQuery = null;
            SqlCommand theCommand = null;
            bool succesful = false;
            DatabaseManager dbMgr = null;
            try
            {
                dbMgr = new DatabaseManager();
                dbMgr.BeginTransaction();

                theQuery = "INSERT into EngineerActions (DiffGram, OldConfigurationID,NewConfigurationID, PanelUid, DiffTime, ChangeViaPanel, PanelTime) values (@diffgram,"
                    + oldConfigId + ", " + newConfigId + ", " + panelUid + " ,@Modified," + changeViaPanel + ",@PanelTime)";

                theCommand = new SqlCommand(theQuery, (SqlConnection)dbMgr.Connection());

                SqlParameter param = new SqlParameter("@diffgram", System.Data.SqlDbType.VarBinary, diffGram.Length);
                param.Value = diffGram;
                theCommand.Parameters.Add(param);

                SqlParameter DateTimeParam = new SqlParameter("@Modified", System.Data.SqlDbType.DateTime);
                DateTimeParam.Value = DateTime.Now;
                theCommand.Parameters.Add(DateTimeParam);

                SqlParameter PanelTimeParam = new SqlParameter("@PanelTime", System.Data.SqlDbType.DateTime);
                PanelTimeParam.Value = panelTime;
                theCommand.Parameters.Add(PanelTimeParam);

                // Exactly one inserted row commits; anything else rolls back and returns false.
                if (dbMgr.ExecuteTransactionNonQuery(theCommand) == 1)
                {
                    succesful = true;
                }
                else
                {
                    succesful = false;
                }

                if (!succesful)
                {
                    dbMgr.Rollback();
                    return false;
                }
                dbMgr.Commit();

                return succesful;

            }
            catch (Exception e)
            {
                _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.SaveDiffGram failed for config files " + oldConfigId + " and " + oldConfigId + e.ToString());
                return false;
            }
            finally
            {
                if (dbMgr != null) dbMgr.Close();
            }
        }

        /// <summary>
        /// update a stored cbc pattern change in the db, in the form of a diff gram
        /// </summary>
        /// <param name="diffGram"></param>
        /// <param name="oldConfigId"></param>
        /// <param name="newConfigId"></param>
        /// <returns></returns>
        public bool UpdateDiffGram(byte[] diffGram, int oldConfigId, int newConfigId)
        {
            // Replaces the diffgram of the EngineerActions row for one old and new configuration
            // pair, restamps DiffTime with the time now and sets PanelTime to DateTime.MaxValue.
            // The pair must match exactly one row; no match or several rolls back and returns
            // false.
            string theQuery = null;
            SqlCommand theCommand = null;
            bool succesful = false;
            DatabaseManager dbMgr = null;
            try
            {
                dbMgr = new DatabaseManager();
                dbMgr.BeginTransaction();

                theQuery = "UPDATE EngineerActions SET DiffGram=@diffgram, DiffTime=@Modified, PanelTime=@PanelTime WHERE OldConfigurationID="
                    + oldConfigId + " AND NewConfigurationID=" + newConfigId;

                theCommand = new SqlCommand(theQuery, (SqlConnection)dbMgr.Connection());

                SqlParameter param = new SqlParameter("@diffgram", System.Data.SqlDbType.VarBinary, diffGram.Length);
                param.Value = diffGram;
                theCommand.Parameters.Add(param);

                SqlParameter DateTimeParam = new SqlParameter("@Modified", System.Data.SqlDbType.DateTime);
                // Restamping DiffTime changes the value GetDiffGram(panelUid, ticks) must be
                // given, so ticks taken from an earlier history listing no longer find this row.
                DateTimeParam.Value = DateTime.Now;
                theCommand.Parameters.Add(DateTimeParam);

                SqlParameter PanelTimeParam = new SqlParameter("@PanelTime", System.Data.SqlDbType.DateTime);
                PanelTimeParam.Value = DateTime.MaxValue;
                theCommand.Parameters.Add(PanelTimeParam);

                if (dbMgr.ExecuteTransactionNonQuery(theCommand) == 1)
                {
                    succesful = true;
                }
                else
                {
                    succesful = false;
                }

                if (!succesful)
                {
                    dbMgr.Rollback();
                    return false;
                }
                dbMgr.Commit();

                return succesful;

            }
            catch (Exception e)
            {
                _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.SaveDiffGram failed for config files " + oldConfigId + " and " + oldConfigId + e.ToString());
                return false;
            }
            finally
            {
                if (dbMgr != null) dbMgr.Close();
            }
        }
        public ConfigHolder GetDiffGram(int configUid)
        {
            // Looks up the change whose NewConfigurationID is configUid. If several rows match,
            // the loop keeps overwriting the holder and the last row read wins; with no match an
            // empty ConfigHolder comes back, not null. Null means the query could not run or a
            // cast failed.
            DbDataReader dataReader = null;
            ConfigHolder retHolder = new ConfigHolder();
            DatabaseManager dbMgr = null;
            try
            {
                dbMgr = new DatabaseManager();
                dataReader = dbMgr.ExecuteReader("select DiffGram,OldConfigurationID,DiffTime from EngineerActions where NewConfigurationID = " + configUid);

                if (dataReader == null) return null;
                while (dataReader.Read())
                {
                    retHolder.DiffGram = (byte[])dataReader[0];
                    retHolder.PreviousConfigurationUid = (int)dataReader[1];
                    retHolder.CurrentConfigurationUid = configUid;
                    retHolder.DiffTime = (DateTime)dataReader[2];



                }
                return retHolder;

            }
            catch (Exception e)
            {
                _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.DiffGram failed for new config uid " + configUid + " " + e.ToString());
                return null;
            }
            finally
            {
                if (dataReader != null) dataReader.Close();
                if (dbMgr != null) dbMgr.Close();
            }
        }


        /// <summary>
        /// retrieve diffgram with ticks as input
        /// </summary>
        /// <param name="panelUid"></param>
        /// <param name="ticks"></param>
        /// <returns></returns>
        public ConfigHolder GetDiffGram(int panelUid, Int64 ticks)
        {
            // Finds a panel's change by its exact DiffTime; only the first match is read and an
            // empty holder means none. SQL Server datetime keeps about 1/300 of a second, so the
            // ticks must come from a stored value, such as those GetDiffHistory returns, rather
            // than from a fresh DateTime.
            DbDataReader dataReader = null;
            string theQuery = null;
            SqlCommand theCommand = null;
            ConfigHolder retHolder = new ConfigHolder();
            DatabaseManager dbMgr = null;

            theQuery = "select DiffGram,OldConfigurationID,NewConfigurationID  from EngineerActions where panelUid = " +
                panelUid + " AND DiffTime = @TimeMatch";
            // The manager and command are built before the try, so a failure while creating them
            // reaches the caller rather than being logged.
            dbMgr = new DatabaseManager();
            theCommand = new SqlCommand(theQuery, (SqlConnection)dbMgr.Connection());

            SqlParameter param = new SqlParameter("@TimeMatch", System.Data.SqlDbType.DateTime);
            param.Value = new DateTime(ticks);
            theCommand.Parameters.Add(param);


            try
            {

                dataReader = theCommand.ExecuteReader();
                if (dataReader == null) return null;
                if (dataReader.Read())
                {
                    retHolder.DiffGram = (byte[])dataReader[0];
                    retHolder.PreviousConfigurationUid = (int)dataReader[1];
                    retHolder.CurrentConfigurationUid = (int)dataReader[2];
                    retHolder.DiffTime = new DateTime(ticks);
                }

                return retHolder;

            }
            catch (Exception e)
            {
                _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.DiffGram failed for panel uid " + panelUid + " " + e.ToString());
                return null;
            }
            finally
            {
                if (dataReader != null) dataReader.Close();
                if (dbMgr != null) dbMgr.Close();
            }
        }


        public byte[] GetPreviousInstallation(int panelUid)
        {
            // Returns the binary of the installation GetPreviousConfigUid picks, so for a panel
            // with one installation this is the current binary, and with none the lookup is for
            // Uid 0. GetPreviousConfigUid opens and closes its own connection before this method's
            // query runs.
            DbDataReader dataReader = null;
            byte[] installation;
            int uid;
            DatabaseManager dbMgr = null;

            try
            {
                installation = null;
                dbMgr = new DatabaseManager();


                //find install uid, to get previous binary
                uid = GetPreviousConfigUid(panelUid);

                dataReader = dbMgr.ExecuteReader("select Installation from Installations where Uid = " + uid);

                if (dataReader == null) return null;
                if (dataReader.Read())
                {
                    installation = (byte[])dataReader[0];
                }




                return installation;
            }
            catch (Exception e)
            {
                _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.GetInstallation failed for paneluid " + panelUid + " " + e.ToString());
                return null;
            }
            finally
            {
                if (dataReader != null) dataReader.Close();
                if (dbMgr != null) dbMgr.Close();
            }

        }


        public string GetDiffHistory(Int64 fromTicks, Int64 toTicks, int panelUid)
        {
            // Lists a panel's changes whose DiffTime lies between the two tick values inclusive,
            // as diffTicks,panelTicks,changeViaPanel followed by a colon for each row, so the
            // string ends with a colon. A NULL PanelTime prints Unknown and a NULL ChangeViaPanel
            // prints 0, as in "A,Unknown,0:". No ORDER BY is given, so row order is up to the
            // server. An empty range gives an empty string; null means failure.
            DbDataReader dataReader = null;
            DatabaseManager dbMgr = null;
            SqlParameter Time2 = null;
            SqlParameter Time1 = null;
            string theQuery;
            SqlCommand theCommand= null;

            try
            {
                dbMgr = new DatabaseManager();
                theQuery = "select DiffTime, PanelTime, ChangeViaPanel from EngineerActions where PanelUid = " + panelUid + " AND DiffTime >= @FromTime AND DiffTime <= @ToTime";
                theCommand = new SqlCommand(theQuery, (SqlConnection)dbMgr.Connection());

                Time1 = new SqlParameter("@FromTime", System.Data.SqlDbType.DateTime);
                // new DateTime throws for a negative or too large tick count, and a date before
                // 1753 is outside the datetime parameter's range; both end in the catch with a
                // null return.
                Time1.Value = new DateTime(fromTicks);
                theCommand.Parameters.Add(Time1);

                Time2 = new SqlParameter("@ToTime", System.Data.SqlDbType.DateTime);
                Time2.Value = new DateTime(toTicks);
                theCommand.Parameters.Add(Time2);

                dataReader = theCommand.ExecuteReader();

                if (dataReader == null) return null;
                StringBuilder data = new StringBuilder();

                while (dataReader.Read())
                {
                    try
                    {
                        try
                        {
                            data.Append(((DateTime)dataReader[0]).Ticks.ToString());
                        }
                        catch
                        {
                            data.Append("Unknown");
                        }
                        data.Append(",");
                        try
                        {
                            data.Append(((DateTime)dataReader[1]).Ticks.ToString());
                        }
                        catch
                        {
                            data.Append("Unknown");
                        }
                        data.Append(",");
                        try
                        {
                            data.Append(((int)dataReader[2]).ToString());
                        }
                        catch
                        {
                            data.Append("0");
                        }
                        data.Append(':');
                    }
                    catch (Exception e)
                    {
                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.GetDiffHistory " + e.ToString());
                    }

                }
                return data.ToString();

            }
            catch (Exception e)
            {
                _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.GetDiffHistory failed for paneluid " + panelUid + " " + e.ToString());
                return null;
            }
            finally
            {
                if (dataReader != null) dataReader.Close();
                if (dbMgr != null) dbMgr.Close();
            }

        }

        /// <summary>
        /// get 20 most recent entries
        /// </summary>
        /// <param name="panelUid"></param>
        /// <returns></returns>
        public string GetTop20DiffHistory(int panelUid)
        {
            // Same row format as GetDiffHistory, for the panel's 20 highest EngineerActions Uids,
            // newest first.
            DbDataReader dataReader = null;
            DatabaseManager dbMgr = null;

            string theQuery;
            SqlCommand theCommand = null;

            try
            {
                dbMgr = new DatabaseManager();
                theQuery = "select Top(20) DiffTime, PanelTime, ChangeViaPanel from EngineerActions where PanelUid = " + panelUid + "order By Uid Desc";
                theCommand = new SqlCommand(theQuery, (SqlConnection)dbMgr.Connection());

                dataReader = theCommand.ExecuteReader();

                if (dataReader == null) return null;
                StringBuilder data = new StringBuilder();

                while (dataReader.Read())
                {
                    try
                    {
                        try
                        {
                            data.Append(((DateTime)dataReader[0]).Ticks.ToString());
                        }
                        catch
                        {
                            data.Append("Unknown");
                        }
                        data.Append(",");
                        try
                        {
                            data.Append(((DateTime)dataReader[1]).Ticks.ToString());
                        }
                        catch
                        {
                            data.Append("Unknown");
                        }
                        data.Append(",");
                        try
                        {
                            data.Append(((int)dataReader[2]).ToString());
                        }
                        catch
                        {
                            data.Append("0");
                        }

                        data.Append(':');
                    }
                    catch (Exception e)
                    {
                        _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.GetTop20DiffHistory " + e.ToString());
                    }

                }

                return data.ToString();

            }
            catch (Exception e)
            {
                _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.GetTop20DiffHistory failed for paneluid " + panelUid + " " + e.ToString());
                return null;
            }
            finally
            {
                if (dataReader != null) dataReader.Close();
                if (dbMgr != null) dbMgr.Close();
            }

        }

        /// <summary>
        /// work out the panel entity uid from the installation id. returns 0 on failure
        /// </summary>
        /// <param name="installationID"></param>
        /// <returns></returns>
        public int GetPanelEntityUidByInstallationID(int installationID)
        {
            // Returns the entity uid of the first non-deleted panel with this InstallationID, or 0
            // when none matches or the query fails. If several live panels share the id, which one
            // comes back depends on the server's row order.
            DbDataReader dataReader = null;
            int uid = 0;
            DatabaseManager dbMgr = null;
            try
            {
                dbMgr = new DatabaseManager();
                dataReader = dbMgr.ExecuteReader("SELECT     EntityUid FROM         Panel, Entity where Entity.Uid = Panel.EntityUid And Entity.Deleted = 0 And InstallationID = " + installationID);
                if (dataReader == null) return 0;
                if (dataReader.Read())
                {
                    uid = (int)dataReader[0];
                }
                return uid;
            }
            catch (Exception e)
            {
                _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.GetPanelEntityUidBySerialNumber failed for InstallationID " + installationID + " " + e.ToString());
                return 0;
            }
            finally
            {
                if (dataReader != null) dataReader.Close();
                if (dbMgr != null) dbMgr.Close();
            }
        }

        /// <summary>
        /// free memory so no leaks
        /// </summary>
        public void cleanUp()
        {
            // Empties all three caches without taking the dictionary lock. Entities and panel
            // types can be refilled with LoadEntities and LoadPanelTypes, but firmware names are
            // read only in the constructor, so they stay empty afterwards.
            try
            {
                _entityDict.Clear();
                _firmwareVersionDict.Clear();
                _panelTypeDict.Clear();
            }
            catch (Exception e)
            {
                _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.cleanUp failed  " + e.ToString());

            }

        }

        public string GetLongPanelType(int type)
        {
            try
            {
                // A missing key throws KeyNotFoundException, which is logged and turned into null;
                // this cache is filled only by LoadPanelTypes.
                return _panelTypeDict[type];
            }
            catch (Exception e)
            {
                _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.GetLongPanelType failed to look up panel type" + e.ToString());
                return null;
            }

        }

        public string GetLongPanelVersion(int version)
        {
            try
            {
                // Same lookup over the firmware names read from the text file; a missing number
                // gives null.
                return _firmwareVersionDict[version];
            }
            catch (Exception e)
            {
                _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.GetLongPanelVersion failed to look up panel version" + e.ToString());
                return null;
            }
        }

        public int GetPanelUidByInstallationUid(int installationID)
        {
            int uid = 0;
            DatabaseManager dbMgr = null;

            try
            {
                dbMgr = new DatabaseManager();
                // Same match as GetPanelEntityUidByInstallationID, read as a single value; any
                // failure in the read or the int cast is logged and gives 0.
                uid = (int)dbMgr.ExecuteTransactionScalar("SELECT EntityUID FROM Panel,Entity where Entity.Uid = Panel.EntityUid And Entity.Deleted = 0 And InstallationID = " + installationID);
                return uid;
            }
            catch (Exception e)
            {
                _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.GetPanelUidByInstallationUiod finding panel " + installationID + " " + e.ToString());
                return 0;

            }
            finally
            {
                if (dbMgr != null) dbMgr.Close();
            }
        }

        public string GetDBVersion()
        {
            DatabaseManager dbMgr = null;
            string version = null;

            try
            {

                lock (this)
                {

                    dbMgr = new DatabaseManager();

                    // The SPCSystem row with the highest Uid holds the current version; a value
                    // that is not a string fails the cast and goes to the catch.
                    version = (string)dbMgr.ExecuteScalar("SELECT TOP (1) Version FROM SPCSystem ORDER BY Uid DESC");
                    return version;
                }
            }
            catch (Exception e)
            {
                dbMgr.Rollback();
                _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.GetDBVersion adding alarm  " + e.ToString());
                return null;
            }
            finally
            {
                dbMgr.Close();
            }
        }

        public bool AddDbVersion(string version)
        {
            bool succesful = false;
            DatabaseManager dbMgr = null;
            try
            {

                lock (this)
                {

                    // Appends a version row; GetDBVersion then reports it because it has the
                    // highest Uid.
                    dbMgr = new DatabaseManager();

                    //add new version into SPCSystem
                    if (dbMgr.ExecuteTransactionNonQuery("INSERT INTO SPCSystem(Version) values ('" + EscapeSql(version) + "')") == 1)
                    {
                        succesful = true;
                    }
                    else succesful = false;
                }

                return succesful;
            }
            catch (Exception e)
            {
                dbMgr.Rollback();
                _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.AddDbVersion " + e.ToString());
                return false;
            }
            finally
            {
                dbMgr.Close();
            }
        }

        public bool AddPanelType(int uid, string name)
        {
            bool succesful = false;
            DatabaseManager dbMgr = null;
            try
            {

                lock (this)
                {

                    dbMgr = new DatabaseManager();

                    // Writes the table row only; _panelTypeDict is not updated, so
                    // GetLongPanelType misses the new type until LoadPanelTypes runs again.
                    if (dbMgr.ExecuteTransactionNonQuery("INSERT INTO PanelType (Uid, Name) values ("
                        + uid + ",'" + EscapeSql(name) + "')") == 1)
                    {
                        succesful = true;
                    }
                    else succesful = false;
                }

                return succesful;
            }
            catch (Exception e)
            {
                dbMgr.Rollback();
                _logManager.log(abLogger.typeLog.Exception, 1, "EntityManager.AddPanelType " + e.ToString());
                return false;
            }
            finally
            {
                dbMgr.Close();
            }
        }

        /// <summary>
        /// load the firmware versions text file from files directory, and store in _firmwareVersionDict
        /// </summary>
        private void LoadFirmwareVersionsFile()
        {
            try
            {
                string[] contents;
                // The file is looked for in the folder that holds the executing assembly's first
                // module.
                string dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                contents = File.ReadAllLines(dir + @"\serverfirmwareversions.txt");
                string[] items;
                int key = 0;
                string version;

                // Each line must read number,text: "5,abc" stores key 5 with value abc, and
                // anything after a second comma is dropped. A blank line, a missing comma, a
                // non-number or a repeated key throws, and since the try wraps the whole loop the
                // remaining lines are not read, while lines already added stay.
                for (int i = 0; i < contents.Length; ++i)
                {
                    items = contents[i].Split(new char[] { ',' });
                    key = int.Parse(items[0]);
                    version = items[1];
                    _firmwareVersionDict.Add(key, version);
                }
            }
            catch (Exception e)
            {
                LogManager.Instance.log(abLogger.typeLog.Exception, 1, "EntityManager.LoadFirmwareVersionsFile " + e.ToString());
            }
        }

        /// <summary>
        /// doubles single quotes so a value can sit inside a sql string literal
        /// </summary>
        private static string EscapeSql(string value)
        {
            // Null passes through, and concatenating null into a quoted literal gives an empty one
            // ("'" + null + "'" is ''), so a null field is stored as an empty string.
            if (value == null) return null;
            return value.Replace("'", "''");
        }


        #endregion

    }
}
