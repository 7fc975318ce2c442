/*
 * Collects an analysis name, a project folder and a run length for a predefined-compounds wizard,
 * then on Create builds an MS method file and a sample list inside that project. The string
 * properties read and write the shared SelectCompoundsWizardData directly, and each setter
 * refreshes the wizard buttons and raises PropertyChanged. CanGoForward derives the file paths and
 * checks that the project subfolders exist. It then builds the MRM or SIR compound dataset,
 * confirms any overwrites and starts a worker thread that runs CreateAnalysis while the busy
 * control is shown. After ShowBusy returns it reads CreateMethodMSSuccess, set by the worker, to
 * decide whether to cancel or to add summary items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using CompoundDatabaseClassLibrary;
using System.Threading;
using System.IO;
using ResourceClassLibrary;
using System.ComponentModel;
using MassSpectrometerClassLibrary;
using MassLynxClassLibrary;
using WizardData;
using CMDB.WizardFramework;
using System.Windows.Threading;
using CMDB.Controls;
using UserInterfaceLibrary;

namespace CMDB.UsePredefinedCompounds
{
    public partial class ConfigureCompoundsPage : Page, IWizardPage, IWizardPageUpdateButtons, INotifyPropertyChanged, IWizardPageGoForwardProcess, IWizardCancel, IWizardPageMenu
    {
        /// <summary>
        /// Backing store for Data; every other member casts it with as to
        /// SelectCompoundsWizardData, so the page expects that subtype.
        /// </summary>
        WizardData.WizardData data;
        public WizardData.WizardData Data
        {
            get { return data; }
            set { data = value; }

        }

        #region IWizardPage Members

        public string PageTitle
        {
            get { return ResourceMgr.GetString("StringPage21_WhereAreWe"); }
        }

        public string PageInstruction
        {
            get { return ResourceMgr.GetString("StringPage21_Instructions"); }
        }
        #endregion
        #region IWizardPage3 Members
        public string PageHelpTopic
        {
            get { return @"Configuring_a_compound.htm"; }
        }
        #endregion

        #region IWizardPage2 Members

        public System.Windows.UIElement PageUI
        {
            get
            {
                // The content element is detached from this Page's logical tree before it is
                // handed out, because a WPF element can have only one logical parent and the
                // wizard host reparents it.
                RemoveLogicalChild(this.configureCompoundsPage);
                return configureCompoundsPage;
            }
        }

        #endregion

        #region IWizardPage1 Members

        public bool EnableBackButton
        {
           get {return true;}

        }

        #endregion

        #region IWizardPageGoForward Members

        public string ForwardButtonText
        {
            get { return "Create"; }
        }

        public bool EnableForwardButton
        {
            // Data is checked first so the later reads of Data do not run on null. Otherwise both
            // names must be non-empty, the stored results of both validation rules must be valid
            // and the run length must be positive; a run length of 0.0 keeps Create disabled.
            get { return (Data != null) && ((AnalysisName.Length > 0) && (ProjectName.Length > 0) && IsPathValid() && IsNameValid() && (Data as SelectCompoundsWizardData).RunLength > 0.0f); }
        }

        public IWizardPage ForwardPage()
        {
            // The summary page gets the same Data instance, so the paths and summary items set in
            // CanGoForward reach it.
            return new CompoundsSummaryPage(Data);
        }

        #endregion

        #region IWizardCancel Members

        public string CancelButtonText
        {
            get { return ResourceMgr.GetString("StringCMDBPage_CancelText"); }
        }
        #endregion

        #region IWizardPageUpdateButtons Members

        public event UpdateButtonsEventHandler UpdateButtonsDelegate;

        #endregion

        public object MenuItems { get { return null; } }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Buttons are refreshed before PropertyChanged is raised, so EnableForwardButton is
        /// re-evaluated on every edit of a name or of the acquisition time.
        /// </summary>
        private void NotifyPropertyChanged(String info)
        {
            if (UpdateButtonsDelegate != null)
            {
                UpdateButtonsDelegate(this);
            }
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        #endregion

        #region IWizardPageCancel Members

        /// <summary>
        /// Set to true only when method creation fails in CanGoForward; nothing here resets it.
        /// </summary>
        private bool shouldCancel;

        public bool ShouldCancel()
        {
            return shouldCancel;
        }

        #endregion

        private Thread analysisWorker;

        public bool CanGoForward()
        {
            (Data as SelectCompoundsWizardData).BaseName = AnalysisName;
            (Data as SelectCompoundsWizardData).ProjectName = ProjectName;

            // generate the name with the path
            StringBuilder sb = new StringBuilder();
            // Built from ProjectName as typed, e.g. project "C:\P1" and analysis "Run1" give
            // "C:\P1\AcquDB\Run1.exp".
            sb.AppendFormat(@"{0}\AcquDB\{1}.exp", ProjectName, AnalysisName);
            (Data as SelectCompoundsWizardData).MsFileName = sb.ToString();
            
            // generate sample list name
            sb = new StringBuilder();
            sb.AppendFormat(@"{0}\SampleDB\{1}.spl", ProjectName, AnalysisName);
            (Data as SelectCompoundsWizardData).SampleListName = sb.ToString();

            // Error lines accumulate so one message lists every problem; a missing project folder
            // skips the subfolder checks, while missing subfolders are all reported together.
            bool success = true;
            StringBuilder invalidPathMessage = new StringBuilder();
            // Test if the project folder exists.
            string projectFullPath = Path.GetFullPath(ProjectName);
            // GetFullPath resolves a relative project name against the process's current directory
            // before the existence checks.
            if (!Directory.Exists(projectFullPath))
            {
                success = false;
                invalidPathMessage.AppendFormat(ResourceMgr.GetString("UsePredefined_ProjectMissing"), projectFullPath);
                invalidPathMessage.AppendLine();
            }

            // Test the target analysis project directories.
            if (success)
            {
                if (!Directory.Exists(projectFullPath + @"\Data"))
                {
                    success = false;
                    invalidPathMessage.AppendFormat(ResourceMgr.GetString("UsePredefined_DirectoryMissing"), projectFullPath + @"\Data");
                    invalidPathMessage.AppendLine();
                }

                if (!Directory.Exists(projectFullPath + @"\SampleDB"))
                {
                    success = false;
                    invalidPathMessage.AppendFormat(ResourceMgr.GetString("UsePredefined_DirectoryMissing"), projectFullPath + @"\SampleDB");
                    invalidPathMessage.AppendLine();
                }
                
                if (!Directory.Exists(projectFullPath + @"\AcquDB"))
                {
                    success = false;
                    invalidPathMessage.AppendFormat(ResourceMgr.GetString("UsePredefined_DirectoryMissing"), projectFullPath + @"\AcquDB");
                    invalidPathMessage.AppendLine();
                }
                
                if (!Directory.Exists(projectFullPath + @"\MethDB"))
                {
                    success = false;
                    invalidPathMessage.AppendFormat(ResourceMgr.GetString("UsePredefined_DirectoryMissing"), projectFullPath + @"\MethDB");
                    invalidPathMessage.AppendLine();
                }
            }

            // The page stays put and no analysis work starts while any folder is missing.
            if (!success)
            {
                MessageWindow.ShowError(MessageWindow.MWType.MT_OK, "Configure Compounds", invalidPathMessage.ToString());
                return false;
            }

            // Create the compound dataset for the acquisition mode
            if (CompoundDatabase.IsMRM(GlobalObjects.OptionsMode))
            {
                (Data as SelectCompoundsWizardData).CompositeCompoundDataset = new CompositeCompoundDataSetMRM((Data as SelectCompoundsWizardData).IonDetailsIDs);
            }
            else if (CompoundDatabase.IsSIR(GlobalObjects.OptionsMode))
            {
                (Data as SelectCompoundsWizardData).CompositeCompoundDataset = new CompositeCompoundDataSetSIR((Data as SelectCompoundsWizardData).IonDetailsIDs);
            }
            
            // Check to see if we should overwrite any existing files
            List<string> filesToBeOverwritten = new List<string>();

            // construct analysis file name
            sb = new StringBuilder();
            // The overwrite list uses the resolved projectFullPath, while the stored MsFileName
            // and SampleListName use ProjectName as typed; the two match when the project name is
            // already absolute.
            sb.AppendFormat(@"{0}\AcquDB\{1}.exp", projectFullPath, AnalysisName);
            filesToBeOverwritten.Add(sb.ToString());

            // construct sample list name
            sb = new StringBuilder();
            sb.AppendFormat(@"{0}\SampleDB\{1}.spl", projectFullPath, AnalysisName);
            filesToBeOverwritten.Add(sb.ToString());

            // CheckFiles is given ConfirmOverwrite and ShowError as callbacks; only a true result
            // starts the worker, and false keeps the page open.
            if (OverwriteChecker.CheckFiles(filesToBeOverwritten.ToArray(), new OverwriteChecker.UserConfirmation(ConfirmOverwrite), new OverwriteChecker.ShowError(ShowError)))
            {
                // Data is passed as the thread argument, and the worker writes its outcome back
                // into the same object.
                analysisWorker = new Thread(new ParameterizedThreadStart(backgroundWorkerDoWork));
                analysisWorker.Start(Data);

                // The busy control is shown after the thread starts; the worker hides it in its
                // finally block, even when CreateAnalysis throws.
                Controls.BusyControl.ShowBusy();

                // False when Transform or SaveFile failed, or when an exception ended
                // CreateAnalysis before the save, since the flag is cleared at the start of each
                // run.
                if (!(Data as SelectCompoundsWizardData).CreateMethodMSSuccess)
                {
                    shouldCancel = true;
                    return false;
                }

                int numberOfCompounds;
                // The count comes from the same pass that lists compound names.
                string compoundsSummary = BuildSummaryCompoundsSection(out numberOfCompounds);
                string numberOfCompoundsSelected = string.Format("{0} Compounds were selected...", numberOfCompounds);

                (Data as SelectCompoundsWizardData).SummaryBuilder.AddItem(compoundsSummary, numberOfCompoundsSelected);
                (Data as SelectCompoundsWizardData).SummaryBuilder.AddItem(BuildSummaryFilesSection());

                (Data as SelectCompoundsWizardData).WriteToRegistry();

                // The registry is written only on the success path, after the summary items are
                // added.
                return true;
            }

            return false;
        }

        private void backgroundWorkerDoWork(object data)
        {
            App.SetThreadCultureInfo(Thread.CurrentThread);

            try
            {
                CreateAnalysis(data as SelectCompoundsWizardData);
            }
            catch (Exception exception)
            {
                // Exceptions are logged and not rethrown, because an unhandled exception on a
                // worker thread ends the process.
                UtilityClassLibrary.Logger.LOGGER.HandleException(exception);
            }
            finally
            {
                // Runs on every exit from the worker so the busy display is always closed.
                BusyControl.HideBusy();
            }
        }

        private bool ConfirmOverwrite(string title, string message)
        {
            // Only OK counts as confirmation here.
            if (MessageWindow.MWResult.MW_OK == MessageWindow.ShowWarning(MessageWindow.MWType.MT_OKCANCEL, title, message))
            {
                return true;
            }

            return false;
        }

        private void ShowError(string title, string message)
        {
            MessageWindow.ShowError(MessageWindow.MWType.MT_OK, title, message);
        }

        private void CreateAnalysis(SelectCompoundsWizardData data)
        {
            // Progress goes 0, 10, 20, 30, 60, 80, 100; 20 is reported only when Transform
            // succeeds. An earlier attempt's success does not count for this one.
            BusyControl.UpdateStatus(0.0f);
            data.CreateMethodMSSuccess = false;

            // The export mode is fixed to UseMRMTransitionFile whether the dataset is MRM or SIR.
            IonExportModeConfiguration exportModeConfiguration = new IonExportModeConfiguration(MassSpectrometerClassLibrary.MSDefinitions.IonExportMode.UseMRMTransitionFile);
            data.MSMethodGenerator = new MSMethodClassLibrary.MSMethodGenerator(GlobalDatabase.DB, GlobalDatabase.IonModes, GlobalObjects.OptionsMode,
                data.CompositeCompoundDataset, GlobalDatabase.IonDetails, exportModeConfiguration);

            BusyControl.UpdateStatus(10.0f);

            // set the time
            data.MSMethodGenerator.AcquisitionTime = data.RunLength;
            
            // Transform the Masslynx Template Method
            if (data.MSMethodGenerator.Transform(GlobalObjects.TemplateMSMethod))
            {
                BusyControl.UpdateStatus(20.0f);

                // Save the Method File
                if (data.MSMethodGenerator.SaveFile(data.MsFileName))
                {
                    // Success needs both the transform and the save; a failed save shows no
                    // message here and only leaves the flag false.
                    data.CreateMethodMSSuccess = true;
                }
            }
            else
            {
                // Only a transform failure reports the generator's StatusReport to the user.
                ReportMessageBox(data.MSMethodGenerator.StatusReport, "Unable to Create MS Method File");
            }

            BusyControl.UpdateStatus(30.0f);

            // Without the MS method file there is nothing for a sample list or the project to
            // refer to.
            if (!data.CreateMethodMSSuccess)
            {
                return;
            }

            // Sample list creation is marshalled onto the UI dispatcher with Invoke, which blocks
            // the worker until it finishes; the later ProjectAccess calls run on the worker
            // thread.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                new SendOrPostCallback(delegate(object state)
                    {
                        ProjectAccess.CreateSampleList(data.SampleListName, data.BaseName, true, false, false);
                    }),
                null);

            BusyControl.UpdateStatus(60.0f);

            // Update the project info
            ProjectAccess.UpdateProject(data.ProjectName, data.SampleListName, null, null, data.MsFileName);

            BusyControl.UpdateStatus(80.0f);

            ProjectAccess.RefreshMLynx(data.ProjectName);

            BusyControl.UpdateStatus(100.0f);
        }

        private void ReportMessageBox(string messageBoxText, string caption)
        {
            MessageWindow.ShowError(MessageWindow.MWType.MT_OK, caption, messageBoxText);
        }

        /// <summary>
        /// A compound is counted whenever Compound_ID differs from the previous row's, so rows of
        /// one compound must be adjacent in the Dic enumeration. IDs 5,5,7,5 yield three names and
        /// a count of 3. Because lastID starts at 0, a first row with ID 0 is not listed.
        /// </summary>
        private string BuildSummaryCompoundsSection(out int numberOfCompounds)
        {
            StringBuilder stringBuilder = new StringBuilder();
            int lastID = 0;
            numberOfCompounds = 0;
            foreach (KeyValuePair<int, DataRow> element in (Data as SelectCompoundsWizardData).CompositeCompoundDataset.Dic)
            {
                CompositeBaseDataRow row = element.Value as CompositeBaseDataRow;

                if (lastID != row.Compound_ID)
                {
                    lastID = row.Compound_ID;
                    stringBuilder.AppendFormat("{0}", row.Compound_Name);
                    stringBuilder.AppendLine();
                    numberOfCompounds++;
                }
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Lists the stored relative-to-ProjectName paths, not the resolved full paths used for the
        /// overwrite check.
        /// </summary>
        private string BuildSummaryFilesSection()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("The following files were created:");
            stringBuilder.AppendLine();
            stringBuilder.AppendFormat("MS Method: {0}", (Data as SelectCompoundsWizardData).MsFileName);
            stringBuilder.AppendLine();
            stringBuilder.AppendFormat("Sample List: {0}", (Data as SelectCompoundsWizardData).SampleListName);
            stringBuilder.AppendLine();

            return stringBuilder.ToString();
        }

        #region String Properties

        /// <summary>
        /// These properties keep no local copy; they read and write Data, so values typed here are
        /// what CanGoForward and CreateAnalysis use.
        /// </summary>
        public string AnalysisName
        {
            get { return (Data as SelectCompoundsWizardData).BaseName; }
            set { (Data as SelectCompoundsWizardData).BaseName = value; NotifyPropertyChanged("AnalysisName"); }
        }

        public string ProjectName
        {
            get { return (Data as SelectCompoundsWizardData).ProjectName; }
            set { (Data as SelectCompoundsWizardData).ProjectName = value; NotifyPropertyChanged("ProjectName"); }
        }

        public float AcquisitionTime
        {
            get { return (Data as SelectCompoundsWizardData).RunLength; }
            set { (Data as SelectCompoundsWizardData).RunLength = value; NotifyPropertyChanged("AcquisitionTime"); }
        }
        #endregion

        public ConfigureCompoundsPage(WizardData.WizardData wizardData)
        {
            Data = wizardData;
            InitializeComponent();

            // With no Data the text boxes stay empty, and EnableForwardButton stays false.
            if (Data != null)
            {
                // Get the project for this sample list
                if (!MassLynxBrowse.IsPathOK(ProjectName)) ProjectName = ProjectAccess.CurrentProject;

                // Validation starts enabled only when a project name is already present, so an
                // empty field shows no error until the user types.
                EnablePathValidation((ProjectName.Length > 0));

                analysisName.Text = AnalysisName;
                projectName.Text = ProjectName;

                acquisitionTime.Text = AcquisitionTime.ToString();

                // The first key press in the project box turns path validation on.
                projectName.PreviewKeyDown += new KeyEventHandler(projectName_PreviewKeyDown);
            }
        }

        private bool pathValidationStarted;
        /// <summary>
        /// The flag limits this to one call, since each EnablePathValidation call adds another
        /// PathChanged handler.
        /// </summary>
        private void projectName_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!pathValidationStarted)
            {
                EnablePathValidation(true);
                pathValidationStarted = true;
            }
        }

        /// <summary>
        /// Called by the path rule when its dependencies change; it only refreshes the wizard
        /// buttons.
        /// </summary>
        private void PathChanged(DependentRule callingRule, UIElement source)
        {
            if (UpdateButtonsDelegate != null)
            {
                UpdateButtonsDelegate(this);
            }
        }

        /// <summary>
        /// The first validation rule on the project box's Text binding is treated as the
        /// ValidPathRule. When validation is disabled its Result is forced to valid so IsPathValid
        /// passes. UpdateSource then pushes the current text back through the binding so the rule
        /// runs again. Each call adds PathChanged to DependenciesUpdater once more.
        /// </summary>
        private void EnablePathValidation(bool enabled)
        {
            BindingExpression be = projectName.GetBindingExpression(TextBox.TextProperty);
            if (be.ParentBinding.ValidationRules.Count > 0)
            {
                ValidPathRule vpr = be.ParentBinding.ValidationRules[0] as ValidPathRule;
                vpr.Enabled = enabled;
                vpr.CanBeEmpty = false;
                vpr.DirectoryOnly = true;
                vpr.DependenciesUpdater += this.PathChanged;

                //no point executing rule for non visible controls
                if(!enabled) vpr.Result = ValidationResult.ValidResult;
                
                be.UpdateSource();
            }
        }

        /// <summary>
        /// True when the binding has no rules; otherwise it returns the stored Result of the first
        /// rule and does not re-run validation.
        /// </summary>
        private bool IsPathValid()
        {
            bool result = true;

            BindingExpression be = projectName.GetBindingExpression(TextBox.TextProperty);
            if (be.ParentBinding.ValidationRules.Count > 0)
            {
                ValidPathRule vpr = be.ParentBinding.ValidationRules[0] as ValidPathRule;
                result = (vpr.Result == ValidationResult.ValidResult);
            }
            return result;
        }

        /// <summary>
        /// Same pattern as IsPathValid, using the first rule on the analysis name box as a
        /// ValidCharactersRule.
        /// </summary>
        private bool IsNameValid()
        {
            bool result = true;

            BindingExpression be = analysisName.GetBindingExpression(TextBox.TextProperty);
            if (be.ParentBinding.ValidationRules.Count > 0)
            {
                ValidCharactersRule vpr = be.ParentBinding.ValidationRules[0] as ValidCharactersRule;
                result = (vpr.Result == ValidationResult.ValidResult);
            }
            return result;
        }

        private void BrowseClick(object sender, RoutedEventArgs e)
        {
            string selectedProjectname = ProjectAccess.CurrentProject;
            // The browse dialog starts at the current project, and the text box changes only when
            // the dialog returns true, so cancelling leaves it as it was.
            if (MassLynxBrowse.BrowseForProject(ref selectedProjectname))
            {
                projectName.Text = selectedProjectname;
            }
        }
    }
}
