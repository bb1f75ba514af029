/*
 * COM-visible interface for reading stored log records and counting them, with every result
 * delivered through a callback.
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
    [Guid("85155D3A-CEDE-4212-91DA-09A4FBEAE086")]
    public interface IPriteTraMessageSourceCli {
        [ComVisible(true)]
        void QueryAllMessages(QueryMessagesCallbackCli callback);

        /// <summary>
        /// The general form; the ByLevel, ByModuleName and ByTimeRange methods each take a single
        /// criterion instead of a full filter.
        /// </summary>
        [ComVisible(true)]
        void QueryMessages(LogMessageQueryFilterCli filter, QueryMessagesCallbackCli callback);

        [ComVisible(true)]
        void QueryMessagesByLevel(string level, QueryMessagesCallbackCli callback);

        [ComVisible(true)]
        void QueryMessagesByModuleName(string moduleName, QueryMessagesCallbackCli callback);

        /// <summary>
        /// Both time bounds are passed as strings, not as date types.
        /// </summary>
        [ComVisible(true)]
        void QueryMessagesByTimeRange(string timeFrom, string timeTo, QueryMessagesCallbackCli callback);

        /// <summary>
        /// Counts records matching the filter; the overload below takes no filter.
        /// </summary>
        [ComVisible(true)]
        void GetMessageCount(LogMessageQueryFilterCli filter, MessageCountCallbackCli callback);

        [ComVisible(true)]
        void GetMessageCount(MessageCountCallbackCli callback);
    }
}
