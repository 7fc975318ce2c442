using System;
using System.Windows;
using System.Windows.Controls;

using CMDB.Controls;
using ResourceClassLibrary;
using CompoundDatabaseClassLibrary;
using CMDB.WizardFramework;
using ImporterClassLibrary;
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
            // The new page is created without Data; its property accessors cast Data and will fail
            // until the container or caller assigns it.
            ImportDBNamePage page = new ImportDBNamePage();

            // The page reference is never null after new, so only a missing subscriber prevents
            // navigation.
            if (this.GoForwardDelegate != null && page != null)
            {
                this.GoForwardDelegate(page);
            }
        }

        private void AppendClick(Object sender, RoutedEventArgs e)
        {
            // Append currently builds the same page as Update, so both buttons lead to identical
            // behaviour.
            ImportDBNamePage page = new ImportDBNamePage();

            if (this.GoForwardDelegate != null && page != null)
            {
                this.GoForwardDelegate(page);
            }
        }   
    }
}
