using System;
using ImporterClassLibrary;
using ImporterClassLibrary.Preferences;
using WizardData;

namespace CMDB.ImportCompound
{
    /// <summary>
    /// Runs the import that the import wizard's data describes into the open database, with the
    /// preferences in ImportPreferencesManager.Instance and the cone voltage conversion chosen. A
    /// successful run leaves what it did in the data's Summary; a failed one, which writes
    /// nothing, leaves why in its SummaryBuilder.
    /// </summary>
    public class ImportWizardProcessor : IDisposable
    {
        private ImportWizardData data;
        private bool importSuccessful = false;

        /// <summary>
        /// Creates the processor of the import that wizardData, an ImportWizardData, describes.
        /// </summary>
        public ImportWizardProcessor(WizardData.WizardData wizardData)
        {
            data = (ImportWizardData)wizardData;
        }

        /// <summary>
        /// Whether the last run succeeded.
        /// </summary>
        public bool ImportSuccessful
        {
            get
            {
                return importSuccessful;
            }
        }

        /// <summary>
        /// Runs the import, replacing what an earlier run reported.
        /// </summary>
        public void StartProcess()
        {
            data.Summary = "";
            data.SummaryBuilder.Items.Clear();
            ImportFileWizardData fileData = (ImportFileWizardData)data;
            fileData.WriteToRegistry();
            CompoundAndIonImporter importer = new CompoundAndIonImporter(GlobalDatabase.DB, fileData.ImportMode,
                ImportPreferencesManager.Instance, data.ConversionData, GlobalDatabase.RefreshDatasets);
            importSuccessful = importer.Import(fileData.ImportFileName, data.ImportIonDetails);
            if (importSuccessful)
            {
                data.Summary = "Imported from " + fileData.ImportFileName + Environment.NewLine + importer.Summary;
                return;
            }
            data.SummaryBuilder.AddItem("Nothing was imported from " + fileData.ImportFileName + ":");
            foreach (string error in importer.Errors)
            {
                data.SummaryBuilder.AddItem(error);
            }
        }

        /// <summary>
        /// Nothing is held open between runs, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
