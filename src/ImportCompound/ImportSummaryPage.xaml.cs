/*
 * Final page of the import wizard that shows the summary text stored in the wizard data. Back and
 * forward are disabled, ForwardPage returns null, and the cancel button carries the Home text, so
 * leaving goes through cancel. When the page unloads it disposes the wizard data that the earlier
 * pages shared.
 */
using System.Windows;
using System.Windows.Controls;
using CMDB.WizardFramework;
using ResourceClassLibrary;
using WizardData;



namespace CMDB.ImportCompound
{
    public partial class ImportSummaryPage : Page, IWizardPage
    {
        public WizardData.WizardData Data { get; set; }

        #region PageInfo
        public string PageTitle
        {
            get { return ResourceMgr.GetString("StringPage53_WhereAreWe");  }
        }
        public string PageInstruction
        {
            get { return ResourceMgr.GetString("StringPage53_Instructions");  }
        }

        public string PageHelpTopic
        {
            get { return "Getting_started_with_Quanpedia.htm"; }
        }
        #endregion PageInfo

        /// <summary>
        /// Detaches the root element as a logical child so the wizard host can show it.
        /// </summary>
        public System.Windows.UIElement PageUI
        {
            get
            {
                RemoveLogicalChild(importSummaryPage);
                return importSummaryPage;
            }
        }

        #region BackButtonInfo

        public bool EnableBackButton
        {
            get { return false; }
        }

        #endregion BackButtonInfo

        #region ForWardButtonInfo

        public string ForwardButtonText
        {
            get { return ResourceMgr.GetString("StringCMDBPage_NextText"); }
        }

        public bool EnableForwardButton
        {
            get { return false; }
        }

        /// <summary>
        /// Null because this is the last page; the forward button is disabled as well.
        /// </summary>
        public IWizardPage ForwardPage()
        {       
            return null;
        }

        #endregion ForWardButtonInfo

        #region CancelButtonInfo
        public string CancelButtonText
        {
            get { return ResourceMgr.GetString("StringCMDBPage_HomeText"); }
        }
        #endregion CancelButtonInfo

        /// <summary>
        /// Read-only view of the summary; Data must be an ImportWizardData.
        /// </summary>
        public string SummaryText
        {
            get { return (Data as ImportWizardData).Summary; }
        }

        public string ReportFileName
        {
            get
            {
                return (Data as ImportWizardData).ReportFileName;
            }

            set
            {
                (Data as ImportWizardData).ReportFileName = value;
            }
        }

        public ImportSummaryPage(WizardData.WizardData wizardData)
        {
            Data = wizardData;

            InitializeComponent();
            // The summary is copied once at construction, so later changes to the wizard data's
            // Summary do not reach the control.
            importSummary.Summary = SummaryText;
        }

        /// <summary>
        /// Disposes the wizard data shared with the earlier pages, so it must not be used again
        /// after this page unloads.
        /// </summary>
        protected void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Data.Dispose();
        }

    }
}
