/*
 * Assembly-level attribute that can be applied several times, each use naming one inline
 * namespace.
 */
namespace vc.cppcli.attributes.q {
    using System;
    using System.Collections.Concurrent;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ObjectiveC;
    using System.Runtime.Versioning;
    using System.Security;


    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    [ComVisible(false)]
    internal class CppInlineNamespaceAttribute : Attribute
    {
        /// <summary>
        /// The name is not stored in any field; it exists only as a constructor argument recorded
        /// in the assembly's metadata.
        /// </summary>
        public CppInlineNamespaceAttribute(string name)
        {
        }
    }
}
