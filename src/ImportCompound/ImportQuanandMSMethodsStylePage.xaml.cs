/*
 * Collects the paths of an MS method file and a quantitation method file for an import, writes
 * them straight into the shared wizard data, and enables the forward button only when both paths
 * pass their binding's ValidPathRule and name existing files. The constructor hooks each text
 * box's rule so rule changes refresh the wizard buttons, and starts with validation switched off
 * so an empty box shows no error until the user types or browses. Each Loaded event reloads the
 * file names from the wizard data and builds a fresh ImportMap over the global database, which
 * Unloaded disposes. Every property setter raises both the button-update and property-changed
 * events, so the wizard re-reads EnableForwardButton after each change.
 */
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using CMDB.Controls;
using CMDB.WizardFramework;
using MassLynxClassLibrary;
using MassSpectrometerClassLibrary;
using ImporterClassLibrary;
using UtilityClassLibrary;
using UserInterfaceLibrary;
using MSMethodClassLibrary;
using WizardData;
using ResourceClassLibrary;


namespace CMDB.ImportCompound
{
    public partial class ImportQuanAndMSMethodsStylePage : Page, IWizardPage, IWizardPageUpdateButtons, INotifyPropertyChanged
    {
        /// <summary>
        /// Created in OnLoaded and disposed and set to null in OnUnloaded, so it is null whenever
        /// the page is not loaded.
        /// </summary>
        private ImportMap importTargetDatabaseMap;
        /// <summary>
        /// Instrument held by the wizard data when the page was built; ModeSelectionChanged
        /// compares later selections against it.
        /// </summary>
        private MSInstrument originalSourceInstrument;
        /// <summary>
        /// File names held by the wizard data at construction; the browse handlers open from these
        /// when the matching box is empty, for example after the ShowLastFileSelection option
        /// cleared it.
        /// </summary>
        private string lastMSMethodFileName = "";
        private string lastQuanMethodFileName = "";

        public ImportQuanAndMSMethodsStylePage(WizardData.WizardData wizardData)
        {
            Data = wizardData;

            // These reads come before InitializeComponent and before the text boxes may be cleared
            // below, so they capture the values the wizard data held on entry.
            originalSourceInstrument = SourceInstrument;
            lastMSMethodFileName = MSMethodFileName;
            lastQuanMethodFileName = QuanMethodFileName;

            InitializeComponent();

            // The first validation rule on the Text binding is taken as the ValidPathRule; its
            // DependenciesUpdater callback refreshes the wizard buttons whenever the rule reports
            // a change.
            BindingExpression MSbe = msMethodFileName.GetBindingExpression(TextBox.TextProperty);
            if (MSbe.ParentBinding.ValidationRules.Count > 0)
            {
                ValidPathRule MSRule = MSbe.ParentBinding.ValidationRules[0] as ValidPathRule;
                MSRule.DependenciesUpdater += MSPathChanged;
            }
            // The first key press in the box switches validation on; see mspathValidationStarted.
            msMethodFileName.PreviewKeyDown += msMethodFileName_PreviewKeyDown;
            // Validation starts disabled, which also lets the box be empty and forces the rule
            // result to valid, so no error shows before the user acts.
            EnableMSPathValidation(false);

            BindingExpression Quanbe = quanMethodFileName.GetBindingExpression(TextBox.TextProperty);
            if (Quanbe.ParentBinding.ValidationRules.Count > 0)
            {
                ValidPathRule QuanRule = Quanbe.ParentBinding.ValidationRules[0] as ValidPathRule;
                QuanRule.DependenciesUpdater += QuanPathChanged;
            }
            quanMethodFileName.PreviewKeyDown += quanMethodFileName_PreviewKeyDown;
            EnableQuanPathValidation(false);

            // Options are re-read from the registry so the current ShowLastFileSelection setting
            // applies; when it is off both boxes start blank, while the last file names kept above
            // still seed the browse dialogs.
            GlobalObjects.ReadOptionsFromRegistry();
            if (!GlobalObjects.ShowLastFileSelection)
            {
                msMethodFileName.Text = "";
                quanMethodFileName.Text = "";
            }
        }

        /// <summary>
        /// Data is expected to be an ImportMSAndQuanMethodsWizardData; the names are written back
        /// through the page properties so their setters raise NotifyPropertyChanged and the buttons
        /// refresh.
        /// </summary>
        protected void OnLoaded(object sender, RoutedEventArgs args)
        {
            if (Data != null)
            {
                MSMethodFileName = (Data as ImportMSAndQuanMethodsWizardData).MSMethodFileName;
                QuanMethodFileName = (Data as ImportMSAndQuanMethodsWizardData).QuanMethodFileName;
            }
            // A new map is built on every Loaded event and disposed on Unloaded, so returning to
            // this page re-maps the analysis and methods tables.
            importTargetDatabaseMap = new ImportMap(GlobalDatabase.DB, GlobalObjects.OptionsMode);
            importTargetDatabaseMap.MapAnalysisTable();
            importTargetDatabaseMap.MapMethodsTable();
            SetupAvailableInstruments();
        }

        protected void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (importTargetDatabaseMap != null)
            {
                importTargetDatabaseMap.Dispose();
                importTargetDatabaseMap = null;
            }
        }

        /// <summary>
        /// The instrument selector, its label and its border are hidden, but the selection is still
        /// set to the stored instrument so the hidden control matches the wizard data.
        /// </summary>
        private void SetupAvailableInstruments()
        {
            sourceInstrumentSelection.Visibility = Visibility.Collapsed;
            sourceInstrumentSelectionLabel.Visibility = Visibility.Collapsed;
            sourceInstrumentSelectionBorder.Visibility = Visibility.Collapsed;

            sourceInstrumentSelection.SelectedItem = SourceInstrument;
        }

        public WizardData.WizardData Data { get; set; }

        #region PageInfo
        public string PageTitle
        {
            get { return ResourceMgr.GetString("StringPage79_WhereAreWe"); }
        }
        public string PageInstruction
        {
            get { return ResourceMgr.GetString("StringPage79_Instructions"); }
        }

        public string PageHelpTopic
        {
            get { return "Importing_analysis_information_from_MS_and_TargetLynx_methods.htm"; }
        }
        #endregion PageInfo

        #region BackButtonInfo

        public bool EnableBackButton
        {
            get { return true; }
        }

        #endregion BackButtonInfo

        #region ForWardButtonInfo

        public string ForwardButtonText
        {
            get { return ResourceMgr.GetString("StringCMDBPage_NextText"); }
        }

        public bool EnableForwardButton
        {
            get { return OKToGoForward(); }
        }

        /// <summary>
        /// Both paths must pass; for example a valid existing MS method file with an empty
        /// quantitation box gives false, because IsQuanPathValid rejects an empty name.
        /// </summary>
        private bool OKToGoForward()
        {
            if (!IsMSPathValid()
                || !IsQuanPathValid())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The next page receives NewAnalysisData, so Data must also be an ImportWizardData.
        /// </summary>
        public IWizardPage ForwardPage()
        {
            return new ModifyAnalysis.SelectExistingMethodPage((Data as ImportWizardData).NewAnalysisData);
        }

        #endregion ForWardButtonInfo

        #region CancelButtonInfo
        public string CancelButtonText
        {
            get { return ResourceMgr.GetString("StringCMDBPage_CancelText"); }
        }
        #endregion CancelButtonInfo

        /// <summary>
        /// The root element is removed as a logical child of this page so the wizard host can place
        /// it in its own tree; the same element is returned on every call.
        /// </summary>
        public System.Windows.UIElement PageUI
        {
            get
            {
                RemoveLogicalChild(importQuanAndMSMethodsNamePage);
                return importQuanAndMSMethodsNamePage;
            }
        }

        /// <summary>
        /// Synchronized accessors lock on the page instance, so concurrent subscribe and
        /// unsubscribe calls on the delegate field are serialized.
        /// </summary>
        private UpdateButtonsEventHandler _UpdateButtonsEvent;
        public event UpdateButtonsEventHandler UpdateButtonsDelegate
        {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add { _UpdateButtonsEvent += value; }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove { _UpdateButtonsEvent -= value; }
        }

        private PropertyChangedEventHandler _PropertyChangedEvent;
        public event PropertyChangedEventHandler PropertyChanged
        {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add { _PropertyChangedEvent += value; }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove { _PropertyChangedEvent -= value; }
        }

        /// <summary>
        /// Raises the button update first and then PropertyChanged with the given name; either
        /// event is skipped when it has no subscribers.
        /// </summary>
        private void NotifyPropertyChanged(string info)
        {
            if (_UpdateButtonsEvent != null)
            {
                _UpdateButtonsEvent(this);
            }
            if (_PropertyChangedEvent != null)
            {
                _PropertyChangedEvent(this, new PropertyChangedEventArgs(info));
            }
        }

        public string MSMethodFileName
        {
            get
            {
                return (Data as ImportMSAndQuanMethodsWizardData).MSMethodFileName;
            }
            set
            {
                (Data as ImportMSAndQuanMethodsWizardData).MSMethodFileName = value;
                NotifyPropertyChanged("MSMethodFileName");
            }
        }

        public string QuanMethodFileName
        {
            get
            {
                return (Data as ImportMSAndQuanMethodsWizardData).QuanMethodFileName;
            }
            set
            {
                (Data as ImportMSAndQuanMethodsWizardData).QuanMethodFileName = value;
                NotifyPropertyChanged("QuanMethodFileName");
            }
        }


        /// <summary>
        /// Write-only; stores the text in the wizard data's Summary and notifies under the name
        /// SummaryText.
        /// </summary>
        public string SummaryText
        {
            set
            {
                (Data as ImportWizardData).Summary = value;
                NotifyPropertyChanged("SummaryText");
            }
        }

        public MSInstrument SourceInstrument
        {
            get
            {
                return (Data as ImportMSAndQuanMethodsWizardData).SourceInstrument;
            }
            set
            {
                (Data as ImportMSAndQuanMethodsWizardData).SourceInstrument = value;
                NotifyPropertyChanged("SourceInstrument");
            }
        }

        /// <summary>
        /// A selection change in the bound list only asks the wizard to re-query its buttons.
        /// </summary>
        private void SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_UpdateButtonsEvent != null)
            {
                _UpdateButtonsEvent(this);
            }
        }

        /// <summary>
        /// Browsing starts from the current name, or from the name captured at construction when
        /// the box is empty; a null result leaves everything unchanged, while a chosen file is
        /// stored and validation is switched on so it is checked at once.
        /// </summary>
        private void BrowseMSMethodFileClick(object sender, RoutedEventArgs e)
        {
            string currProject = ProjectAccess.CurrentProject;

            string name = MSMethodFileName.Length > 0 ? MSMethodFileName : lastMSMethodFileName;

            string newName = MassLynxBrowse.BrowseForMSMethod(currProject, name);
            if (newName != null)
            {
                MSMethodFileName = newName;
                EnableMSPathValidation(true);
            }
        }

        /// <summary>
        /// Same flow as the MS browse handler, using the quantitation method dialog and
        /// lastQuanMethodFileName.
        /// </summary>
        private void BrowseQuanMethodFileClick(object sender, RoutedEventArgs e)
        {
            string currProject = ProjectAccess.CurrentProject;

            string name = QuanMethodFileName.Length > 0 ? QuanMethodFileName : lastQuanMethodFileName;

            string newName = MassLynxBrowse.BrowseForQuanMethod(currProject, name);
            if (newName != null)
            {
                QuanMethodFileName = newName;
                EnableQuanPathValidation(true);
            }
        }

        /// <summary>
        /// Returns the containing directory for an existing file, the string itself for an existing
        /// directory, and an empty string for null, empty or non-existent paths; for example an
        /// existing file "C:\\data\\m.exp" gives "C:\\data".
        /// </summary>
        private string GetPath(string textBoxStr)
        {
            if ((textBoxStr == null) || (textBoxStr.Length == 0))
            {
                return "";
            }

            // Verify that the path is valid
            string returnValue = "";
            if (File.Exists(textBoxStr))
            {
                // Normalize string to be used as file name
                returnValue = Path.GetDirectoryName(textBoxStr);
            }
            else
            {
                // The string could be a directory
                DirectoryInfo dirInfo = new DirectoryInfo(textBoxStr);

                if (dirInfo.Exists)
                {
                    returnValue = textBoxStr;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Disabling also sets CanBeEmpty and forces the rule result to valid, so IsMSPathValid's
        /// rule check passes; UpdateSource pushes the current text through the binding so its
        /// validation rules run again under the new setting.
        /// </summary>
        private void EnableMSPathValidation(bool enabled)
        {
            BindingExpression be = msMethodFileName.GetBindingExpression(TextBox.TextProperty);
            if (be.ParentBinding.ValidationRules.Count > 0)
            {
                ValidPathRule rule = be.ParentBinding.ValidationRules[0] as ValidPathRule;
                rule.Enabled = enabled;
                rule.CanBeEmpty = !enabled;
                if (!enabled)
                {
                    rule.Result = ValidationResult.ValidResult;
                }
                be.UpdateSource();
            }
        }

        /// <summary>
        /// Set on the first key press and never reset, so later key presses do not repeat the
        /// enable call; browsing enables validation without setting this flag.
        /// </summary>
        bool mspathValidationStarted = false;
        private void msMethodFileName_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!mspathValidationStarted)
            {
                EnableMSPathValidation(true);
                mspathValidationStarted = true;
            }
        }

        /// <summary>
        /// Callback from the ValidPathRule; it only asks the wizard to re-query its buttons, which
        /// in turn calls OKToGoForward.
        /// </summary>
        private void MSPathChanged(DependentRule callingRule, System.Windows.UIElement source)
        {
            if (_UpdateButtonsEvent != null)
            {
                _UpdateButtonsEvent(this);
            }

        }

        /// <summary>
        /// Two checks in sequence: the rule's last result must be valid, and then the name must be
        /// non-empty and name an existing file; with validation disabled the rule check passes but
        /// an empty name still returns false.
        /// </summary>
        private bool IsMSPathValid()
        {
            bool rel = true;

            BindingExpression be = msMethodFileName.GetBindingExpression(TextBox.TextProperty);
            if (be.ParentBinding.ValidationRules.Count > 0)
            {
                ValidPathRule rule = be.ParentBinding.ValidationRules[0] as ValidPathRule;
                rel = (rule.Result == ValidationResult.ValidResult);
            }

            if (rel)
            {
                rel = ((MSMethodFileName.Length > 0)
                    && (File.Exists(MSMethodFileName)));
            }

            return rel;
        }

        /// <summary>
        /// Mirrors EnableMSPathValidation for the quantitation method box.
        /// </summary>
        private void EnableQuanPathValidation(bool enabled)
        {
            BindingExpression be = quanMethodFileName.GetBindingExpression(TextBox.TextProperty);
            if (be.ParentBinding.ValidationRules.Count > 0)
            {
                ValidPathRule rule = be.ParentBinding.ValidationRules[0] as ValidPathRule;
                rule.Enabled = enabled;
                rule.CanBeEmpty = !enabled;
                if (!enabled)
                {
                    rule.Result = ValidationResult.ValidResult;
                }
                be.UpdateSource();
            }
        }

        /// <summary>
        /// Same one-time switch as mspathValidationStarted, for the quantitation method box.
        /// </summary>
        bool quanpathValidationStarted = false;
        private void quanMethodFileName_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!quanpathValidationStarted)
            {
                EnableQuanPathValidation(true);
                quanpathValidationStarted = true;
            }
        }

        private void QuanPathChanged(DependentRule callingRule, System.Windows.UIElement source)
        {
            if (_UpdateButtonsEvent != null)
            {
                _UpdateButtonsEvent(this);
            }

        }

        /// <summary>
        /// Same two-step check as IsMSPathValid, applied to QuanMethodFileName.
        /// </summary>
        private bool IsQuanPathValid()
        {
            bool rel = true;

            BindingExpression be = quanMethodFileName.GetBindingExpression(TextBox.TextProperty);
            if (be.ParentBinding.ValidationRules.Count > 0)
            {
                ValidPathRule rule = be.ParentBinding.ValidationRules[0] as ValidPathRule;
                rel = (rule.Result == ValidationResult.ValidResult);
            }

            if (rel)
            {
                rel = ((QuanMethodFileName.Length > 0)
                    && (File.Exists(QuanMethodFileName)));
            }
            return rel;
        }

        /// <summary>
        /// Stores the chosen instrument in the wizard data; choosing one other than the instrument
        /// held on entry sets the global flag so the MS method is loaded from file, and nothing
        /// here clears that flag again.
        /// </summary>
        private void ModeSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SourceInstrument = (MSInstrument)sourceInstrumentSelection.SelectedItem;

            if (!originalSourceInstrument.Equals(SourceInstrument))
            {
                AcquisitionExperiment.LoadMSMethodFromFileNotMemory = true;
            }
        }


      

    }
}
