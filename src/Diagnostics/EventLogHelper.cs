using System.Diagnostics;

namespace Telririx.SmoothNooz.Diagnostics
{
    public static class EventLogHelper
    {
        public const string Source = "SmoothNooz";

        /// <summary>Writes szMessage under Source, creating the source when it is missing.</summary>
        public static void RecordEvent(string szMessage, EventLogEntryType type)
        {
            if (!EventLog.SourceExists(Source))
                EventLog.CreateEventSource(Source, "Application");
            EventLog.WriteEntry(Source, szMessage, type);
        }
    }
}
