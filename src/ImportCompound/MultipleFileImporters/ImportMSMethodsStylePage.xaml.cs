using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using CMDB.WizardFramework;
using MassLynxClassLibrary;
using ResourceClassLibrary;
using WizardData;

namespace CMDB.ImportCompound.MultipleFileImporters
{
    /// <summary>
    /// The MS method files to import, among those whose names match the wizard data's filter.
    /// The folder box is shown only where a whole folder is imported.
    /// </summary>
    public partial class ImportMSMethodsStylePage : Page, IWizardPage, IWizardPageUpdateButtons
    {
        /// <summary>
        /// What the names of MS method files match.
        /// </summary>
        public static readonly Regex FILE_FILTER_EXP = new Regex(@"\.exp$", RegexOptions.IgnoreCase);

        private WizardData.WizardData data;

        /// <summary>
        /// Creates the page for wizardData, an ImportMSMethodsWizardData.
        /// </summary>
        public ImportMSMethodsStylePage(WizardData.WizardData wizardData)
        {
            Data = wizardData;
            InitializeComponent();
            directoryName.Visibility = Visibility.Collapsed;
            fileList.ItemsSource = FileNames;
        }

        /// <summary>
        /// The import's data.
        /// </summary>
        public WizardData.WizardData Data
        {
            get
            {
                return data;
            }
            set
            {
                data = value;
            }
        }

        /// <summary>
        /// The page's title.
        /// </summary>
        public virtual string PageTitle
        {
            get { return ResourceMgr.GetString("ImportMSMethods_WhereAreWe"); }
        }

        /// <summary>
        /// What the user is asked to do.
        /// </summary>
        public virtual string PageInstruction
        {
            get { return ResourceMgr.GetString("ImportMSMethods_Instructions"); }
        }

        /// <summary>
        /// The help topic of the page.
        /// </summary>
        public string PageHelpTopic
        {
            get { return "Importing_compounds_from_MS_method_files.htm"; }
        }

        /// <summary>
        /// The page's content, detached so the wizard host can show it.
        /// </summary>
        public UIElement PageUI
        {
            get
            {
                RemoveLogicalChild(importMSMethodsPage);
                return importMSMethodsPage;
            }
        }

        /// <summary>
        /// Back is always allowed.
        /// </summary>
        public bool EnableBackButton
        {
            get { return true; }
        }

        /// <summary>
        /// The forward button's text.
        /// </summary>
        public string ForwardButtonText
        {
            get { return ResourceMgr.GetString("StringCMDBPage_NextText"); }
        }

        /// <summary>
        /// Forward needs at least one file.
        /// </summary>
        public bool EnableForwardButton
        {
            get { return FileNames.Count > 0; }
        }

        /// <summary>
        /// The compound preferences, then the ion preferences.
        /// </summary>
        public IWizardPage ForwardPage()
        {
            return new ImportPreferencesCompounds(Data, true);
        }

        /// <summary>
        /// The cancel button's text.
        /// </summary>
        public string CancelButtonText
        {
            get { return ResourceMgr.GetString("StringCMDBPage_CancelText"); }
        }

        /// <summary>
        /// Raised when the files change, so the wizard updates its buttons.
        /// </summary>
        public event UpdateButtonsEventHandler UpdateButtonsDelegate;

        /// <summary>
        /// The files chosen.
        /// </summary>
        protected List<string> FileNames
        {
            get { return (Data as ImportMSMethodsWizardData).FileNames; }
        }

        /// <summary>
        /// Takes the files among files whose names match the filter.
        /// </summary>
        protected void SetFiles(IEnumerable<string> files)
        {
            FileNames.Clear();
            FileNames.AddRange(files.Where(file => (Data as ImportMSMethodsWizardData).FileFilter.IsMatch(Path.GetFileName(file))));
            fileList.Items.Refresh();
            if (UpdateButtonsDelegate != null)
            {
                UpdateButtonsDelegate(this);
            }
        }

        /// <summary>
        /// Asks for the files, in the current project.
        /// </summary>
        protected virtual void BrowseClick(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Multiselect = true;
            dialog.Filter = ResourceMgr.GetString("ImportMSMethods_FileTypesFilter");
            dialog.InitialDirectory = ProjectAccess.CurrentProject;
            if (dialog.ShowDialog() == true)
            {
                SetFiles(dialog.FileNames);
            }
        }

        /// <summary>
        /// Takes the files of the folder typed, where a whole folder is imported.
        /// </summary>
        protected virtual void DirectoryChanged(object sender, TextChangedEventArgs e)
        {
        }
    }
}
