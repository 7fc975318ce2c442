/*
 * Lets the user pick how data is imported into the compound database, then moves the wizard on to
 * the page for that choice. Each route button's handler builds the next page and passes it to
 * GoForwardDelegate. Most handlers first replace the shared data field with a new wizard data
 * object of the kind that route needs. The container's Forward button is never used to leave this
 * page. When the page loads, SetButtonStates decides which route buttons are shown and which are
 * enabled. GetImportMode chooses the spreadsheet importer's mode from the database kind and
 * whether the entries have retention times.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using CMDB.Controls;
using ResourceClassLibrary;
using CompoundDatabaseClassLibrary;
using MassSpectrometerClassLibrary;
using CMDB.WizardFramework;
using ImporterClassLibrary;
using WizardData;
using CMDB.ImportCompound.MultipleFileImporters;
using InletClassLibrary;
using System.Text.RegularExpressions;

namespace CMDB.ImportCompound
{
	/// <summary>
	/// Summary description for ImportStyle.xaml
	/// </summary>
    public partial class ImportStylePage :
        Page,
        IWizardPage,
        IWizardPageGoForward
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
        public string PageTitle { get { return ResourceMgr.GetString("StringPage50_WhereAreWe"); } }
        public string PageInstruction { get { return ResourceMgr.GetString("StringPage50_Instructions"); } }
        public string PageHelpTopic { get { return "Importing_information_into_Quanpedia.htm"; } }
        public UIElement PageUI
        {
            get
            {
                // remove the page from logical tree to make it an orphan that can be
                // put into disparate trees
                this.RemoveLogicalChild(importStylePage);

                return importStylePage; 
            }
        }
        public bool EnableBackButton { get { return true; } }
        public string ForwardButtonText { get { return ResourceMgr.GetString("StringCMDBPage_NextText"); } }
        /// <summary>
        /// Forward stays disabled and ForwardPage returns null, so the only way to leave this page
        /// is a route button, whose handler raises GoForwardDelegate with the next page.
        /// </summary>
        public bool EnableForwardButton { get { return false; } }
        public IWizardPage ForwardPage() { return null; }
        public string CancelButtonText { get { return ResourceMgr.GetString("StringCMDBPage_CancelText"); } }

        //
        // a delegate the wizard container provides each page in order to be informed of
        // any go-forward events
        //
        public event GoForwardEventHandler GoForwardDelegate;



        //
        //GENERAL
        //
        public ImportStylePage()
        {
			InitializeComponent();
        }
		/// <summary>
		/// Button states are set here rather than in the constructor, so they match the instrument
		/// that is current when the page loads.
		/// </summary>
		protected void OnLoaded(Object sender, RoutedEventArgs args)
		{
			SetButtonStates();
		}

        private void SetButtonStates()
        {
            // Every call hides these three routes and shows the two spreadsheet routes; only the
            // enabled state below depends on the instrument.
            buttonImportTraceFromQuanOptimiseMSMethodFiles.Visibility = Visibility.Collapsed;
            buttonImportCompoundAndIonList.Visibility = Visibility.Collapsed;
            buttonImportCompoundOnlyList.Visibility = Visibility.Collapsed;
			buttonImportTraceFromSpreadSheetOrList.Visibility = Visibility.Visible;
			buttonImportCompoundOnlyFromSpreadSheetOrList.Visibility = Visibility.Visible;

            // Routes that read instrument method files need a known instrument model, so they are
            // disabled when the type is Unknown, and enabled again once it is known.
            if (MSGlobals.CurrentInstrument.InstrumentType == MS_Model.Unknown)
            {
                buttonCreateAnalysisFromMatchedMethodFiles.IsEnabled = false;
                buttonImportTraceFromMSMethodFiles.IsEnabled = false;
                buttonImportTraceFromQuanOptimiseDirectory.IsEnabled = false; 
            }
            else
            {
                buttonCreateAnalysisFromMatchedMethodFiles.IsEnabled = true;
                buttonImportTraceFromMSMethodFiles.IsEnabled = true;
                buttonImportTraceFromQuanOptimiseDirectory.IsEnabled = true;
            }
        }

        private void CreateAnalysisFromMatchedMethodFilesClick(Object sender, RoutedEventArgs e)
        {
            // Replacing the data field drops anything an earlier click built, so the next page
            // starts from data made for this route alone.
            data = new ImportMSAndQuanMethodsWizardData(true);
            ImportQuanAndMSMethodsStylePage page = new ImportQuanAndMSMethodsStylePage(data);
            if (GoForwardDelegate != null)
            {
                GoForwardDelegate(page);
            }
        }
		private void CreateAnalysisFromSpreadSheetOrListClick(Object sender, RoutedEventArgs e)
		{
			data = new ImportFileWizardData(true);
			// Entries on this route have retention times, so GetImportMode gets true; on an MRM
			// database this gives MRM_WITH_MULTI_INLET.
			ImportListNamePage page = new ImportListNamePage(data, GetImportMode(true));
			if (GoForwardDelegate != null)
			{
				GoForwardDelegate(page);
			}
		}

        private void ImportTraceFromMSMethodFilesClick(Object sender, RoutedEventArgs e)
        {
            // The file filter comes from the page that will list the files, so the data and that
            // page use the same pattern.
            data = new ImportMSMethodsWizardData(true, ImportMSMethodsStylePage.FILE_FILTER_EXP);
            ImportMSMethodsStylePage page = new ImportMSMethodsStylePage(data);

            //Need to subscribe to events
            if (GoForwardDelegate != null)
            {
                GoForwardDelegate(page);
            }
        }

        private void ImportTraceFromQuanOptimiseMSMethodFilesClick(Object sender, RoutedEventArgs e)
        {
            // The filter depends on OptionsMode, so it is looked up again on each click instead of
            // being stored.
            Regex filter = QuanOptimiseMultipleMSMethodsImporter.GetFileFilter(GlobalObjects.OptionsMode);
            data = new ImportQuanOptimiseFilesWizardData(true, filter);
            ImportMSMethodsStylePage page = new ImportMSMethodsStylePage(data);

            //Need to subscribe to events
            if (GoForwardDelegate != null)
            {
                GoForwardDelegate(page);
            }
        }

		private void ImportTraceFromQuanOptimiseDirectoryClick(Object sender, RoutedEventArgs e)
		{
			Regex filter = QuanOptimiseMultipleMSMethodsImporter.GetFileFilter(GlobalObjects.OptionsMode);
			data = new ImportQuanOptimiseDirectoryWizardData(true, filter);
            // This route takes the same QuanOptimise filter as the files route above, but opens a
            // different page that works on a directory.
            ImportQuanOptimiseMSMethodsPage page = new ImportQuanOptimiseMSMethodsPage(data);

			if (GoForwardDelegate != null)
			{
				GoForwardDelegate(page);
			}
		}

		private void ImportTraceFromSpreadSheetOrListClick(Object sender, RoutedEventArgs e)
        {
			data = new ImportFileWizardData(true);
			// Entries on this route have no retention times, so GetImportMode gets false; an MRM
			// database then gives MRM_WITH_SINGLE_INLET and a SIR database gives SIR_1INLET.
			ImportListNamePage page = new ImportListNamePage(data, GetImportMode(false));
            if (GoForwardDelegate != null)
            {
                GoForwardDelegate(page);
            }
        }

		private void ImportCompoundOnlyFromSpreadSheetOrListClick(Object sender, RoutedEventArgs e)
		{
			data = new ImportFileWizardData(false);
			// Compounds-only imports use the fixed COMPOUNDS mode, so GetImportMode and the
			// database kind play no part here.
			ImportListNamePage page = new ImportListNamePage(data, CompoundAndIonImporter.IMPORT_MODE.COMPOUNDS);
			if (GoForwardDelegate != null)
			{
				GoForwardDelegate(page);
			}
		}

        private void ImportCompoundAndIonListClick(Object sender, RoutedEventArgs e)
        {
            // This route and the next one build their pages without wizard data and leave the data
            // field unchanged.
            ImportCompoundAndIonDetailsPage page = new ImportCompoundAndIonDetailsPage();
            if (GoForwardDelegate != null)
            {
                GoForwardDelegate(page);
            }
        }

        private void ImportCompoundOnlyListClick(Object sender, RoutedEventArgs e)
        {
            ImportCompoundsOnlyPage page = new ImportCompoundsOnlyPage();
            if (GoForwardDelegate != null)
            {
                GoForwardDelegate(page);
            }
        }

        /// <summary>
        /// Determine the import mode to use based on the type of CMDB in use and
        /// whether the imported entries carry retention times.
        /// </summary>
        private CompoundAndIonImporter.IMPORT_MODE GetImportMode(Boolean hasRetentionTimes)
        {
			// The MRM test runs first, so a mode for which both IsMRM and IsSIR return true is
			// treated as MRM. A mode that is neither gets HORIZONTAL whatever the flag is.
			if (CompoundDatabase.IsMRM(GlobalObjects.OptionsMode))
			{
                if (hasRetentionTimes)
                {
                    return CompoundAndIonImporter.IMPORT_MODE.MRM_WITH_MULTI_INLET;
                }
                else
                {
                    return CompoundAndIonImporter.IMPORT_MODE.MRM_WITH_SINGLE_INLET;
                }
			}
			else if (CompoundDatabase.IsSIR(GlobalObjects.OptionsMode))
			{
                // Example: on a SIR database, true gives SIR_LC and false gives SIR_1INLET.
                if (hasRetentionTimes)
                {
                    return CompoundAndIonImporter.IMPORT_MODE.SIR_LC;
                }
                else
                {
                    return CompoundAndIonImporter.IMPORT_MODE.SIR_1INLET;
                }
			}
			else
			{
                return CompoundAndIonImporter.IMPORT_MODE.HORIZONTAL;
			}
        }
    }
}
