/*
 * Delegate that returns the records found by a query, with a success flag and error message.
 */
namespace PriteTra.Cli {
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ObjectiveC;
    using System.Runtime.Versioning;
    using System.Security;


    /// <summary>
    /// Records arrive as a managed List; the success flag is marshalled as a single byte.
    /// </summary>
    [ComVisible(false)]
    public delegate void QueryMessagesCallbackCli(List<LogRecordCli> messages, [MarshalAs(UnmanagedType.U1)] bool success, string errorMessage);
}
