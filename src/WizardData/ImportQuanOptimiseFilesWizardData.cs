using System.Text.RegularExpressions;

namespace WizardData
{
    /// <summary>
    /// The data of an import from MS method files that the optimisation tool wrote.
    /// </summary>
    public class ImportQuanOptimiseFilesWizardData : ImportMSMethodsWizardData
    {
        /// <summary>
        /// Creates the data of an import of files whose names match fileFilter.
        /// </summary>
        public ImportQuanOptimiseFilesWizardData(bool importIonDetails, Regex fileFilter)
            : base(importIonDetails, fileFilter)
        {
        }
    }
}
