/*
 * Wizard page offering compound-only imports from a spreadsheet or list, a MassLynx library or a
 * NIST library. As on the compound and ion details page, the Forward button is disabled and each
 * source button starts a fresh wizard data object, builds the next page and raises
 * GoForwardDelegate with it. Here every source uses a fixed COMPOUND import mode and no button
 * depends on the options mode.
 */
using System.Windows;
using CMDB.WizardFramework;
using WizardData;
using CMDB.ImportCompound;
using CMDB.ImportCompound.LibraryImporters;
using ImporterClassLibrary;

namespace CMDB.ImportCompound
{
    public partial class ImportCompoundsOnlyPage : System.Windows.Controls.Page, IWizardPage, IWizardPageGoForward
    {
        /// <summary>
        /// Overwritten by each source click, so the data reaching the next page is always newly
        /// created.
        /// </summary>
        private WizardData.WizardData data = null;
        public WizardData.WizardData Data
        {
            get { return data; }
            set { data = value; }
        }
        public string PageTitle
        {
            get { return (ResourceClassLibrary.ResourceMgr.GetString("StringPage62_WhereAreWe")); }
        }
        public string PageInstruction
        {
            get { return (ResourceClassLibrary.ResourceMgr.GetString("StringPage62_Instructions")); }
        }
        public string PageHelpTopic
        {
            get { return "Importing_information_into_Quanpedia.htm"; }
        }

        public System.Windows.UIElement PageUI
        {
            get
            {
                RemoveLogicalChild(importCompoundsOnlyPage);
                return importCompoundsOnlyPage;
            }
        }

        public bool EnableBackButton
        {
            get { return true; }
        }

        public event GoForwardEventHandler GoForwardDelegate;

        public string ForwardButtonText
        {
            get { return (ResourceClassLibrary.ResourceMgr.GetString("StringCMDBPage_NextText")); }
        }

        public bool EnableForwardButton
        {
            // Disabled because navigation goes through GoForwardDelegate when a source button is
            // clicked.
            get { return false; }
        }

        public IWizardPage ForwardPage()
        {
            return null;
        }

        public string CancelButtonText
        {

            get { return (ResourceClassLibrary.ResourceMgr.GetString("StringCMDBPage_CancelText")); }
        }

        public ImportCompoundsOnlyPage()
        {
            InitializeComponent();
        }
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
        }
        private void ImportCompoundOnlyFromSpreadSheetOrListClick(object sender, RoutedEventArgs e)
        {
            // Passes false to the wizard data, where the compound and ion details page passes
            // true.
            data = new ImportFileWizardData(false);
            // The import mode is always COMPOUND here, unlike the other page, which picks it from
            // the options mode.
            ImportListNamePage nextPage = new ImportListNamePage(data, CompoundAndIonImporter.IMPORT_MODE.COMPOUND);
            // Without a subscriber the next page is built but never shown.
            if (GoForwardDelegate != null)
            {
                GoForwardDelegate(nextPage);
            }
        }
        private void ImportCompoundOnlyFromMassLynxLibraryClick(object sender, RoutedEventArgs e)
        {
            data = new ImportMassLynxLibraryWizardData(false);
            // Library imports from this page use COMPOUND mode rather than the trace mode used on
            // the compound and ion details page.
            ImportMassLynxLibraryPage nextPage = new ImportMassLynxLibraryPage(data, LibraryImporter.IMPORT_MODE.COMPOUND);
            if (GoForwardDelegate != null)
            {
                GoForwardDelegate(nextPage);
            }
        }
        private void ImportCompoundOnlyFromNistLibraryClick(object sender, RoutedEventArgs e)
        {
            data = new ImportNistLibraryWizardData(false);
            ImportNistLibraryPage nextPage = new ImportNistLibraryPage(data, LibraryImporter.IMPORT_MODE.COMPOUND);
            if (GoForwardDelegate != null)
            {
                GoForwardDelegate(nextPage);
            }
        }
    }
}
