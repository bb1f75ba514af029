/*
 * Defines an exception type that adds no data of its own, with the two constructors a
 * [Serializable] exception needs.
 */
namespace CrtImplementationDetails {
    using System;
    using System.Collections.Concurrent;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ObjectiveC;
    using System.Runtime.Serialization;
    using System.Runtime.Versioning;
    using System.Security;


    [ComVisible(false)]
    [Serializable]
    internal class OpenMPWithMultipleAppdomainsException : Exception
    {
        /// <summary>
        /// Restores state from serialized data through the base Exception constructor.
        /// </summary>
        protected OpenMPWithMultipleAppdomainsException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// Leaves the message at the Exception default.
        /// </summary>
        public OpenMPWithMultipleAppdomainsException()
        {
        }
    }
}
