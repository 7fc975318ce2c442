using ConeVoltageConversionClassLibrary;
using ImporterClassLibrary.Preferences;

namespace WizardData
{
    /// <summary>
    /// Base of the data of the import wizards: the preferences the import is run with, the cone
    /// voltage conversion chosen, and what the import reports, with why it failed in
    /// SummaryBuilder. The import of another database keeps the file's path in ProjectName.
    /// </summary>
    public class ImportWizardData : SelectCompoundsWizardData
    {
        /// <summary>
        /// The registry key of the files chosen last.
        /// </summary>
        private const string RegistryKey = @"Software\Velrevel\CompoundDatabase\Import";

        private bool importIonDetails;
        private string reportFileName = "";
        private bool showIonDetailsPage = true;
        private ImportPreferencesManager importPrefsMgr = new ImportPreferencesManager();
        private ConversionData conversionData = null;
        private ModifyAnalysisWizardData newAnalysisData;

        /// <summary>
        /// Creates the data of an import of compounds with their ion details, or of compounds only
        /// when importIonDetails is false; the preferences start as the ones last used.
        /// </summary>
        public ImportWizardData(bool importIonDetails)
        {
            this.importIonDetails = importIonDetails;
            importPrefsMgr.CopyFrom(ImportPreferencesManager.Instance);
            newAnalysisData = new ModifyAnalysisWizardData(ModifyAnalysisWizardData.ModifyType.Import5PartMethod);
            newAnalysisData.Parent = this;
        }

        /// <summary>
        /// Keeps the files chosen for the next time an import runs; this data keeps none.
        /// </summary>
        public virtual void WriteFileNamesToRegistry()
        {
        }

        /// <summary>
        /// The file kept under name, or an empty string.
        /// </summary>
        protected static string ReadFileName(string name)
        {
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(RegistryKey))
            {
                return key == null ? "" : (string)key.GetValue(name, "");
            }
        }

        /// <summary>
        /// Keeps the file under name.
        /// </summary>
        protected static void WriteFileName(string name, string file)
        {
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(RegistryKey))
            {
                key.SetValue(name, file);
            }
        }

        /// <summary>
        /// Whether the ion details are imported with the compounds.
        /// </summary>
        public bool ImportIonDetails
        {
            get
            {
                return importIonDetails;
            }
        }

        /// <summary>
        /// The file the report is kept in.
        /// </summary>
        public string ReportFileName
        {
            get
            {
                return reportFileName;
            }
            set
            {
                reportFileName = value;
            }
        }

        /// <summary>
        /// Whether the ion details preferences page follows the compound preferences page.
        /// </summary>
        public bool ShowIonDetailsPage
        {
            get
            {
                return showIonDetailsPage;
            }
            set
            {
                showIonDetailsPage = value;
            }
        }

        /// <summary>
        /// The preferences chosen in this wizard.
        /// </summary>
        public ImportPreferencesManager ImportPrefsMgr
        {
            get
            {
                return importPrefsMgr;
            }
        }

        /// <summary>
        /// Whether and how the cone voltages read are converted.
        /// </summary>
        public ConversionData ConversionData
        {
            get
            {
                return conversionData;
            }
            set
            {
                conversionData = value;
            }
        }

        /// <summary>
        /// The analysis that an import making one hands on to the analysis wizard.
        /// </summary>
        public ModifyAnalysisWizardData NewAnalysisData
        {
            get
            {
                return newAnalysisData;
            }
        }
    }
}
