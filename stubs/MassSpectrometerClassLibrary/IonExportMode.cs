// Stand-in for the outside library MassSpectrometerClassLibrary: the ways an analysis's ions are
// written to an instrument method.
namespace MassSpectrometerClassLibrary.MSDefinitions
{
    /// <summary>
    /// Which ions of each compound an instrument method acquires.
    /// </summary>
    public enum IonExportMode
    {
        AllIons,
        MainIon,
        MainIonPlusFirst,
        MainIonPlusRatios,
        UseMRMTransitionFile
    }
}
