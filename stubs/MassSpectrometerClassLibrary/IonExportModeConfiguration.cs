// Stand-in for the outside library MassSpectrometerClassLibrary: how the method generators choose
// the ions of each compound to write.
using MassSpectrometerClassLibrary.MSDefinitions;

namespace MassSpectrometerClassLibrary
{
    /// <summary>
    /// The ion export mode a method is generated with.
    /// </summary>
    public class IonExportModeConfiguration
    {
        /// <summary>
        /// Creates the configuration for mode.
        /// </summary>
        public IonExportModeConfiguration(IonExportMode mode)
        {
            IonExportMode = mode;
        }

        /// <summary>
        /// Which ions of each compound are written.
        /// </summary>
        public IonExportMode IonExportMode { get; private set; }

        /// <summary>
        /// How many acquisition rows of each ion are written: one for the main ion, two with the
        /// first qualifier, all of them otherwise.
        /// </summary>
        internal int RowsPerIon
        {
            get
            {
                return IonExportMode == IonExportMode.MainIon ? 1 : IonExportMode == IonExportMode.MainIonPlusFirst ? 2 : int.MaxValue;
            }
        }
    }
}
