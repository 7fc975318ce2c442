/*
 * Lets the user choose the spreadsheet or text file for an import and stores its path in the
 * shared wizard data. The path text box has a path validation rule that stays off at startup. It
 * is turned on by the first key press in the box or by a file picked with Browse. The forward
 * button is enabled only when the rule's last result is valid and the path names an existing file.
 * The rule's change callback and every property setter make the wizard re-read the buttons. The
 * next page depends on the import mode. An import map of the target database is opened when the
 * page loads and disposed when it unloads.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using WizardData;
using CMDB.Controls;
using CMDB.WizardFramework;
using UtilityClassLibrary;
using UserInterfaceLibrary;
using ConeVoltageConversionClassLibrary;
using ResourceClassLibrary;
using FileUtilitiesClassLibrary;

namespace CMDB.ImportCompound
{
    /// <summary>
    /// UI Logic for ImportListNamePage.xaml
    /// </summary>
    public partial class ImportListNamePage : Page,
        IWizardPage, IWizardPageUpdateButtons, INotifyPropertyChanged
    {
        #region PageLayout properties

        /// <summary>
        /// Holds the shared wizard data. ImportFileName and ImportMode read it as
        /// ImportFileWizardData, and ForwardPage and SummaryText read it as ImportWizardData, so
        /// the object passed in must fit those uses.
        /// </summary>
        private WizardData.WizardData data;
        /// <summary>
        /// Set by the first key press so that later keystrokes don't re-enable validation each
        /// time. Browse turns validation on without setting this flag.
        /// </summary>
        private bool pathValidationStarted = false;

        public WizardData.WizardData Data
        {
            get { return this.data; }
            set { this.data = value; }
        }

        public string PageTitle
        {
            get { return ResourceMgr.GetString("StringPage55_WhereAreWe"); }
        }

        public string PageInstruction
        {
            // The current forward button label is formatted into the instruction text, so the
            // instructions name the button the user actually sees.
            get { return String.Format(
                ResourceMgr.GetString("StringPage55_Instructions"), ForwardButtonText);
            }
        }

        public string PageHelpTopic
        {
            get { return "Selecting_a_spreadsheet_or_text_file.htm"; }
        }

        /// <summary>
        /// Created fresh in OnLoaded and disposed and cleared in OnUnloaded, so each load and
        /// unload pair owns exactly one map.
        /// </summary>
        ImporterClassLibrary.ImportMap importTargetDatabaseMap = null;
        public UIElement PageUI    // the UI must be stored and returned
        {
            get
            {
                // remove itself from control tree to avoid InvalidOperationException caused by adding itself to multiple pages
                RemoveLogicalChild(this.importListNamePage);
                return this.importListNamePage;
            }
        }


        /// <summary>
        /// enables the back button, and also enables forward button to allow skipping of create list name page
        /// </summary>
        public bool EnableBackButton
        {
            get { return true; }
        }

        public string ForwardButtonText
        {
            get 
            { 
                return ResourceMgr.GetString("StringCMDBPage_NextText"); 
            }
        }

        public bool EnableForwardButton
        {
            // This is worked out again each time the wizard reads it. PathChanged and
            // NotifyPropertyChanged raise UpdateButtonsDelegate so that the wizard does that read.
            get { return OKToGoForward(); }
        }

        private bool OKToGoForward()
        {
            if (!IsPathValid())
            {
                return false;
            }
            return true;
        }

        public IWizardPage ForwardPage()
        {
            IWizardPage nextPage;

            // For modes other than RETENTION_TIME and DB_CMDB, the next page is the compound
            // preferences page. It shows the ion details page unless the mode is NDS_CMDB. The
            // other two modes go on to choose an existing method for the new analysis.
            if (!IsRTMode())
            {
                ImportPreferencesCompounds importPage = new ImportPreferencesCompounds(Data, ImportMode != ImporterClassLibrary.CompoundAndIonImporter.IMPORT_MODE.NDS_CMDB);
                nextPage = importPage as IWizardPage;
            }
            else
            {
                nextPage = new ModifyAnalysis.SelectExistingMethodPage(((ImportWizardData)Data).NewAnalysisData);
            }
            return nextPage;
        }

        public string CancelButtonText
        {
            get
            { 
                return ResourceMgr.GetString("StringCMDBPage_CancelText"); 
            }
        }

        #endregion

        #region Page Events

        private string lastImportFileName = "";

        public ImportListNamePage(WizardData.WizardData wizardData, ImporterClassLibrary.CompoundAndIonImporter.IMPORT_MODE importMode)
        {
            Data = wizardData;
            // The stored file name is captured before the registry option may clear the text box.
            // Browse can then still open in the folder of the last file used.
            lastImportFileName = ImportFileName; 
            InitializeComponent();
            // Set after InitializeComponent. The setter raises change notifications, and listeners
            // can then see the page's controls.
            ImportMode = importMode;

            if (this.Data != null)
            {
                //wire up validation delegate to path control
                ValidPathRule pathRule;

                // Only the first validation rule on the text binding is used, as a ValidPathRule.
                // Its change callback is wired to PathChanged so that each re-check refreshes the
                // wizard buttons.
                BindingExpression binding = this.importFileName.GetBindingExpression(TextBox.TextProperty);
                if (binding.ParentBinding.ValidationRules.Count > 0)
                {
                    pathRule = binding.ParentBinding.ValidationRules[0] as ValidPathRule;
                    pathRule.DependenciesUpdater += new DependentRule.UpdateDependenciesHandler(PathChanged);
                }

                // handler when path is typed into control, so we only start checking it after the 1st char is typed
                this.importFileName.PreviewKeyDown += this.importFileName_PreviewKeyDown;

                // do not validate upon wizard start up
                this.EnablePathValidation(false);
            }
            // The registry options are read here so ShowLastFileSelection is current before it
            // decides whether to blank the box.
            GlobalObjects.ReadOptionsFromRegistry();
            if (!GlobalObjects.ShowLastFileSelection)
            {
                this.importFileName.Text = "";
            }
        }

        protected void OnLoaded(object sender, RoutedEventArgs args)
        {
            // open target datase to check target database columns and header mapping 
            this.importTargetDatabaseMap = new ImporterClassLibrary.ImportMap(GlobalDatabase.DB, GlobalObjects.OptionsMode);
            // The analysis and methods tables are mapped as soon as the map is built, while the
            // page is loaded.
            this.importTargetDatabaseMap.MapAnalysisTable();
            this.importTargetDatabaseMap.MapMethodsTable();
        }

        protected void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // close target datase to check target database columns and header mapping 
            if (this.importTargetDatabaseMap != null)
            {
                // Clearing the field after Dispose stops a second unload from disposing the same
                // map again.
                this.importTargetDatabaseMap.Dispose();
                this.importTargetDatabaseMap = null;
            }
        }

        /// <summary>
        /// Helper function to check if in Retention Time (RT) import mode
        /// </summary>
        /// <returns></returns>
        private bool IsRTMode()
        {
            // Both RETENTION_TIME and DB_CMDB count as RT mode. This sends ForwardPage to the
            // method selection page.
            if (ImportMode == ImporterClassLibrary.CompoundAndIonImporter.IMPORT_MODE.RETENTION_TIME ||
               ImportMode == ImporterClassLibrary.CompoundAndIonImporter.IMPORT_MODE.DB_CMDB)
            {
                return true;
            }
            return false;
        }

        private void BrowseClick(Object sender, RoutedEventArgs e)
        {
            string initialDir;
            string fileName;

             // The text box path is preferred, with the name captured at construction as the
             // fallback. For example, "C:\data\list.csv" opens in "C:\data" if that folder exists.
             // A bare "list.csv" gives an empty directory, which fails Directory.Exists, so the
             // working directory is used.
             fileName = ImportFileName.Length > 0 ? ImportFileName : lastImportFileName;

            if (fileName.Length > 0)
            {
                if (Directory.Exists(fileName))
                {
                    initialDir = fileName;
                }
                else
                {
                    initialDir = Path.GetDirectoryName(fileName);
                    if (!Directory.Exists(initialDir))
                    {
                        initialDir = GlobalObjects.WorkingDirectory;
                    }
                }
            }
            else
            {
                initialDir = GlobalObjects.WorkingDirectory;
            }

            string value = MassLynxBrowse.BrowseOpenFileDialogSpecifyBoth(initialDir, fileName,
                ResourceMgr.GetString("StringPage55_labelName"),
                ResourceMgr.GetString("StringPage55_ImportFileTypesFilter"));
            // A null result means the dialog was closed without a choice, so the path and the
            // validation state are left as they were.
            if (value != null)
            {
                // The setter updates the wizard data and refreshes the buttons. Validation is then
                // switched on so the chosen file is checked at once.
                this.ImportFileName = value;    //set input file name for data
                // now start validation
                this.EnablePathValidation(true);
            }
        }

        /// <summary>
        /// Turns the path rule on or off. Off means an empty path is allowed and the result is
        /// forced to valid. On means an empty path is rejected. UpdateSource then pushes the
        /// current text through the binding so the rule checks it again under the new settings.
        /// </summary>
        private void EnablePathValidation(bool enabled)
        {
            //update path validation result
            BindingExpression binding = this.importFileName.GetBindingExpression(TextBox.TextProperty);
            if (binding.ParentBinding.ValidationRules.Count > 0)
            {
                ValidPathRule pathRule = binding.ParentBinding.ValidationRules[0] as ValidPathRule;
                pathRule.Enabled = enabled;
                pathRule.CanBeEmpty = !enabled;
                if (enabled == false)
                {
                    pathRule.Result = ValidationResult.ValidResult;
                }
                binding.UpdateSource();
            }
        }

        /// <summary>
        /// Restart path validation once path is changed by user typing in the control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void importFileName_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // PreviewKeyDown fires before the key changes the text, so validation is already on
            // when the first edit reaches the binding.
            if (this.pathValidationStarted == false)
            {
                this.EnablePathValidation(true);
                this.pathValidationStarted = true;
            }
        }

        /// <summary>
        /// Callback from DependentRule when path control is changed
        /// </summary>
        /// <param name="callingRule"></param>
        /// <param name="source"></param>
        private void PathChanged(DependentRule callingRule, UIElement source)
        {
            if (this.UpdateButtonsDelegate != null)
            {
                // The arguments are ignored. The wizard is only asked to query EnableForwardButton
                // and the other button properties again.
                this.UpdateButtonsDelegate((IWizardPage)this);    // wake up UI layer
            }
        }

        /// <summary>
        /// Two checks must both pass: the rule's last result, and a non-empty path that File.Exists
        /// accepts. For example, at startup the rule is forced valid, but an empty path still gives
        /// false. A folder path such as "C:\data" also fails, because File.Exists is false for
        /// folders.
        /// </summary>
        private bool IsPathValid()
        {
            bool pathControlValid = true;

            // only enable forward button if everything valid
            BindingExpression binding = this.importFileName.GetBindingExpression(TextBox.TextProperty);
            if (binding.ParentBinding.ValidationRules.Count > 0)
            {
                ValidPathRule pathRule = binding.ParentBinding.ValidationRules[0] as ValidPathRule;
                pathControlValid = pathRule.Result == ValidationResult.ValidResult;
            }

            if (pathControlValid)
            {
                // some tweaking because file path is on a separate control elements
                pathControlValid = this.ImportFileName.Length > 0 && File.Exists(this.ImportFileName);
            }
            return pathControlValid;
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event UpdateButtonsEventHandler UpdateButtonsDelegate;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Each change raises both events, one to refresh the wizard buttons and one to refresh
        /// data bindings, in that order.
        /// </summary>
        private void NotifyPropertyChanged(string info)
        {
            if (this.UpdateButtonsDelegate != null)
            {
                this.UpdateButtonsDelegate((IWizardPage)this);
            }
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion

        #region Data properties


        public string ImportFileName
        {
            // The path lives on ImportBaseFileWizardData. Data is first taken as
            // ImportFileWizardData and then viewed through that base type.
            get { return ((ImportBaseFileWizardData)(Data as ImportFileWizardData)).ImportFileName; }
            set 
            {
                ((ImportBaseFileWizardData)(Data as ImportFileWizardData)).ImportFileName = value;
                NotifyPropertyChanged("ImportFileName");
            }
        }

        /// <summary>
        /// Write-only. It stores the text as the wizard summary and notifies listeners.
        /// </summary>
        public string SummaryText
        {
            set
            {
                (Data as ImportWizardData).Summary = value;
               NotifyPropertyChanged("SummaryText");
            }
        }

        // current wizard is importing
        public ImporterClassLibrary.CompoundAndIonImporter.IMPORT_MODE ImportMode
        {
            get { return (Data as ImportFileWizardData).ImportMode; }

            set
            {
                (Data as ImportFileWizardData).ImportMode = value;
                this.NotifyPropertyChanged("ImportMode");
            }
        }
        #endregion

    }
}
