/*
 * COM-visible interface for turning network access on or off and for setting or clearing a base
 * URL together with a logger delegate.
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


    /// <summary>
    /// The fixed Guid gives the interface the same COM identity on every build.
    /// </summary>
    [ComVisible(true)]
    [Guid("665ADFF4-943D-463E-AC1E-F5154E272B93")]
    public interface IGalretiaLogNetworkingConfigurableCli {
        [ComVisible(true)]
        void ConfigureNetworking(IGalretiaUtilsLoggerDelegateCli loggerDelegate, string baseUrl);

        [ComVisible(true)]
        void ClearNetworkingConfiguration();

        /// <summary>
        /// The flag is marshalled as one byte here and in the return of isNetworkAccessEnabled.
        /// </summary>
        [ComVisible(true)]
        void setNetworkAccessEnabled([MarshalAs(UnmanagedType.U1)] bool enabled);

        [return: MarshalAs(UnmanagedType.U1)]
        [ComVisible(true)]
        bool isNetworkAccessEnabled();
    }
}
