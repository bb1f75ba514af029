/*
 * COM-visible interface for writing log records, one at a time or as a batch, each with a
 * completion callback.
 */
namespace PriteTra.Cli {
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ObjectiveC;
    using System.Runtime.Versioning;
    using System.Security;


    [ComVisible(true)]
    [Guid("EC6652F4-C343-4E9C-A7B2-8ECD481D6053")]
    public interface IPriteTraMessageSinkCli {
        /// <summary>
        /// The result is delivered through the callback rather than a return value.
        /// </summary>
        [ComVisible(true)]
        void LogMessage(LogRecordCli @record, LogMessageCallbackCli callback);

        /// <summary>
        /// A batch reports a single success flag and message for all of its records.
        /// </summary>
        [ComVisible(true)]
        void LogMessages(List<LogRecordCli> records, BatchLogMessageCallbackCli callback);
    }
}
