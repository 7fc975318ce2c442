// Stand-in for the outside library UtilityClassLibrary: the logger writes handled exceptions to the
// trace listeners (the debugger output) instead of the real library's log.
using System;
using System.Diagnostics;

namespace UtilityClassLibrary
{
    /// <summary>
    /// Records exceptions that the program catches and does not show.
    /// </summary>
    public class Logger
    {
        private static Logger logger = new Logger();

        /// <summary>
        /// The one shared logger.
        /// </summary>
        public static Logger LOGGER
        {
            get
            {
                return logger;
            }
        }

        /// <summary>
        /// Writes the exception and its stack trace to the trace output.
        /// </summary>
        public void HandleException(Exception exception)
        {
            Trace.WriteLine(exception.ToString());
        }
    }
}
