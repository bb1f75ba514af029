/*
 * Turns sync events and logger calls into strings so tests can compare whole sequences with
 * Assert.Equal. Events gets entries like "BatchStarted 2", built from the event type's name and
 * its count, and Calls gets the level name followed by the message.
 */
namespace PriteTra.Cli.Tests {
    using System.Collections.Generic;


    /// <summary>
    /// Sync observer and logger delegate that keep each event's type and count, and each log
    /// call's level and message.
    /// </summary>
    public class Recorder : IGalretiaLogSyncObserverCli, IGalretiaUtilsLoggerDelegateCli {
        /// <summary>
        /// Tests clear it between phases of a test to check each phase on its own.
        /// </summary>
        public readonly List<string> Events = new List<string>();

        public readonly List<string> Calls = new List<string>();

        /// <summary>
        /// Only the type and count are kept; the error text is not.
        /// </summary>
        public void OnSyncEvent(SyncEventInfoCli eventInfo) => Events.Add(eventInfo.EventType + " " + eventInfo.MessageCount);

        public void LogFatal(string fileName, string functionName, string message, uint lineNumber) => Calls.Add("Fatal " + message);

        public void LogError(string fileName, string functionName, string message, uint lineNumber) => Calls.Add("Error " + message);

        public void LogWarning(string fileName, string functionName, string message, uint lineNumber) => Calls.Add("Warning " + message);

        public void LogInfo(string fileName, string functionName, string message, uint lineNumber) => Calls.Add("Info " + message);

        public void LogVerbose(string fileName, string functionName, string message, uint lineNumber) => Calls.Add("Verbose " + message);

        public void LogAOL(string fileName, string functionName, string message, uint lineNumber) => Calls.Add("AOL " + message);
    }
}
