// Stand-in for the outside library ImporterClassLibrary: where long operations report their
// progress, as a percentage; the program points it at its progress display.
using System;

namespace ImporterClassLibrary
{
    /// <summary>
    /// Progress reporting of long operations.
    /// </summary>
    public static class Reporter
    {
        /// <summary>
        /// Told the percentage done; reports nowhere until it is set.
        /// </summary>
        public static Action<float> ProgressUpdater = percent => { };
    }
}
