/*
 * Writes each diagnostic the service reports to the console as one line tagged with its level,
 * whichever of the six methods it arrives through.
 */
namespace Example {
    using System;
    using PriteTra.Cli;


    /// <summary>
    /// Logger delegate that prints each diagnostic with its level, function and line.
    /// </summary>
    public class ConsoleLogger : IGalretiaUtilsLoggerDelegateCli {
        public void LogFatal(string fileName, string functionName, string message, uint lineNumber) => Print("FATAL", functionName, message, lineNumber);

        public void LogError(string fileName, string functionName, string message, uint lineNumber) => Print("ERROR", functionName, message, lineNumber);

        public void LogWarning(string fileName, string functionName, string message, uint lineNumber) => Print("WARNING", functionName, message, lineNumber);

        public void LogInfo(string fileName, string functionName, string message, uint lineNumber) => Print("INFO", functionName, message, lineNumber);

        public void LogVerbose(string fileName, string functionName, string message, uint lineNumber) => Print("VERBOSE", functionName, message, lineNumber);

        public void LogAOL(string fileName, string functionName, string message, uint lineNumber) => Print("AOL", functionName, message, lineNumber);

        /// <summary>
        /// fileName is dropped, so a line reads like "[INFO] Upload:N Uploaded 2 records." with N
        /// the reporting line.
        /// </summary>
        private static void Print(string level, string functionName, string message, uint lineNumber) {
            Console.WriteLine($"[{level}] {functionName}:{lineNumber} {message}");
        }
    }
}
