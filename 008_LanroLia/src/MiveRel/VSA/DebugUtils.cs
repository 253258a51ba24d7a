using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace MiveRel.VSA
{
    /// <summary>
    /// Utilities for debugging.
    /// </summary>
    class DebugUtils
    {
        public static readonly string WaitDebuggerOption = @"--wait-debugger";
        public static readonly TimeSpan WaitDebuggerAttachDelay = TimeSpan.FromMilliseconds(500);

        /// <summary>
        /// Waits while debugger is not attached if it was requested via command line option.
        /// </summary>
        /// <param name="cmdArgs">Command line.</param>
        /// <remarks>
        /// Does nothing in Release configuration because Conditional attribute specified.
        /// </remarks>
        [Conditional("DEBUG")]
        public static void WaitDebuggerIfRequested(string[] cmdArgs)
        {
            if (cmdArgs.Contains(WaitDebuggerOption))
            {
                while (!Debugger.IsAttached)
                {
                    Thread.Sleep(WaitDebuggerAttachDelay);
                }
            }
        }
    }
}
