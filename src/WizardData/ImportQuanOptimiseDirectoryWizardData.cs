using System.Text.RegularExpressions;

namespace WizardData
{
    /// <summary>
    /// The data of an import of the MS method files in a folder that the optimisation tool wrote.
    /// </summary>
    public class ImportQuanOptimiseDirectoryWizardData : ImportMSMethodsWizardData
    {
        private string directoryName = "";

        /// <summary>
        /// Creates the data of an import of the files whose names match fileFilter.
        /// </summary>
        public ImportQuanOptimiseDirectoryWizardData(bool importIonDetails, Regex fileFilter)
            : base(importIonDetails, fileFilter)
        {
        }

        /// <summary>
        /// The folder whose files are imported.
        /// </summary>
        public string DirectoryName
        {
            get
            {
                return directoryName;
            }
            set
            {
                directoryName = value;
            }
        }
    }
}
