namespace WizardData
{
    /// <summary>
    /// The data of an import from one file. The file chosen last is kept in the registry.
    /// </summary>
    public class ImportBaseFileWizardData : ImportWizardData
    {
        /// <summary>
        /// The registry key of the file chosen last.
        /// </summary>
        private const string RegistryKey = @"Software\Velrevel\CompoundDatabase\Import";

        private string importFileName = "";

        /// <summary>
        /// Creates the data, with the file chosen last.
        /// </summary>
        public ImportBaseFileWizardData(bool importIonDetails)
            : base(importIonDetails)
        {
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(RegistryKey))
            {
                if (key != null)
                {
                    importFileName = (string)key.GetValue("ImportFileName", importFileName);
                }
            }
        }

        /// <summary>
        /// Keeps the file for the next time an import runs.
        /// </summary>
        public void WriteToRegistry()
        {
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(RegistryKey))
            {
                key.SetValue("ImportFileName", importFileName);
            }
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
