/*
 * Wizard page offering three sources for importing compound and ion details: a spreadsheet or
 * list, a MassLynx library and a NIST library. The page has no usable Forward button; each source
 * button instead creates fresh wizard data, builds the matching next page with an import mode and
 * raises GoForwardDelegate with it. In MRM mode the two library buttons are disabled when the page
 * loads, and the spreadsheet import mode depends on the current options mode.
 */
using System.Windows;
using CMDB.WizardFramework;
using WizardData;
using CMDB.ImportCompound.LibraryImporters;
using ImporterClassLibrary;
using CompoundDatabaseClassLibrary;

namespace CMDB.ImportCompound
{
    public partial class ImportCompoundAndIonDetailsPage : System.Windows.Controls.Page, IWizardPage, IWizardPageGoForward
    {
        /// <summary>
        /// Replaced by a new wizard data object on every source click, so anything set through Data
        /// beforehand is discarded.
        /// </summary>
        private WizardData.WizardData data = null;
        public WizardData.WizardData Data
        {
            get { return data; }
            set { data = value; }
        }
        public string PageTitle
        {
            get { return (ResourceClassLibrary.ResourceMgr.GetString("StringPage61_WhereAreWe")); }
        }
        public string PageInstruction
        {
            get { return (ResourceClassLibrary.ResourceMgr.GetString("StringPage61_Instructions")); }
        }
        public string PageHelpTopic
        {
            get { return "Importing_information_into_Quanpedia.htm"; }
        }

        public System.Windows.UIElement PageUI
        {
            get
            {
                RemoveLogicalChild(importCompoundAndIonDetailsPage);
                return importCompoundAndIonDetailsPage;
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
            // Forward stays disabled because moving on happens only through GoForwardDelegate from
            // the source buttons.
            get { return false; }
        }

        public IWizardPage ForwardPage()
        {
            // Never used for navigation here; the next page comes from the click handlers instead.
            return null;
        }


        public string CancelButtonText
        {
            get { return (ResourceClassLibrary.ResourceMgr.GetString("StringCMDBPage_CancelText")); }
        }

        public ImportCompoundAndIonDetailsPage()
        {
            InitializeComponent();
        }

        private void SetButtonStates()
        {
            // Checked once on load; in MRM mode only the spreadsheet or list import stays
            // available.
            if (CompoundDatabase.IsMRM(GlobalObjects.OptionsMode))
            {
                masslynxLibraryButton.IsEnabled = false;
                nistLibraryButton.IsEnabled = false;
            }
        }
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            SetButtonStates();
        }

        private void ImportTraceFromSpreadSheetOrListClick(object sender, RoutedEventArgs e)
        {
            // Passes true to the wizard data, where the compounds-only page passes false for the
            // same kind of import.
            data = new ImportFileWizardData(true);
            // Passing false means no retention times, so this yields MRM_COMPOUND in MRM mode,
            // SIR_COMPOUND in SIR mode and COMPOUND otherwise.
            ImportListNamePage nextPage = new ImportListNamePage(data, GetCompoundAndIonImporter_ImportMode(false));
            // With no subscriber the click builds the page but nothing navigates.
            if (GoForwardDelegate != null)
            {
                GoForwardDelegate(nextPage);
            }
        }
        private void ImportTraceFromMassLynxLibraryClick(object sender, RoutedEventArgs e)
        {
            data = new ImportMassLynxLibraryWizardData(true);
            ImportMassLynxLibraryPage nextPage = new ImportMassLynxLibraryPage(data, GetLibraryImporter_ImportMode());
            if (GoForwardDelegate != null)
            {
                GoForwardDelegate(nextPage);
            }
        }
        private void ImportTraceFromNistLibraryClick(object sender, RoutedEventArgs e)
        {
            data = new ImportNistLibraryWizardData(true);
            ImportNistLibraryPage nextPage = new ImportNistLibraryPage(data, GetLibraryImporter_ImportMode());
            if (GoForwardDelegate != null)
            {
                GoForwardDelegate(nextPage);
            }
        }
        private LibraryImporter.IMPORT_MODE GetLibraryImporter_ImportMode()
        {
            // Library imports from this page always use trace mode, whatever the options mode.
            return (LibraryImporter.IMPORT_MODE.IM_TRACE);
        }
        private CompoundAndIonImporter.IMPORT_MODE GetCompoundAndIonImporter_ImportMode(bool hasRetentionTimes)
        {
            // Worked case: MRM mode with retention times gives MRM_TRACE, without gives
            // MRM_COMPOUND; SIR mode maps the same way to SIR_TRACE or SIR_COMPOUND.
            if (CompoundDatabase.IsMRM(GlobalObjects.OptionsMode))
            {
                if (hasRetentionTimes)
                    return (CompoundAndIonImporter.IMPORT_MODE.MRM_TRACE);
                else
                    return(CompoundAndIonImporter.IMPORT_MODE.MRM_COMPOUND);
            }
            else if(CompoundDatabase.IsSIR(GlobalObjects.OptionsMode))
            {
                if (hasRetentionTimes)
                    return (CompoundAndIonImporter.IMPORT_MODE.SIR_TRACE);
                else
                    return(CompoundAndIonImporter.IMPORT_MODE.SIR_COMPOUND);
            }
            else //scanning and targeted quan both have the full db
                return(CompoundAndIonImporter.IMPORT_MODE.COMPOUND); //SCAN_TRACE is not supported for the CDAT database
        }
    }
}
