using ImporterClassLibrary;

namespace WizardData
{
    /// <summary>
    /// The data of an import from a spreadsheet or list file.
    /// </summary>
    public class ImportFileWizardData : ImportBaseFileWizardData
    {
        private CompoundAndIonImporter.IMPORT_MODE importMode = CompoundAndIonImporter.IMPORT_MODE.COMPOUNDS;

        /// <summary>
        /// Creates the data of an import of compounds with their ion details, or of compounds only
        /// when importIonDetails is false.
        /// </summary>
        public ImportFileWizardData(bool importIonDetails)
            : base(importIonDetails)
        {
        }

        /// <summary>
        /// What the import reads and writes.
        /// </summary>
        public CompoundAndIonImporter.IMPORT_MODE ImportMode
        {
            get
            {
                return importMode;
            }
            set
            {
                importMode = value;
            }
        }
    }
}
