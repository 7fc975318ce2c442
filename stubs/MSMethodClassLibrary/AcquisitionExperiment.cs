// Stand-in for the outside library MSMethodClassLibrary: how MS methods are loaded. The stand-in
// always reads a method from its file, so the setting is only kept.
namespace MSMethodClassLibrary
{
    /// <summary>
    /// Settings of MS method loading.
    /// </summary>
    public static class AcquisitionExperiment
    {
        /// <summary>
        /// Whether a method is read from its file rather than from the host's memory, as when it
        /// was made for another instrument.
        /// </summary>
        public static bool LoadMSMethodFromFileNotMemory { get; set; }
    }
}
