/*
 * Collects an analysis name, a project folder and four output choices, then creates the requested
 * LC, MS, quantify and sample-list files for the selected analysis. The field values live in the
 * shared SelectAnalysisWizardData, which is also GlobalObjects.CreateAnalysisWizardData, so every
 * property setter writes straight into wizard state and raises change notifications that refresh
 * the wizard buttons. When Create is pressed, CanGoForward derives the file paths, checks the
 * project folders, loads the analysis compounds and inlet method, and asks before overwriting
 * files. It then starts CreateAnalysis on a worker thread. Afterwards it reads the success flags,
 * builds the summary and saves settings to the registry.
 */
using CompoundDatabaseClassLibrary;
using InletClassLibrary;
using MassSpectrometerClassLibrary;
using MassLynxClassLibrary;
using MSMethodClassLibrary;
using QuantifyClassLibrary;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using CMDB.Controls;
using CMDB.WizardFramework;
using UserInterfaceLibrary;
using WizardData;

namespace CMDB.UsePredefinedAnalysis
{
    public partial class ConfigureAnalysisPage : Page, IWizardPage, IWizardPageUpdateButtons, IWizardPageMenu, IWizardPageGoForwardProcess, INotifyPropertyChanged, IWizardCancel
    {
        #region IWizardPage Members
        /// <summary>
        /// Backing store for Data; the constructor casts it to SelectAnalysisWizardData, and every
        /// property below reads and writes through that cast.
        /// </summary>
        private WizardData.WizardData data;
        public WizardData.WizardData Data { get { return data; } set { data = value; } }

        public string PageTitle { get { return ResourceClassLibrary.ResourceMgr.GetString("StringPage11_WhereAreWe"); } }
        public string PageInstruction { get { return ResourceClassLibrary.ResourceMgr.GetString("StringPage11_Instructions"); } }
        public string PageHelpTopic { get { return "Configuring_an_analysis.htm"; } }
        /// <summary>
        /// WPF lets an element have only one logical parent, so configureAnalysisPage is detached
        /// from this page before the wizard host places it in its own frame.
        /// </summary>
        public UIElement PageUI
        {
            get
            {
                this.RemoveLogicalChild(configureAnalysisPage);
                return configureAnalysisPage;
            }
        }

        public bool EnableBackButton { get { return true; } }
        public string ForwardButtonText { get { return "Create"; } }
        /// <summary>
        /// Create is enabled only when both names are non-empty, the path and name validation rules
        /// currently pass, and at least one of the four outputs is ticked. NotifyPropertyChanged
        /// makes the host re-read this after each edit.
        /// </summary>
        public bool EnableForwardButton { get { return AnalysisName.Length > 0 && ProjectName.Length > 0 && IsPathValid() && 
                IsNameValid() && (CreateLCMethod || CreateMSMethod || CreateQuanMethod || CreateSampleList); } }

        public IWizardPage ForwardPage()
        {
            return new AnalysisSummaryPage();
        }

        public string CancelButtonText { get { return ResourceClassLibrary.ResourceMgr.GetString("StringCMDBPage_CancelText"); } }

        public event UpdateButtonsEventHandler UpdateButtonsDelegate;
        #endregion IWizardPage Members

        #region IWizardPageMenu Members

        object IWizardPageMenu.MenuItems { get { return Resources["MenuItems"]; } }

        #endregion

        #region Cancel interface
        /// <summary>
        /// Set when a requested output was not created, so the wizard framework can read it through
        /// ShouldCancel.
        /// </summary>
        private bool shouldCancel = false;

        public bool ShouldCancel()
        {
            return shouldCancel;
        }
        #endregion

        /// <summary>
        /// Thread that runs backgroundWorkerDoWork; a new one is started on each successful Create.
        /// </summary>
        private Thread analysisWorker;

        /// <summary>
        /// Called when Create is pressed; returns true only when all checks pass and each requested
        /// output reports success. First it copies the page settings into the shared wizard data
        /// and derives the three file paths. For example, project "C:\Proj" and analysis "Run1"
        /// give "C:\Proj\AcquDB\Run1.exp", "C:\Proj\MethDB\Run1.mdb" and
        /// "C:\Proj\SampleDB\Run1.spl".
        /// </summary>
        public bool CanGoForward()
        {
            GlobalObjects.CreateAnalysisWizardData.BaseName = AnalysisName;
            GlobalObjects.CreateAnalysisWizardData.ProjectName = ProjectName;
            GlobalObjects.CreateAnalysisWizardData.CreateMethodLC = CreateLCMethod;
            GlobalObjects.CreateAnalysisWizardData.CreateMethodQuan = CreateQuanMethod;
            GlobalObjects.CreateAnalysisWizardData.CreateMethodMS = CreateMSMethod;
            GlobalObjects.CreateAnalysisWizardData.CreateMethodSample = CreateSampleList;
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0}\\AcquDB\\{1}.exp", ProjectName, AnalysisName);
            GlobalObjects.CreateAnalysisWizardData.MsFileName = sb.ToString();
            sb = new StringBuilder();
            sb.AppendFormat("{0}\\MethDB\\{1}.mdb", ProjectName, AnalysisName);
            GlobalObjects.CreateAnalysisWizardData.QuanFileName = sb.ToString();
            sb = new StringBuilder();
            sb.AppendFormat("{0}\\SampleDB\\{1}.spl", ProjectName, AnalysisName);
            GlobalObjects.CreateAnalysisWizardData.SampleListName = sb.ToString();

            // The folder checks collect every problem into one report, so the user sees all
            // missing folders in one message.
            bool anyMissing = false;
            StringBuilder report = new StringBuilder();
            string fullPathName = Path.GetFullPath(ProjectName);
            if (!Directory.Exists(fullPathName))
            {
                anyMissing = true;
                report.AppendFormat(ResourceClassLibrary.ResourceMgr.GetString("UsePredefined_ProjectMissing"), fullPathName);
                report.AppendLine();
            }
            // The subfolders are checked only if the project folder exists; otherwise the report
            // has just the one project line.
            if (!anyMissing)
            {
                if (!Directory.Exists(fullPathName + "\\Data"))
                {
                    anyMissing = true;
                    report.AppendFormat(ResourceClassLibrary.ResourceMgr.GetString("UsePredefined_DirectoryMissing"), fullPathName + "\\Data");
                    report.AppendLine();
                }
                if (!Directory.Exists(fullPathName + "\\SampleDB"))
                {
                    anyMissing = true;
                    report.AppendFormat(ResourceClassLibrary.ResourceMgr.GetString("UsePredefined_DirectoryMissing"), fullPathName + "\\SampleDB");
                    report.AppendLine();
                }
                if (!Directory.Exists(fullPathName + "\\AcquDB"))
                {
                    anyMissing = true;
                    report.AppendFormat(ResourceClassLibrary.ResourceMgr.GetString("UsePredefined_DirectoryMissing"), fullPathName + "\\AcquDB");
                    report.AppendLine();
                }
                if (!Directory.Exists(fullPathName + "\\MethDB"))
                {
                    anyMissing = true;
                    report.AppendFormat(ResourceClassLibrary.ResourceMgr.GetString("UsePredefined_DirectoryMissing"), fullPathName + "\\MethDB");
                    report.AppendLine();
                }
            }
            if (anyMissing)
            {
                MessageWindow.ShowError(MessageWindow.MWType.MT_OK, "Missing Project", report.ToString());
                return false;
            }

            // Check Data
            CompoundsInAnalysesDataSet compoundsInAnalysisDataset = new CompoundsInAnalysesDataSet(GlobalObjects.CreateAnalysisWizardData.AnalysisID);
            int methodID = GlobalDatabase.Analyses[GlobalObjects.CreateAnalysisWizardData.AnalysisID].MethodID;
            compoundsInAnalysisDataset.FillFromDB(GlobalDatabase.DB);
            List<int> ionDetailsIDsFromAnalysis = new List<int>();
            foreach (CompoundsInAnalysesDataRow compoundInAnalysisDataRow in compoundsInAnalysisDataset.Dic.Values)
            {
                ionDetailsIDsFromAnalysis.Add(compoundInAnalysisDataRow.IonDetailsID);
            }
            // The composite dataset type follows the options mode: MRM or SIR. If the mode is
            // neither, the dataset already held by the wizard data is left unchanged.
            if (CompoundDatabase.IsMRM(GlobalObjects.OptionsMode))
            {
                GlobalObjects.CreateAnalysisWizardData.CompositeCompoundDataset = new CompositeCompoundDataSetMRM(ionDetailsIDsFromAnalysis);
            }
            else if (CompoundDatabase.IsSIR(GlobalObjects.OptionsMode))
            {
                GlobalObjects.CreateAnalysisWizardData.CompositeCompoundDataset = new CompositeCompoundDataSetSIR(ionDetailsIDsFromAnalysis);
            }
            // Every file this run would write, gathered so that OverwriteChecker can ask about
            // existing ones before anything is created.
            List<string> files = new List<string>();
            if (CreateLCMethod)
            {
                MethodsDataRow methodRow = null;
                MethodBlobsDataset methodBlobs = null;
                // FillInDataset fills methodRow and methodBlobs through ref. If it fails, no LC
                // method exists for the analysis and the page stays open.
                if (!InletMethod.FillInDataset(GlobalDatabase.DB, GlobalObjects.CreateAnalysisWizardData.AnalysisID, ref methodRow, ref methodBlobs))
                {
                    MessageWindow.ShowError(MessageWindow.MWType.MT_OK, "LC Method", ResourceClassLibrary.ResourceMgr.GetString("UsePredefined_NoLCMethod"));
                    return false;
                }
                GlobalObjects.CreateAnalysisWizardData.MethodRow = methodRow;
                GlobalObjects.CreateAnalysisWizardData.MethodBlobs = methodBlobs;
                // The LC file names are added to the overwrite list before the validity check, but
                // they matter only if the check passes.
                string[] allFiles = InletMethod.GetListOfFilenames(GlobalObjects.CreateAnalysisWizardData.ProjectName, GlobalObjects.CreateAnalysisWizardData.BaseName, GlobalObjects.CreateAnalysisWizardData.MethodRow, GlobalObjects.CreateAnalysisWizardData.MethodBlobs);
                foreach (string fileName in allFiles)
                {
                    files.Add(fileName);
                }
                if (!InletMethod.CheckValidity(methodRow, methodBlobs))
                {
                    MessageWindow.ShowError(MessageWindow.MWType.MT_OK, "Inlet Configuration", ResourceClassLibrary.ResourceMgr.GetString("UsePredefined_InvalidInletConfig"));
                    return false;
                }
            }
            // Stores the LC file names in the wizard data, because BuildSummary and CreateAnalysis
            // read LcMethodNames rather than the local list.
            if (GlobalObjects.CreateAnalysisWizardData.CreateMethodLC)
            {
                GlobalObjects.CreateAnalysisWizardData.LcMethodNames = InletMethod.GetListOfFilenames(GlobalObjects.CreateAnalysisWizardData.ProjectName, GlobalObjects.CreateAnalysisWizardData.BaseName, GlobalObjects.CreateAnalysisWizardData.MethodRow, GlobalObjects.CreateAnalysisWizardData.MethodBlobs);
            }
            // OverWrite
            if (CreateMSMethod)
            {
                sb = new StringBuilder();
                sb.AppendFormat("{0}\\AcquDB\\{1}.exp", fullPathName, AnalysisName);
                files.Add(sb.ToString());
            }
            if (CreateQuanMethod)
            {
                sb = new StringBuilder();
                sb.AppendFormat("{0}\\MethDB\\{1}.mdb", fullPathName, AnalysisName);
                files.Add(sb.ToString());
            }
            if (CreateSampleList)
            {
                sb = new StringBuilder();
                sb.AppendFormat("{0}\\SampleDB\\{1}.spl", fullPathName, AnalysisName);
                files.Add(sb.ToString());
            }
            // OverwriteChecker uses ConfirmOverwrite to ask the user and ShowError to report
            // problems. Work starts only when it returns true.
            if (OverwriteChecker.CheckFiles(files.ToArray(),
                new OverwriteChecker.UserConfirmation(ConfirmOverwrite),
                new OverwriteChecker.ShowError(ShowError)))
            {
                // Create
                analysisWorker = new Thread(backgroundWorkerDoWork);
                // The shared wizard data goes to the worker as its start argument; the worker sets
                // the per-output success flags on that same object.
                analysisWorker.Start(GlobalObjects.CreateAnalysisWizardData);
                BusyControl.ShowBusy();
                // Each requested output whose success flag is still false sets shouldCancel and
                // keeps the wizard on this page. Outputs that were not ticked are ignored.
                if (!GlobalObjects.CreateAnalysisWizardData.CreateMethodMSSuccess && CreateMSMethod)
                {
                    shouldCancel = true;
                    return false;
                }
                if (!GlobalObjects.CreateAnalysisWizardData.CreateQuanMethodSuccess && CreateQuanMethod)
                {
                    shouldCancel = true;
                    return false;
                }
                if (!GlobalObjects.CreateAnalysisWizardData.CreateSampleListSuccess && CreateSampleList)
                {
                    shouldCancel = true;
                    return false;
                }
                // The summary and the registry write happen only after every requested output has
                // succeeded.
                GlobalObjects.CreateAnalysisWizardData.Summary = BuildSummary();
                GlobalObjects.CreateAnalysisWizardData.WriteToRegistry();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Worker-thread entry point. It gives the thread the application culture, logs any
        /// exception instead of letting it end the process, and hides the busy indicator in finally
        /// so that the indicator is cleared even when creation throws.
        /// </summary>
        private void backgroundWorkerDoWork(Object data)
        {
            App.SetThreadCultureInfo(Thread.CurrentThread);
            try
            {
                CreateAnalysis(data as WizardData.SelectAnalysisWizardData);
            }
            catch(Exception exception)
            {
                UtilityClassLibrary.Logger.LOGGER.HandleException(exception);
            }
            finally
            {
                CMDB.Controls.BusyControl.HideBusy();
            }
        }

        /// <summary>
        /// Overwrite prompt: returns true only when the user picks OK in the OK/Cancel warning;
        /// Cancel or closing counts as no.
        /// </summary>
        private static bool ConfirmOverwrite(string title, string message)
        {
            if (MessageWindow.ShowWarning(MessageWindow.MWType.MT_OKCANCEL, title, message) == MessageWindow.MWResult.MW_OK)
            {
                return true;
            }
            return false;
        }

        private static void ShowError(string title, string message)
        {
            MessageWindow.ShowError(MessageWindow.MWType.MT_OK, title, message);
        }

        /// <summary>
        /// Builds the text shown on the summary page: a compound count, the analysis info, the
        /// inlet summary and advice, and the list of created files.
        /// </summary>
        private string BuildSummary()
        {
            StringBuilder sb = new StringBuilder();
            int lastID = 0;
            int count = 0;
            // Counts the Compound_ID changes while walking the composite rows, so consecutive rows
            // for one compound count once. IDs 5, 5, 7, 7 give a count of 2.
            foreach(KeyValuePair<int, DataRow> item in GlobalObjects.CreateAnalysisWizardData.CompositeCompoundDataset.Dic)
            {
                CompositeBaseDataRow row = item.Value as CompositeBaseDataRow;
                if (lastID != row.Compound_ID)
                {
                    lastID = row.Compound_ID;
                    count++;
                }
            }
            sb.AppendFormat("Analysis of {0} Compounds", count);
            sb.AppendLine();

            int analysisID = GlobalObjects.CreateAnalysisWizardData.AnalysisID;
            AnalysesDataRow analysisRow = GlobalDatabase.Analyses[analysisID];
            // The analysis info line is added only when it is non-null and non-empty.
            if (analysisRow.Info != null && analysisRow.Info.Length > 0)
            {
                sb.AppendLine(analysisRow.Info);
            }
            sb.AppendLine();
            // MethodRow is set only when an LC method was loaded in CanGoForward, so the inlet
            // section appears only then.
            if (GlobalObjects.CreateAnalysisWizardData.MethodRow != null)
            {
                sb.AppendLine("Inlet information:");
                sb.AppendLine(GlobalObjects.CreateAnalysisWizardData.MethodRow.Summary);
                if (GlobalObjects.CreateAnalysisWizardData.MethodRow.Advice != null && GlobalObjects.CreateAnalysisWizardData.MethodRow.Advice.Length > 0)
                {
                    sb.AppendLine(GlobalObjects.CreateAnalysisWizardData.MethodRow.Advice);
                }
            }
            sb.AppendLine();
            // The else-if chain only decides whether any file was requested and has a name. It is
            // true as soon as one of the four conditions holds, and it controls whether the
            // heading is printed.
            bool anyFiles = false;
            if (GlobalObjects.CreateAnalysisWizardData.CreateMethodMS && GlobalObjects.CreateAnalysisWizardData.MsFileName.Length > 0)
            {
                anyFiles = true;
            }
            else if (GlobalObjects.CreateAnalysisWizardData.CreateMethodLC && GlobalObjects.CreateAnalysisWizardData.LcMethodNames.Length > 0)
            {
                anyFiles = true;
            }
            else if (GlobalObjects.CreateAnalysisWizardData.CreateMethodQuan && GlobalObjects.CreateAnalysisWizardData.QuanFileName.Length > 0)
            {
                anyFiles = true;
            }
            else if (GlobalObjects.CreateAnalysisWizardData.CreateMethodSample && GlobalObjects.CreateAnalysisWizardData.SampleListName.Length > 0)
            {
                anyFiles = true;
            }
            if (anyFiles)
            {
                sb.AppendLine("The following files were created:");
                if (GlobalObjects.CreateAnalysisWizardData.CreateMethodMS && GlobalObjects.CreateAnalysisWizardData.MsFileName.Length > 0)
                {
                    sb.AppendLine(GlobalObjects.CreateAnalysisWizardData.MsFileName);
                }
                if (GlobalObjects.CreateAnalysisWizardData.CreateMethodLC && GlobalObjects.CreateAnalysisWizardData.LcMethodNames.Length > 0)
                {
                    foreach (string name in GlobalObjects.CreateAnalysisWizardData.LcMethodNames)
                    {
                        sb.AppendLine(name);
                    }
                }
                // The quantify file is listed only if QuanMethodGenerator also reports its state
                // as Complete, not just when it was requested.
                if (GlobalObjects.CreateAnalysisWizardData.CreateMethodQuan && GlobalObjects.CreateAnalysisWizardData.QuanFileName.Length > 0 && QuanMethodGenerator.State == QuanMethodGenerator.QuanMethodState.Complete)
                {
                    sb.AppendLine(GlobalObjects.CreateAnalysisWizardData.QuanFileName);
                }
                if (GlobalObjects.CreateAnalysisWizardData.CreateMethodSample && GlobalObjects.CreateAnalysisWizardData.SampleListName.Length > 0)
                {
                    sb.AppendLine(GlobalObjects.CreateAnalysisWizardData.SampleListName);
                }
            }
            return sb.ToString();
        }

        #region INotifyPropertyChanged Members
        /// <summary>
        /// Private delegate behind the explicit PropertyChanged accessors; NotifyPropertyChanged
        /// invokes it directly.
        /// </summary>
        private PropertyChangedEventHandler PropertyChangedDelegate;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedDelegate += value;
            }
            remove
            {
                PropertyChangedDelegate -= value;
            }
        }

        /// <summary>
        /// Refreshes the wizard buttons first, so EnableForwardButton is re-read, then raises
        /// PropertyChanged for WPF bindings. Each property setter calls this.
        /// </summary>
        private void NotifyPropertyChanged(string info)
        {
            if (UpdateButtonsDelegate != null)
            {
                UpdateButtonsDelegate(this);
            }
            if (PropertyChangedDelegate != null)
            {
                PropertyChangedDelegate(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion

        /// <summary>
        /// Builds the page from the wizard data and publishes the same object as
        /// GlobalObjects.CreateAnalysisWizardData, so the page and the global share one state.
        /// </summary>
        public ConfigureAnalysisPage(WizardData.WizardData wizardData)
        {
            Data = wizardData;
            InitializeComponent();
            GlobalObjects.CreateAnalysisWizardData = (SelectAnalysisWizardData)Data;
            if (Data != null)
            {
                // A project path that MassLynxBrowse rejects is replaced by the current project.
                if (!MassLynxBrowse.IsPathOK(ProjectName))
                {
                    ProjectName = ProjectAccess.CurrentProject;
                }
                // Path validation starts at once only when a path is already filled in; an empty
                // path is not flagged until the user types in the box (see
                // analysisPath_PreviewKeyDown).
                EnablePathValidation(ProjectName.Length > 0);
                // The controls are filled from the wizard data so the page shows earlier choices
                // when the user returns to it.
                analysisName.Text = AnalysisName;
                analysisPath.Text = ProjectName;
                createLCMethod.IsChecked = CreateLCMethod;
                createMSMethod.IsChecked = CreateMSMethod;
                createQuanMethod.IsChecked = CreateQuanMethod;
                createSampleList.IsChecked = CreateSampleList;
                analysisPath.PreviewKeyDown += new KeyEventHandler(analysisPath_PreviewKeyDown);
            }
        }

        /// <summary>
        /// Setter trims the value, so " Run1 " is stored as "Run1" and the Length checks in
        /// EnableForwardButton ignore blank input.
        /// </summary>
        public string AnalysisName
        {
            get
            {
                return (Data as SelectAnalysisWizardData).BaseName;
            }
            set
            {
                (Data as SelectAnalysisWizardData).BaseName = value.Trim();
                NotifyPropertyChanged("AnalysisName");
            }
        }
        /// <summary>
        /// Also trimmed on set. CanGoForward resolves this value with Path.GetFullPath, so a
        /// relative entry is taken relative to the process working directory.
        /// </summary>
        public string ProjectName
        {
            get
            {
                return (Data as SelectAnalysisWizardData).ProjectName;
            }
            set
            {
                (Data as SelectAnalysisWizardData).ProjectName = value.Trim();
                NotifyPropertyChanged("ProjectName");
            }
        }
        public bool CreateLCMethod
        {
            get
            {
                return (Data as SelectAnalysisWizardData).CreateMethodLC;
            }
            set
            {
                (Data as SelectAnalysisWizardData).CreateMethodLC = value;
                NotifyPropertyChanged("CreateLCMethod");
            }
        }
        public bool CreateMSMethod
        {
            get
            {
                return (Data as SelectAnalysisWizardData).CreateMethodMS;
            }
            set
            {
                (Data as SelectAnalysisWizardData).CreateMethodMS = value;
                NotifyPropertyChanged("CreateMSMethod");
            }
        }
        public bool CreateQuanMethod
        {
            get
            {
                return (Data as SelectAnalysisWizardData).CreateMethodQuan;
            }
            set
            {
                (Data as SelectAnalysisWizardData).CreateMethodQuan = value;
                NotifyPropertyChanged("CreateQuanMethod");
            }
        }
        public bool CreateSampleList
        {
            get
            {
                return (Data as SelectAnalysisWizardData).CreateMethodSample;
            }
            set
            {
                (Data as SelectAnalysisWizardData).CreateMethodSample = value;
                NotifyPropertyChanged("CreateSampleList");
            }
        }

        /// <summary>
        /// For an unvalidated instrument, the MS option is cleared in both the wizard data and the
        /// checkbox, then disabled, so no MS method can be requested.
        /// </summary>
        protected void OnLoaded(object sender, RoutedEventArgs args)
        {
            if (MassSpectrometerClassLibrary.MSGlobals.CurrentInstrument.InstrumentType == MassSpectrometerClassLibrary.InstrumentType.Unvalidated)
            {
                createMSMethod.IsChecked = CreateMSMethod = false;
                createMSMethod.IsEnabled = false;
            }
        }

        /// <summary>
        /// On the first key press in the path box, validation is switched on; pathValidationStarted
        /// keeps it from running again.
        /// </summary>
        private void analysisPath_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!pathValidationStarted)
            {
                EnablePathValidation(true);
                pathValidationStarted = true;
            }
        }

        /// <summary>
        /// Callback from the path validation rule; it asks the wizard to re-evaluate its buttons
        /// after the path's validity changes.
        /// </summary>
        private void PathChanged(DependentRule callingRule, UIElement source)
        {
            if (UpdateButtonsDelegate != null)
            {
                UpdateButtonsDelegate(this);
            }
        }

        private bool pathValidationStarted = false;

        /// <summary>
        /// Configures the first rule on the path binding as a directory-only, non-empty
        /// ValidPathRule. When disabled, its result is forced to valid so IsPathValid passes.
        /// UpdateSource then pushes the current text through the binding so the rule runs again.
        /// </summary>
        private void EnablePathValidation(bool enabled)
        {
            BindingExpression be = analysisPath.GetBindingExpression(TextBox.TextProperty);
            if (be.ParentBinding.ValidationRules.Count > 0)
            {
                ValidPathRule vpr = be.ParentBinding.ValidationRules[0] as ValidPathRule;
                vpr.Enabled = enabled;
                vpr.CanBeEmpty = false;
                vpr.DirectoryOnly = true;
                vpr.DependenciesUpdater += PathChanged;
                if (!enabled)
                {
                    vpr.Result = ValidationResult.ValidResult;
                }
                be.UpdateSource();
            }
        }

        /// <summary>
        /// Reads the stored result of the path rule instead of validating again; with no rule on
        /// the binding the path counts as valid.
        /// </summary>
        private bool IsPathValid()
        {
            bool result = true;
            BindingExpression be = analysisPath.GetBindingExpression(TextBox.TextProperty);
            if (be.ParentBinding.ValidationRules.Count > 0)
            {
                ValidPathRule vpr = be.ParentBinding.ValidationRules[0] as ValidPathRule;
                result = vpr.Result == ValidationResult.ValidResult;
            }
            return result;
        }

        /// <summary>
        /// Same pattern as IsPathValid, using the name box's ValidCharactersRule.
        /// </summary>
        private bool IsNameValid()
        {
            bool result = true;
            BindingExpression be = analysisName.GetBindingExpression(TextBox.TextProperty);
            if (be.ParentBinding.ValidationRules.Count > 0)
            {
                ValidCharactersRule vpr = be.ParentBinding.ValidationRules[0] as ValidCharactersRule;
                result = vpr.Result == ValidationResult.ValidResult;
            }
            return result;
        }

        /// <summary>
        /// Runs on the worker thread and creates each requested output in turn. It reports progress
        /// in steps of 20 (0, 20, 40, 60, 80, 100) and sets the success flags that CanGoForward
        /// reads.
        /// </summary>
        private void CreateAnalysis(SelectAnalysisWizardData data)
        {
            BusyControl.UpdateStatus(0);
            AnalysesDataRow analysisRow = GlobalDatabase.Analyses[data.AnalysisID];
            IonExportModeConfiguration ionExportModeConfiguration = new IonExportModeConfiguration(analysisRow.IonExportMode);
            // The MS generator is built even when no MS method is requested, because the quantify
            // export below uses its MapIonDetailsIDToFunctionNumber.
            data.MSMethodGenerator = new MSMethodGenerator(GlobalDatabase.DB,
                GlobalDatabase.IonModes, GlobalObjects.OptionsMode, GlobalObjects.CreateAnalysisWizardData.CompositeCompoundDataset, GlobalDatabase.IonDetails, ionExportModeConfiguration);
            int methodID = GlobalDatabase.Analyses[data.AnalysisID].MethodID;
            data.MSMethodGenerator.MethodID = methodID;
            if (data.CreateMethodLC)
            {
                InletMethod.CreateMethodFiles(data.ProjectName, data.BaseName, data.MethodRow, data.MethodBlobs);
            }
            BusyControl.UpdateStatus(20);
            if (data.CreateMethodMS)
            {
                // Transform applies the template MS method first. A save failure and a transform
                // failure are shown under different captions, and only a successful save sets
                // CreateMethodMSSuccess.
                if (data.MSMethodGenerator.Transform(GlobalObjects.TemplateMSMethod))
                {
                    if (!data.MSMethodGenerator.SaveFile(data.MsFileName))
                    {
                        ReportMessageBox(data.MSMethodGenerator.StatusReport, "Unable to Save MS Method File");
                    }
                    else
                    {
                        data.CreateMethodMSSuccess = true;
                    }
                }
                else
                {
                    ReportMessageBox(data.MSMethodGenerator.StatusReport, "Unable to Create MS Method File");
                }
            }
            BusyControl.UpdateStatus(40);
            // Spectrum data is loaded for the quantify export along with the composite dataset,
            // ion modes and the MS function-number map.
            SpectrumDataset spectrumDataset = new SpectrumDataset();
            spectrumDataset.FillFromDB(GlobalDatabase.DB);
            if (data.CreateMethodQuan)
            {
                if(!QuanMethodGenerator.ExportQuanMethod(GlobalDatabase.DB, data.CompositeCompoundDataset, GlobalDatabase.IonModes, data.MSMethodGenerator.MapIonDetailsIDToFunctionNumber, spectrumDataset, GlobalDatabase.IonDetails, methodID, GlobalObjects.TemplateQuanMethod, data.QuanFileName, ionExportModeConfiguration))
                {
                    ReportMessageBox("QuanMethodGenerator ExportQuanMethod Failed" + QuanMethodGenerator.LastError, "Create Analysis");
                    GlobalObjects.CreateAnalysisWizardData.CreateQuanMethodSuccess = false;
                }
                else
                {
                    GlobalObjects.CreateAnalysisWizardData.CreateQuanMethodSuccess = true;
                }
            }
            BusyControl.UpdateStatus(60);
            if (data.CreateMethodSample)
            {
                // The sample list is created inside a synchronous Dispatcher.Invoke, so it runs on
                // the UI thread while this worker waits for it before going on to the project
                // update.
                Dispatcher dispatcher = Application.Current.Dispatcher;
                dispatcher.Invoke(DispatcherPriority.Normal, new SendOrPostCallback(delegate(object state)
                {
                    if (!ProjectAccess.CreateSampleList(data.SampleListName, data.BaseName, data.CreateMethodMS, false, data.CreateMethodLC))
                    {
                        ReportMessageBox("QuanMethodGenerator ProjectAccess CreateSampleList", "Create Analysis");
                        GlobalObjects.CreateAnalysisWizardData.CreateSampleListSuccess = false;
                    }
                    else
                    {
                        GlobalObjects.CreateAnalysisWizardData.CreateSampleListSuccess = true;
                    }
                }), null);
            }
            BusyControl.UpdateStatus(80);
            ProjectAccess.WorkingDirectory = GlobalObjects.WorkingDirectory;
            // Unrequested outputs are passed as null; of the LC files, only the first name is
            // registered with the project.
            ProjectAccess.UpdateProject(data.ProjectName, data.CreateMethodSample ? data.SampleListName : null, 
                data.CreateMethodQuan ? data.QuanFileName : null, 
                data.CreateMethodLC && data.LcMethodNames != null && data.LcMethodNames.Length > 0 ? data.LcMethodNames[0] : null,
                data.CreateMethodMS ? data.MsFileName : null
                );
            ProjectAccess.RefreshMLynx(data.ProjectName);
            ProjectAccess.ShowMassLynx();
            BusyControl.UpdateStatus(100);
        }

        /// <summary>
        /// Starts the browser at the current project; writing the chosen path into the box updates
        /// ProjectName through the binding.
        /// </summary>
        private void BrowseClick(object sender, RoutedEventArgs e)
        {
            string path = ProjectAccess.CurrentProject;
            if (MassLynxBrowse.BrowseForProject(ref path))
            {
                analysisPath.Text = path;
            }
        }

        /// <summary>
        /// Shows an error with an OK button, with the caption and text arguments in the reverse
        /// order of MessageWindow.ShowError.
        /// </summary>
        private void ReportMessageBox(string messageBoxText, string caption)
        {
            MessageWindow.ShowError(MessageWindow.MWType.MT_OK, caption, messageBoxText);
        }
    }
}
