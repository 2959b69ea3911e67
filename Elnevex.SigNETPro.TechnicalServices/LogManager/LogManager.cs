/*
 * Provides one lazily created, process-wide logger. Its settings come from TechnicalServices.xml,
 * beside the executing assembly's first module, and it hands log calls to a file, event-log or
 * database logger chosen at start-up. The Instance getter builds the object, and the constructor
 * runs Initialize. Initialize reads the level, type and destination, then calls one of the three
 * factory methods, each of which sets the shared _logger field. CleanUp releases that logger and
 * clears the instance, so the next Instance access builds and configures a new one.
 */
using System;
using System.Reflection;
using System.IO;

using Elnevex.SigNETPro.TechnicalServices.XmlParsing;
using Elnevex.SigNETPro.TechnicalServices.DatabaseManager;

#region Description
//The LogManager class is used for writing logs in the database, file or in the event log.
//The single instance is created on first access through the Instance property.
#endregion
namespace Elnevex.SigNETPro.TechnicalServices.LogManager
{
    public class LogManager
    {
        /// <summary>
        /// Marked volatile so a thread reading it outside the lock sees a fully constructed object.
        /// </summary>
        private static volatile LogManager _instance;
        private static object _syncLock = new Object();
        private XMLFileManager _xfm;
        private uint _logLevelFilter;
        private uint _logTypeFilter;
        private abLogger _logger;
        private DatabaseManager.DatabaseManager _databaseManager;

        public static LogManager Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once created, and the
                // inner test stops two threads that both saw null from each constructing one.
                if (_instance == null)
                {
                    lock (_syncLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new LogManager();
                        }
                    }
                }
                return _instance;
            }
        }

        private LogManager()
        {
            Initialize();
        }

        public void CleanUp()
        {
            if (_logger != null)
                _logger.CleanUp();

            if (_instance != null)
            {
                lock (_syncLock)
                {
                    if (_instance != null)
                    {
                        _instance = null;
                    }
                }
            }
        }

        private void Initialize()
        {
            // Any failure here is swallowed; if it happens before a logger is chosen, _logger
            // stays unset and the log calls write nothing.
            try
            {
                // The path is the module's directory joined with a backslash and the file name.
                _xfm = new XMLFileManager(Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + "\\" + "TechnicalServices.xml");

                // A missing or non-numeric level throws, reaching the outer catch before any
                // logger is set.
                _logLevelFilter = UInt32.Parse(_xfm.XMLFileReader("LOGGER", "level", 0));
                // Levels above 5 are clamped, so a configured 9 becomes 5.
                if (_logLevelFilter > 5)
                {
                    _logLevelFilter = 5;
                }

                _logTypeFilter = UInt32.Parse(_xfm.XMLFileReader("LOGGER", "type", 0));
                String logDestination = _xfm.XMLFileReader("LOGGER", "destination", 0);
                int destinationInt;

                // An unparseable destination falls back to 1 instead of aborting initialization.
                try { destinationInt = Int32.Parse(logDestination); }
                catch (Exception) { destinationInt = 1; }

                switch (destinationInt)
                {
                    case (int)abLogger.Destination.DATABASE: logDatabaseObj();
                        break;

                    case (int)abLogger.Destination.FILE: logFileObj();
                        break;

                    case (int)abLogger.Destination.EVENT: logEventObj();
                        break;

                    // Any number that matches none of the three Destination values still gets a
                    // file logger.
                    default: logFileObj(); break;
                }
            }
            catch
            {
            }
        }

        #region LogFile
        public void logFileObj()
        {
            try
            {
                uint max_log_files;
                String path = _xfm.XMLFileReader("LOGGER", "file", 0);
                
                try
                {
                    // A missing or non-numeric maxLogFiles becomes 4, and so does a value of 0
                    // below.
                    max_log_files = UInt32.Parse(_xfm.XMLFileReader("LOGGER", "maxLogFiles", 0));
                }
                catch
                {
                    max_log_files = 4;
                }

                if (max_log_files == 0)
                {
                    max_log_files = 4;
                }

                // A relative file setting is resolved against the module's directory, not the
                // current working directory.
                if (Path.IsPathRooted(path) == false)
                {
                    String binDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                    path = Path.Combine(binDirectory, path);
                }

                _logger = new fileLogger(path, _logLevelFilter, _logTypeFilter, max_log_files);
            }
            catch
            {
            }
        }
        #endregion

        #region eventLog
        public void logEventObj()
        {
            try
            {
                // The event source name is fixed, not read from the settings file.
                _logger = new eventLogger("SigNETPro", _logLevelFilter, _logTypeFilter);
            }
            catch
            {
            }
        }
        #endregion

        #region DatabaseLog
        public void logDatabaseObj()
        {
            try
            {
                // The DatabaseManager is kept in a field as well as being handed to the logger.
                _databaseManager = new DatabaseManager.DatabaseManager();
                _logger = new databaseLogger(_databaseManager, _logLevelFilter, _logTypeFilter);
            }
            catch
            {
            }
        }
        #endregion

        #region  overloaded log functions

        // register a log message nothing to do with users
        public void log(abLogger.typeLog type, uint level, string message)
        {
            // The enum is cast to uint for the logger; with no logger the message is dropped
            // without error.
            if (this._logger != null)
                this._logger.log((uint)type, level, message);
        }

        // register a log message also some-one user
        public void log(abLogger.typeLog type, uint level, string message, String user)
        {
            if (this._logger != null)
                this._logger.log((uint)type, level, message, user);
        }

        #endregion
    }
}
