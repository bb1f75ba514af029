/*
 * Numbers the client platforms a caller can report.
 */
namespace PriteTra.Cli {
    using System.Collections.Concurrent;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ObjectiveC;
    using System.Runtime.Versioning;
    using System.Security;


    [ComVisible(false)]
    public enum ClientRoleCli : int {
        /// <summary>
        /// Values run consecutively from 0 to 6; changing one changes the integer seen by any code
        /// that stores or passes it.
        /// </summary>
        CWAWindows = 0,
        CWAMac = 1,
        CWALinux = 2,
        CWAHTML5 = 3,
        CWAChrome = 4,
        CWAAndroid = 5,
        CWAIOS = 6,
    }
}
