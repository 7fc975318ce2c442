using System;
using CMDB.ModifyAnalysis;
using CompoundDatabaseClassLibrary;
using ImporterClassLibrary;
using ImporterClassLibrary.Preferences;
using WizardData;

namespace CMDB.ImportCompound
{
    /// <summary>
    /// Runs the import that the import wizard's data describes into the open database, with the
    /// preferences in ImportPreferencesManager.Instance and the cone voltage conversion chosen:
    /// from a spreadsheet or list, MS method files, a spectral library, or an MS method and
    /// quantify method that make the analysis of the data's NewAnalysisData. A successful run
    /// leaves what it did in the data's Summary; a failed one, which writes nothing, leaves why in
    /// its SummaryBuilder.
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
            data.WriteFileNamesToRegistry();
            CompoundDatabase db = GlobalDatabase.DB;
            ImportPreferencesManager preferences = ImportPreferencesManager.Instance;
            FileImporter importer;
            string source;
            if (data is ImportFileWizardData)
            {
                ImportFileWizardData fileData = (ImportFileWizardData)data;
                CompoundAndIonImporter listImporter = new CompoundAndIonImporter(db, fileData.ImportMode, preferences, data.ConversionData, GlobalDatabase.RefreshDatasets);
                source = fileData.ImportFileName;
                importSuccessful = listImporter.Import(source, data.ImportIonDetails);
                importer = listImporter;
            }
            else if (data is ImportMSMethodsWizardData)
            {
                ImportMSMethodsWizardData methodsData = (ImportMSMethodsWizardData)data;
                MSMethodImporter methodImporter = new MSMethodImporter(db, new DBUpdater(db, GlobalDatabase.RefreshDatasets), preferences, data.ConversionData);
                source = string.Join(", ", methodsData.FileNames);
                importSuccessful = methodImporter.Import(methodsData.FileNames, data.ImportIonDetails);
                importer = methodImporter;
            }
            else if (data is ImportMSAndQuanMethodsWizardData)
            {
                ImportMSAndQuanMethodsWizardData methodsData = (ImportMSAndQuanMethodsWizardData)data;
                source = methodsData.MSMethodFileName + ", " + methodsData.QuanMethodFileName;
                importer = ImportAnalysis(methodsData);
            }
            else
            {
                SpectrumLibraryImporter libraryImporter = new SpectrumLibraryImporter(db, preferences, data.ConversionData, GlobalDatabase.RefreshDatasets);
                source = ((ImportBaseFileWizardData)data).ImportFileName;
                importSuccessful = libraryImporter.Import(source, data.ImportIonDetails);
                importer = libraryImporter;
            }

            if (importSuccessful)
            {
                data.Summary = "Imported from " + source + Environment.NewLine + importer.Summary;
                return;
            }
            data.SummaryBuilder.AddItem("Nothing was imported from " + source + ":");
            foreach (string error in importer.Errors)
            {
                data.SummaryBuilder.AddItem(error);
            }
        }

        /// <summary>
        /// Queues the column, method and analysis of NewAnalysisData as the analysis wizard chose
        /// them, and imports the MS method's compounds into them, with the quantify method's
        /// retention times, all in one run.
        /// </summary>
        private FileImporter ImportAnalysis(ImportMSAndQuanMethodsWizardData methodsData)
        {
            using (AnalysisModifier modifier = new AnalysisModifier(data.NewAnalysisData, GlobalDatabase.DB, GlobalObjects.OptionsMode))
            {
                MSMethodImporter importer = new MSMethodImporter(GlobalDatabase.DB, modifier.Updater, ImportPreferencesManager.Instance, data.ConversionData);
                importSuccessful = modifier.CreateImportActions()
                    && importer.Import(methodsData.MSMethodFileName, methodsData.QuanMethodFileName, modifier.MethodData, modifier.AnalysisData);
                if (importer.Errors.Count == 0 && !importSuccessful)
                {
                    importer.Errors.Add("The analysis could not be made.");
                }
                data.NewAnalysisData.Summary = importer.Summary;
                return importer;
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
