namespace WizardData
{
    /// <summary>
    /// The data of an import from a spectral library of the acquisition host.
    /// </summary>
    public class ImportMassLynxLibraryWizardData : ImportBaseFileWizardData
    {
        /// <summary>
        /// Creates the data of an import of compounds with their ions and spectra, or of compounds
        /// only when importIonDetails is false.
        /// </summary>
        public ImportMassLynxLibraryWizardData(bool importIonDetails)
            : base(importIonDetails)
        {
        }
    }
}
