/*
 * Keeps a stack of EventHandler callbacks and runs them when the current AppDomain unloads or the
 * process exits. The static constructor creates the shared lock and the single instance, whose
 * constructor subscribes SingletonDomainUnload to both events. AddHandler pushes a prepared
 * delegate under the lock, and SingletonDomainUnload walks the stack under the same lock, so
 * handlers run newest first.
 */
namespace CrtImplementationDetails {
    using System;
    using System.Collections;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.ConstrainedExecution;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ObjectiveC;
    using System.Runtime.Versioning;
    using System.Security;
    using System.Threading;


    [ComVisible(false)]
    internal class ModuleUninitializer : Stack
    {
        [SecuritySafeCritical]
        internal void AddHandler(EventHandler handler)
        {
            // Set by Monitor.Enter only once the lock is held, so the finally block never releases
            // a monitor it does not own.
            bool lockTaken = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                Monitor.Enter(@lock, ref lockTaken);
                // Prepares the handler ahead of time so it can run inside the constrained region
                // used at shutdown.
                RuntimeHelpers.PrepareDelegate(handler);
                // Pushing onto the top means this handler will run before every handler added
                // earlier.
                Push(handler);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(@lock);
                }
            }
        }

        [SecurityCritical]
        static ModuleUninitializer()
        {
            // Both statics are set here before any caller can reach AddHandler through
            // _ModuleUninitializer.
            @lock = new object();
            _ModuleUninitializer = new ModuleUninitializer();
        }

        [SecuritySafeCritical]
        private ModuleUninitializer()
        {
            // One delegate is attached to both DomainUnload and ProcessExit.
            EventHandler eventHandler = new EventHandler(SingletonDomainUnload);
            AppDomain.CurrentDomain.DomainUnload += eventHandler;
            AppDomain.CurrentDomain.ProcessExit += eventHandler;
        }

        [ComVisible(false)]
        [SecurityCritical]
        [PrePrepareMethod]
        private void SingletonDomainUnload(object source, EventArgs arguments)
        {
            bool lockTaken = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                Monitor.Enter(@lock, ref lockTaken);
                // The Stack enumerator goes from top to bottom and removes nothing.
                IEnumerator enumerator = GetEnumerator();
                try
                {
                    // An exception from a handler stops the loop, but the finally blocks still
                    // dispose the enumerator and release the lock.
                    while (enumerator.MoveNext())
                    {
                        ((EventHandler)enumerator.Current)(source, arguments);
                    }
                }
                finally
                {
                    (enumerator as IDisposable)?.Dispose();
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(@lock);
                }
            }
        }

        /// <summary>
        /// Shared by AddHandler and SingletonDomainUnload so a push cannot interleave with the
        /// unload walk.
        /// </summary>
        [ComVisible(false)]
        private static object @lock;

        /// <summary>
        /// The single instance through which handlers are registered.
        /// </summary>
        [ComVisible(false)]
        internal static ModuleUninitializer _ModuleUninitializer;
    }
}
