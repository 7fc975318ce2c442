using System.IO;
using System.Windows;
using System.Windows.Controls;
using CMDB.WizardFramework;
using ResourceClassLibrary;
using UserInterfaceLibrary;
using WizardData;

namespace CMDB.ImportCompound.LibraryImporters
{
    /// <summary>
    /// The spectral library file to import, in the import mode given.
    /// </summary>
    public partial class ImportMassLynxLibraryPage : Page, IWizardPage, IWizardPageUpdateButtons
    {
        private WizardData.WizardData data;
        private LibraryImporter.IMPORT_MODE importMode;

        /// <summary>
        /// Creates the page for wizardData, an ImportBaseFileWizardData, importing in importMode.
        /// </summary>
        public ImportMassLynxLibraryPage(WizardData.WizardData wizardData, LibraryImporter.IMPORT_MODE importMode)
        {
            Data = wizardData;
            this.importMode = importMode;
            InitializeComponent();
            libraryFileName.Text = (Data as ImportBaseFileWizardData).ImportFileName;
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
            get { return ResourceMgr.GetString("ImportMassLynxLibrary_WhereAreWe"); }
        }

        /// <summary>
        /// What the user is asked to do.
        /// </summary>
        public string PageInstruction
        {
            get { return ResourceMgr.GetString("ImportLibrary_Instructions"); }
        }

        /// <summary>
        /// The help topic of the page.
        /// </summary>
        public string PageHelpTopic
        {
            get { return "Importing_compounds_from_a_spectral_library.htm"; }
        }

        /// <summary>
        /// The page's content, detached so the wizard host can show it.
        /// </summary>
        public UIElement PageUI
        {
            get
            {
                RemoveLogicalChild(importLibraryPage);
                return importLibraryPage;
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
        /// Forward needs an existing file.
        /// </summary>
        public bool EnableForwardButton
        {
            get { return File.Exists((Data as ImportBaseFileWizardData).ImportFileName); }
        }

        /// <summary>
        /// The compound preferences, then, when ions are imported, the ion preferences.
        /// </summary>
        public IWizardPage ForwardPage()
        {
            return new ImportPreferencesCompounds(Data, importMode == LibraryImporter.IMPORT_MODE.IM_TRACE);
        }

        /// <summary>
        /// The cancel button's text.
        /// </summary>
        public string CancelButtonText
        {
            get { return ResourceMgr.GetString("StringCMDBPage_CancelText"); }
        }

        /// <summary>
        /// Raised when the file changes, so the wizard updates its buttons.
        /// </summary>
        public event UpdateButtonsEventHandler UpdateButtonsDelegate;

        /// <summary>
        /// The file types the browse dialog offers.
        /// </summary>
        protected virtual string FileTypesFilter
        {
            get { return ResourceMgr.GetString("ImportMassLynxLibrary_FileTypesFilter"); }
        }

        private void FileNameChanged(object sender, TextChangedEventArgs e)
        {
            (Data as ImportBaseFileWizardData).ImportFileName = libraryFileName.Text.Trim();
            if (UpdateButtonsDelegate != null)
            {
                UpdateButtonsDelegate(this);
            }
        }

        private void BrowseClick(object sender, RoutedEventArgs e)
        {
            string file = MassLynxBrowse.BrowseOpenFileDialog(libraryFileName.Text.Trim(), ResourceMgr.GetString("ImportLibrary_labelName"), FileTypesFilter);
            if (file != null)
            {
                libraryFileName.Text = file;
            }
        }
    }
}
