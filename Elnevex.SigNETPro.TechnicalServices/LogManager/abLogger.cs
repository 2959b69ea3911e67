using System;

namespace Elnevex.SigNETPro.TechnicalServices.LogManager
{
    /// <summary>
    /// Base of the loggers: writes a message when its level is at most the level filter and its
    /// type at most the type filter (TechnicalServices.xml LOGGER level and type).
    /// </summary>
    public abstract class abLogger
    {
        /// <summary>
        /// Kinds of message, most important first.
        /// </summary>
        public enum typeLog
        {
            ERROR = 0,
            Exception = 1,
            WARNING = 2,
            DATABASE = 3,
            CLIENTSERVER = 4,
            LOGFILE = 5,
            LOGONLY = 6,
            INFORMATION = 7,
            Usage = 8,
            TRACE = 9,
            Debug = 10
        }

        /// <summary>
        /// Where the log goes, as TechnicalServices.xml LOGGER destination numbers it.
        /// </summary>
        public enum Destination
        {
            DATABASE = 0,
            FILE = 1,
            EVENT = 2
        }

        private uint _levelFilter;
        private uint _typeFilter;
        private object _lock = new object();

        protected abLogger(uint levelFilter, uint typeFilter)
        {
            _levelFilter = levelFilter;
            _typeFilter = typeFilter;
        }

        public void log(uint type, uint level, string message)
        {
            log(type, level, message, null);
        }

        public void log(uint type, uint level, string message, string user)
        {
            if (level > _levelFilter || type > _typeFilter)
            {
                return;
            }
            lock (_lock)
            {
                try
                {
                    write(type, level, message, user);
                }
                catch (Exception)
                {
                }
            }
        }

        protected abstract void write(uint type, uint level, string message, string user);

        public virtual void CleanUp()
        {
        }
    }
}
