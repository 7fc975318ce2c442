using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.ComponentModel;
using System.IO;

using Microsoft.Win32;

using CMDB.Controls;
using WizardData;
using ImporterClassLibrary;
using ImporterClassLibrary.Preferences;
using ResourceClassLibrary;
using UserInterfaceLibrary;
using CompoundDatabaseClassLibrary;

namespace CMDB.ImportCompound
{
	/// <summary>
	/// Summary description for ImportDBNamePage.xaml
	/// </summary>
	public partial class ImportDBNamePage : 
        Page, 
        CMDB.WizardFramework.IWizardPage,
        CMDB.WizardFramework.IWizardPageUpdateButtons, 
        INotifyPropertyChanged
    {
        //
        // Data plumbing
        //
        private WizardData.WizardData data;
        public WizardData.WizardData Data { get { return data; } set { data = value; } }

        //
        // Scenario 1 : The following 3 methods are the IWizardPage interface implementation.
        //
        // Provides the wizard page the ability to track the page title and instruction, 
        // display on the main container page.
        //
        public string PageTitle { get { return ResourceMgr.GetString("StringPage52_Instructions"); } }
        public string PageInstruction { get { return ResourceMgr.GetString("StringPage36_Instructions"); } }
        public string PageHelpTopic { get { return "Getting_started_with_Quanpedia.htm"; } }
        public UIElement PageUI
        {
            get
            {
                // remove the page from logical tree to make it an orphan that can be
                // put into disparate trees
                this.RemoveLogicalChild(importDBNamePage);

                return importDBNamePage;
            }
        }
        public bool EnableBackButton { get { return true; } }
        public string ForwardButtonText { get { return ResourceMgr.GetString("StringCMDBPage_ImportText"); } }
        /// <summary>
        /// Re-read whenever UpdateButtonsDelegate fires, so the Import button follows both the
        /// validation rule result and the file's existence on disk.
        /// </summary>
        public bool EnableForwardButton { get { return IsPathValid(); } }
        public CMDB.WizardFramework.IWizardPage ForwardPage() 
        {
            // Builds the manager from the global database, options mode and refresh callback; the
            // import runs synchronously here, before the summary page is created.
            ImportManager mgr = new ImportManager(GlobalDatabase.DB, GlobalObjects.OptionsMode, GlobalDatabase.RefreshDatasets);
            StartImport(mgr);
            // The summary must be stored before ImportSummaryPage is built, since that page
            // receives the same Data object the summary is written into.
            SummaryText = mgr.Summary();

            return new ImportSummaryPage(Data);
        } // Can move forward
        public string CancelButtonText { get { return ResourceMgr.GetString("StringCMDBPage_CancelText"); } }

        //
        // a delegate the wizard container provides each page in order to be informed of
        // any button updates
        //
        public event CMDB.WizardFramework.UpdateButtonsEventHandler UpdateButtonsDelegate;

        //
        // provide standard event for UI tracking user input
        //
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string info)
        {
            // ask wizardcontainer to update button states
            if (UpdateButtonsDelegate != null)
            {
                UpdateButtonsDelegate(this);
            }

            // send standard notification
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// Name of Analysis.
        /// </summary>
        public string AnalysisName
        {
            get
            {
                // Data must be a SelectCompoundsWizardData; any other type makes the cast yield
                // null and this access throw.
                return ((data as SelectCompoundsWizardData).BaseName);
            }
            set
            {
                (data as SelectCompoundsWizardData).BaseName = value;
                // Raising the notification also asks the wizard container to refresh its buttons,
                // because the forward button depends on these values.
                NotifyPropertyChanged("AnalysisName");
            }
        }

        /// <summary>
        /// Name of Project.
        /// </summary>
        public string ProjectName
        {
            get
            {
                return ((data as SelectCompoundsWizardData).ProjectName);
            }
            set
            {
                (data as SelectCompoundsWizardData).ProjectName = value;
                // ProjectName holds the database file path typed into compoundPath, so every edit
                // re-evaluates EnableForwardButton.
                NotifyPropertyChanged("ProjectName");
            }
        }
        
        /// <summary>
        /// Name of the Acquisition Time of this analysis.
        /// </summary>
        public float AcquisitionTime
        {
            get
            {
                return ((data as SelectCompoundsWizardData).RunLength);
            }
            set
            {
                (data as SelectCompoundsWizardData).RunLength = value;
                NotifyPropertyChanged("AcquisitionTime");
            }
        }
		/// <summary>
		/// SummaryText
		/// </summary>
        public string SummaryText
        {
            set
            {
                (data as ImportWizardData).Summary = value;
                NotifyPropertyChanged("SummaryText");
            }
        }
        //
        // end of plumbing
        //

        ///<summary>
        /// Constructor.
        ///</summary>
		public ImportDBNamePage ( )
		{
            InitializeComponent();

			// Need to capture keydown so we know when the user has actually entered something
			// in the path text box so we can assume that it is a complete path and attempt to
			// validate it each time
			BindingExpression folderBinding = compoundPath.GetBindingExpression(TextBox.TextProperty);
			// The first validation rule is assumed to be a ValidPathRule; the XAML declares
			// exactly one, and reordering the rules would break this.
			if (folderBinding.ParentBinding.ValidationRules.Count > 0)
			{
				ValidPathRule rule = folderBinding.ParentBinding.ValidationRules[0] as ValidPathRule;
				// Lets the rule report each content change so button states update even when the
				// text stays invalid.
				rule.DependenciesUpdater += PathChanged;
			}
			compoundPath.PreviewKeyDown += new KeyEventHandler(compoundPath_PreviewKeyDown);

			// Validation starts disabled so an empty box shows no error before the user has typed
			// anything.
			EnablePathValidation(false);
		}

		private void BrowseClick(Object sender, RoutedEventArgs e)
		{
			String folder = MassLynxBrowse.BrowseOpenFileDialog(ProjectName, PageTitle, ResourceMgr.GetString("StringMainForm_CompoundDatabaseFilter"));
			if (folder != null)
			{
				ProjectName = folder;
			}

			// Turning validation on here means a path chosen by browsing is checked at once,
			// without waiting for a keystroke.
			EnablePathValidation(true);
		}

        private bool StartImport(ImportManager mgr)
        {
			// The importer reads the database file chosen into the global database.
			CompoundDatabase compoundDatabase = new CompoundDatabase(ProjectName);
            DatabaseImporter importer = ImportClassFactory.CreateDatabaseImporter(
                GlobalDatabase.DB, GlobalObjects.OptionsMode, compoundDatabase);

            // The wizard's preferences, with the Update or Append choice, hold for this import
            // alone; those the other imports start from are put back after it.
            ImportPreferencesManager before = new ImportPreferencesManager();
            before.CopyFrom(ImportPreferencesManager.Instance);
            ImportPreferencesManager.Instance.CopyFrom(((ImportWizardData)Data).ImportPrefsMgr);
            bool result;
            try
            {
                result = mgr.StartImport(importer);
            }
            finally
            {
                ImportPreferencesManager.Instance.CopyFrom(before);
                // The importer is disposed as soon as the import returns, or throws.
                importer.Dispose();
            }

            return result;
        }
		
		/// <summary>
		/// Enable or disable path validation as the type of validation changes along with what
		/// constitutes a valid project file to import. Also avoid file validation until it is
		/// necessary and the user has actually entered something
		/// </summary>
		private void EnablePathValidation(Boolean enabled)
		{
			BindingExpression folderBinding = compoundPath.GetBindingExpression(TextBox.TextProperty);
			if (folderBinding.ParentBinding.ValidationRules.Count > 0)
			{
				ValidPathRule rule = folderBinding.ParentBinding.ValidationRules[0] as ValidPathRule;
				// Enabling and allowing empty are opposites: a disabled rule accepts an empty
				// path, an enabled one rejects it.
				rule.Enabled = enabled;
				rule.CanBeEmpty = !enabled;
				if (!enabled)
				{
					// Resetting the stored result keeps a previous error from blocking the forward
					// button once validation is switched off.
					rule.Result = ValidationResult.ValidResult;
				}
				// Update source to cause revalidation
				folderBinding.UpdateSource();
			}
		}

		private Boolean pathValidationStarted = false;
		private void compoundPath_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Only the first key press turns validation on; later presses leave the rule
			// untouched.
			if (!pathValidationStarted)
			{
				EnablePathValidation(true);
				pathValidationStarted = true;
			}
		}

		/// <summary>
		/// Called by the path validation rule when the path text box contents change
		/// </summary>
		private void PathChanged(DependentRule callingRule, UIElement source)
		{			
			// Changing the path text box contents may change the validity of the project
			// also, so ask the wizard container to update the button states
			if (UpdateButtonsDelegate != null)
			{
				UpdateButtonsDelegate(this);
			}
		}

		/// <summary>
		/// Check that the path contains a path to a project and that the project file exists
		/// </summary>
		private Boolean IsPathValid()
		{
			Boolean isValid = true;
			BindingExpression pathBinding = compoundPath.GetBindingExpression(TextBox.TextProperty);
			if (pathBinding.ParentBinding.ValidationRules.Count > 0)
			{
				ValidPathRule rule = pathBinding.ParentBinding.ValidationRules[0] as ValidPathRule;
				// With no rule on the binding, only the file check below decides validity.
				isValid = (rule.Result == ValidationResult.ValidResult);
			}

			if (isValid)
			{
				// Need to ensure that Project Name textbox contains a path to an existing project file
				isValid = ((ProjectName.Length > 0) && (File.Exists(ProjectName)));
			}

			return (isValid);
		}
    }
}
