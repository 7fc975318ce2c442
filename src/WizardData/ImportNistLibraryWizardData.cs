namespace WizardData
{
    /// <summary>
    /// The data of an import from a spectral library in the reference library's layout.
    /// </summary>
    public class ImportNistLibraryWizardData : ImportBaseFileWizardData
    {
        /// <summary>
        /// Creates the data of an import of compounds with their ions and spectra, or of compounds
        /// only when importIonDetails is false.
        /// </summary>
        public ImportNistLibraryWizardData(bool importIonDetails)
            : base(importIonDetails)
        {
        }
    }
}
