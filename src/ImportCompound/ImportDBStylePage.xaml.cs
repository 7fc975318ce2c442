using System;
using System.Windows;
using System.Windows.Controls;

using CMDB.Controls;
using ResourceClassLibrary;
using CompoundDatabaseClassLibrary;
using CMDB.WizardFramework;
using ImporterClassLibrary;
using ImporterClassLibrary.Preferences;
using WizardData;

namespace CMDB.ImportCompound
{
	/// <summary>
	/// Summary description for ImportDBStylePage.xaml
	/// </summary>
    public partial class ImportDBStylePage :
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
        public string PageTitle { get { return ResourceMgr.GetString("StringPage51_WhereAreWe"); } }
        public string PageInstruction { get { return ResourceMgr.GetString("StringPage51_Instructions"); } }
        public string PageHelpTopic { get { return "Getting_started_with_Quanpedia.htm"; } }
        public UIElement PageUI
        {
            get
            {
                // remove the page from logical tree to make it an orphan that can be
                // put into disparate trees
                this.RemoveLogicalChild(importDBStylePage);

                return importDBStylePage;
            }
        }
        public bool EnableBackButton { get { return true; } }
        public string ForwardButtonText { get { return ResourceMgr.GetString("StringCMDBPage_NextText"); } }
        /// <summary>
        /// This page moves on only through its command buttons, which raise GoForwardDelegate, so
        /// the standard forward button stays disabled and ForwardPage has no target.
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
        public ImportDBStylePage(WizardData.WizardData wizardData)
        {
			// Data is set before InitializeComponent so anything the XAML binds to already sees
			// the wizard data.
			Data = wizardData;

			InitializeComponent();
        }

        private void UpdateClick(Object sender, RoutedEventArgs e)
        {
            // Existing compounds are updated from the other file; compounds it alone holds are
            // left out. The choice goes into the wizard's preferences, for this import alone.
            ((ImportWizardData)Data).ImportPrefsMgr.CompoundImportPrefs.NewItemImportMode = ImportPreferences.IMPORT_MODE_NEW_ITEM.IMPORT_MODE_NEW_IGNORE;
            ((ImportWizardData)Data).ImportPrefsMgr.CompoundImportPrefs.ExistingItemImportMode = ImportPreferences.IMPORT_MODE_EXISTING_ITEM.IMPORT_MODE_EXISTING_UPDATE;
            ImportDBNamePage page = new ImportDBNamePage() { Data = Data };

            // The page reference is never null after new, so only a missing subscriber prevents
            // navigation.
            if (this.GoForwardDelegate != null && page != null)
            {
                this.GoForwardDelegate(page);
            }
        }

        private void AppendClick(Object sender, RoutedEventArgs e)
        {
            // The compounds of the other file are added; those already here are left as they are.
            ((ImportWizardData)Data).ImportPrefsMgr.CompoundImportPrefs.NewItemImportMode = ImportPreferences.IMPORT_MODE_NEW_ITEM.IMPORT_MODE_NEW_ADD;
            ((ImportWizardData)Data).ImportPrefsMgr.CompoundImportPrefs.ExistingItemImportMode = ImportPreferences.IMPORT_MODE_EXISTING_ITEM.IMPORT_MODE_EXISTING_IGNORE;
            ImportDBNamePage page = new ImportDBNamePage() { Data = Data };

            if (this.GoForwardDelegate != null && page != null)
            {
                this.GoForwardDelegate(page);
            }
        }   
    }
}
