using System;
using System.IO;
using System.Reflection;
using System.Data.Common;

using Elnevex.SigNETPro.TechnicalServices.LogManager;
using Elnevex.SigNETPro.TechnicalServices.XmlParsing;

namespace Elnevex.SigNETPro.TechnicalServices.DatabaseManager
{
    #region layered implementations

    /// <summary>
    /// A database manager that provides standard underlying database functionality.
    /// </summary>
    public class DatabaseManager
    {
        #region Private Variables

        
        /// <summary>
        /// Stays null when the configured type is unknown.
        /// </summary>
        private AbstractDatabase    _database = null;
        private XMLFileManager      _xfm = null;
                
        // Static variables...  
        // WARNING: Threads cannot change these at runtime !!
        // NOTE: because this is the data access of the entire thick client
        //       each connection to the database makes its own one of these
        //       I have made the configuration storage static because it is only for the configuration database 
        //          and there is only one of those thus all connections share those values
        private static uint         _databaseSource;
        /// <summary>
        /// Shared by all instances and read from the settings file once, when still null.
        /// </summary>
        private static string       _databaseConnectString;
        /// <summary>
        /// Per-instance connection string from the caller, so instances of this constructor can
        /// target different databases.
        /// </summary>
        private string              _instanceConnectString;
        private static int          _destination;

        #endregion


        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public DatabaseManager()
        {
            // NOTE: this form of the constructor should be used when used by the unauthenticated NetPro Viewer
            //       since the assumption in the initalizer is that the database MUST be opened ( security issues )        
            Init();
        }
        
		public DatabaseManager(uint databaseSource, string connectionString)
		{
			Init(databaseSource, connectionString);
			
		}

        #endregion

        //Need to be able to access the connection outside this class
        public System.Data.Common.DbConnection Connection()
        {
            // Hands out the live connection this manager uses, so closing it from outside affects
            // every later call here. Throws if Init chose no database type.
            return _database.Connection;
        }

        #region Configured Operations

        /// <summary>
        /// A database manager that provides standard underlying database functionality.
        /// NOTE: this connect version uses the configurated xml file settings, DOES NOT BREAK OUT BUT WILL RETURN ON FAILURE
        /// </summary>
        private void Init(uint databaseSource, string connectionString)
        {
            try
            {
                // setup the configration for the database and the class ( not really needed anymore since the only values read in now are static and do not change )
                // read the process name
                string binDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);

                // The settings file is looked up next to the executing assembly, not in the
                // current working directory.
                _xfm = new XMLFileManager(binDirectory + @"\TechnicalServices.xml");

                // The connection string and the type are per instance; the log destination stays in
                // a static shared by every instance.
                _instanceConnectString = connectionString;


                // detect and warn about : 
                // NOTE: we have decided to use the static variables above with respect to databse connections 
                //       because most database connections will use the same database !!
                //       and we dont want to increase the number of reads an application makes on the configuration files 
                // NOTE: if the databse is not one of these static settings we will read only that single value in
                if (_databaseSource < 0 || _databaseSource > 2)             // sets default value
                {
                    _instanceConnectString = connectionString;
                    _databaseSource = uint.Parse(_xfm.XMLFileReader("DATABASESOURCE", "type", 0));

                    // we have to use one of the static files here in order that the logger works how it should
                    string destinationString = _xfm.XMLFileReader("LOGGER", "destination", 0);

                    try
                    {
                        _destination = int.Parse(destinationString);
                    }
                    catch (Exception)
                    {
                        // An unparsable destination falls back to -1, which makes every error
                        // branch in Init log.
                        _destination = -1;
                    }
                }



                // we use what is left as a settings here because there are two databases ( the other is for the dbase thick client )
                //   and the connection string can be changed quite often.
                switch (databaseSource)
                {
                    case 0:
                        {
                            _database = new AccessDatabase(_instanceConnectString);

                            break;
                        }
                    case 1:
                        {
                            _database = new SQLServerDatabase(_instanceConnectString);
                            break;
                        }
                    // No case sets _database, so it stays null and the Open call below throws; the
                    // catch swallows it. The constructor never throws, but later calls through
                    // this instance hit a null _database.
                    default:
                        {
                            if (_destination == 0 || _destination == -1)
                            {
                                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1u, "DatabaseManager.Init unknown database type");
                            }
                            break;
                        }
                }



                // open the database so its ready to funtion
                _database.Open();
            }
            catch (Exception e)
            {
                // The destination values route logging: a caught error here is logged only for 1
                // or -1, and an unknown type is logged only for 0 or -1, so an unparsable
                // destination (-1) logs both.
                if (_destination == 1 || _destination == -1)
                {
                    LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1u, "DatabaseManager.Init Error reading user persistence source " + e.Message);
                }
            }
        }

        /// <summary>
        /// Is the database connected?
        /// </summary>
        /// <returns>True if database could be opened false if not</returns>
        public bool TestDatabase()
        {
            try
            {
                // Open and transitional states (Connecting, Executing, Fetching) count as usable;
                // only Closed and Broken return false.
                if (_database.Connection.State == System.Data.ConnectionState.Open)
                {
                    return true;
                }
                else if ((_database.Connection.State == System.Data.ConnectionState.Closed) || (_database.Connection.State == System.Data.ConnectionState.Broken))
                {
                    return false;
                }
                else
                {
                    // Any other still works
                    return true;
                }
            }
            catch (Exception e)
            {
                // A null _database lands here, so this returns false and logs whatever the
                // destination setting.
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1u, "DatabaseManager.TestDatabase " + e.ToString());
                return false;
            }
        }

        /// <summary>
        /// A database manager that provides standard underlying database functionality.
        /// NOTE: this connect version uses the configurated xml file settings, DOES NOT BREAK OUT BUT WILL RETURN ON FAILURE
        /// </summary>
        private void Init()
        {
            try
            {
                // setup the configration for the database and the class ( not really needed anymore since the only values read in now are static and do not change )
                // read the process name
                string binDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);

                _xfm = new XMLFileManager(binDirectory + @"\TechnicalServices.xml");

                // we only want to read these two values from the configuration file once
                if (_databaseConnectString == null)
                {
                    // put them in class, will only be a problem with threading
                    // If this parse throws, the connect string is still null, so later instances
                    // read the settings again. The catch below then logs only if destination is
                    // already 1 or -1.
                    _databaseSource = uint.Parse(_xfm.XMLFileReader("DATABASESOURCE", "type", 0));
                    _databaseConnectString = _xfm.XMLFileReader("DATABASESOURCE", "connectString", 0);

                    // we have to use one of the static files here in order that the logger works how it should
                    string destinationString = _xfm.XMLFileReader("LOGGER", "destination", 0);

                    try
                    {
                        _destination = int.Parse(destinationString);
                    }
                    catch (Exception)
                    {
                        _destination = -1;
                    }
                }


                // 0 selects Access, 1 selects SQL Server; any other value leaves no database.
                switch (_databaseSource)
                {
                    case 0:
                        {
                            _database = new AccessDatabase(_databaseConnectString);

                            break;
                        }
                    case 1:
                        {
                            _database = new SQLServerDatabase(_databaseConnectString);
                            break;
                        }
                    default:
                        {
                            if (_destination == 0 || _destination == -1)
                            {
                                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1u, "DatabaseManager.Init unknown database type");
                            }
                            break;
                        }
                }

                // open the database so its ready to funtion
                _database.Open();
            }
            catch (Exception e)
            {
                // The catch logs only for destination 1 or -1. A failure before the destination is
                // read still sees the earlier value (0 if never set), so it goes unlogged.
                if (_destination == 1 || _destination == -1)
                {
                    LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1u, "DatabaseManager.Init Error reading user persistence source " + e.Message);
                }
            }

        }

        /// <summary>
        /// Open a connection using the database string established in the constructor.
        /// </summary>
        public void Open()
        {
            // Defensive coding to handle the case where something closed connection early.
            try
            {
                // Reopens only from Closed. A Broken connection is left as is, and an already open
                // one is not reopened, since opening an open ADO.NET connection throws.
                if (_database.Connection.State == System.Data.ConnectionState.Closed)
                {
                    _database.Open();
                }
            }
            catch (Exception e)
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1u, "DatabaseManager.Open Error opening database connection " + e.ToString());
            }
        }

        /// <summary>
        /// Close the underlying database connection.
        /// </summary>
        public void Close()
        {
            try
            {
                _database.Close(); 
            }
            catch (Exception e)
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1u, "DatabaseManager.Close Error opening database connection " + e.ToString());
            }
        }


        /// <summary>
        /// Inserts, updates, or deletes records as specified in the provided SQL string.
        /// </summary>
        /// <param name="sql">The SQL query to execute against which ever database
        /// the manager is connected to.</param>
        /// <returns>The number of records affected.</returns>
        public int ExecuteNonQuery(string sql)
        {
            // These pass-throughs catch nothing, so provider exceptions and a null _database reach
            // the caller, unlike Init, Open and Close.
            return _database.ExecuteNonQuery(sql);
        }

        //Execute non-query with command (non-transacted)
        public int ExecuteNonQuery(DbCommand command)
        {
            return _database.ExecuteNonQuery(command);
        }

        //Execute non-query (transacted) and return int of rows 
        public int ExecuteTransactionNonQuery(string sql)
        {
            return _database.ExecuteTransactionNonQuery(sql);
        }

        public int ExecuteTransactionNonQuery(DbCommand command)
        {
            return _database.ExecuteTransactionNonQuery(command);
        }



        public object ExecuteTransactionScalar(string sql)
        {
            return _database.ExecuteTransactionScalar(sql);
        }

        public System.Data.Common.DbDataReader ExecuteTransactionReader(string sql)
        {
            return _database.ExecuteTransactionReader(sql);
        }

        //Setup the transaction
        public void BeginTransaction()
        {
            _database.BeginTransaction();
        }

        //Commit
        public void Commit()
        {
            _database.Commit();
        }

        //Rollback
        public void Rollback()
        {
            _database.Rollback();
        }

        public object    ExecuteScalar(string sql)
        {
            return _database.ExecuteScalar(sql);
        }

        public System.Data.Common.DbDataReader    ExecuteReader(string sql)
        {
            return _database.ExecuteReader(sql);
        }

        #endregion
        
        private static object _syncLock = new object();
    }

    #endregion



}
