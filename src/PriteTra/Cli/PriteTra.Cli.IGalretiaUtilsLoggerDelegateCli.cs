/*
 * COM-visible logging sink with one method per severity, each taking the same source-location
 * arguments plus a message.
 */
namespace PriteTra.Cli {
    using System;
    using System.Collections.Concurrent;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ObjectiveC;
    using System.Runtime.Versioning;
    using System.Security;


    [ComVisible(true)]
    [Guid("6E229B93-0043-45AE-9051-18AFD09AFB8B")]
    public interface IGalretiaUtilsLoggerDelegateCli {
        /// <summary>
        /// fileName, functionName and lineNumber give the source location of the message;
        /// lineNumber is unsigned, so it cannot be negative.
        /// </summary>
        [ComVisible(true)]
        void LogFatal(string fileName, string functionName, string message, uint lineNumber);

        [ComVisible(true)]
        void LogError(string fileName, string functionName, string message, uint lineNumber);

        [ComVisible(true)]
        void LogWarning(string fileName, string functionName, string message, uint lineNumber);

        [ComVisible(true)]
        void LogInfo(string fileName, string functionName, string message, uint lineNumber);

        [ComVisible(true)]
        void LogVerbose(string fileName, string functionName, string message, uint lineNumber);

        /// <summary>
        /// Same signature as the other levels; only the method chosen carries the level.
        /// </summary>
        [ComVisible(true)]
        void LogAOL(string fileName, string functionName, string message, uint lineNumber);
    }
}
