namespace WizardData
{
    /// <summary>
    /// The data of an import from one file. The file chosen last is kept in the registry.
    /// </summary>
    public class ImportBaseFileWizardData : ImportWizardData
    {
        private string importFileName;

        /// <summary>
        /// Creates the data, with the file chosen last.
        /// </summary>
        public ImportBaseFileWizardData(bool importIonDetails)
            : base(importIonDetails)
        {
            importFileName = ReadFileName("ImportFileName");
        }

        /// <summary>
        /// Keeps the file for the next time an import runs.
        /// </summary>
        public override void WriteFileNamesToRegistry()
        {
            WriteFileName("ImportFileName", importFileName);
        }

        /// <summary>
        /// The file imported.
        /// </summary>
        public string ImportFileName
        {
            get
            {
                return importFileName;
            }
            set
            {
                importFileName = value;
            }
        }
    }
}
