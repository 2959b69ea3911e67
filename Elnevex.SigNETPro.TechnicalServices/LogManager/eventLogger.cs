/*
 * Writes each filtered entry to the system event log under a fixed source, with the user prefixed
 * when one is given.
 */
using System.Diagnostics;

namespace Elnevex.SigNETPro.TechnicalServices.LogManager
{
    /// <summary>
    /// Writes log entries to the system event log under the given source.
    /// </summary>
    public class eventLogger : abLogger
    {
        private string _source;

        public eventLogger(string source, uint levelFilter, uint typeFilter) : base(levelFilter, typeFilter)
        {
            _source = source;
        }

        protected override void write(uint type, uint level, string message, string user)
        {
            // ERROR and Exception (0 and 1) become Error entries, WARNING (2) a Warning, and every
            // higher type Information; the level is passed as the event ID.
            EventLogEntryType entryType = type <= (uint)typeLog.Exception ? EventLogEntryType.Error
                : type == (uint)typeLog.WARNING ? EventLogEntryType.Warning : EventLogEntryType.Information;
            EventLog.WriteEntry(_source, user == null ? message : user + ": " + message, entryType, (int)level);
        }
    }
}
