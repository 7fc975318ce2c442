// Stand-in for the outside library UtilityClassLibrary: a machine-wide named event, built on the
// framework's EventWaitHandle.
using System.Threading;

namespace UtilityClassLibrary
{
    /// <summary>
    /// A named wait handle that other processes can open by the same name.
    /// </summary>
    public class NamedEvent : EventWaitHandle
    {
        /// <summary>
        /// Opens or creates the event called name, starting signalled when initialState is true and
        /// staying signalled until reset when manualReset is true.
        /// </summary>
        public NamedEvent(bool initialState, bool manualReset, string name)
            : base(initialState, manualReset ? EventResetMode.ManualReset : EventResetMode.AutoReset, name)
        {
        }
    }
}
