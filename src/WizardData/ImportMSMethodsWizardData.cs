using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace WizardData
{
    /// <summary>
    /// The data of an import from MS method files: the files chosen, among those whose names match
    /// the filter.
    /// </summary>
    public class ImportMSMethodsWizardData : ImportWizardData
    {
        private Regex fileFilter;
        private List<string> fileNames = new List<string>();

        /// <summary>
        /// Creates the data of an import of files whose names match fileFilter.
        /// </summary>
        public ImportMSMethodsWizardData(bool importIonDetails, Regex fileFilter)
            : base(importIonDetails)
        {
            this.fileFilter = fileFilter;
        }

        /// <summary>
        /// What the names of the files imported match.
        /// </summary>
        public Regex FileFilter
        {
            get
            {
                return fileFilter;
            }
        }

        /// <summary>
        /// The files imported.
        /// </summary>
        public List<string> FileNames
        {
            get
            {
                return fileNames;
            }
        }
    }
}
