/*
 * Final wizard page of the delete flow. It shows a summary text through its Summary property,
 * which reads and writes the Summary of the deleteSummary element. Back and forward are both
 * disabled and ForwardPage returns null, leaving only the cancel button, which is labelled with
 * the home resource string.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;

using ResourceClassLibrary;

using WizardData;

using CMDB.WizardFramework;

namespace CMDB.Delete
{
    /// <summary>
    /// Interaction logic for DeleteSummaryPage.xaml
    /// </summary>
    public partial class DeleteSummaryPage : Page, IWizardPage
    {
        private WizardData.WizardData data = null;

        public WizardData.WizardData Data
        {
            get { return data; }
            set { data = value; }
        }

        public string PageTitle
        {
            get { return ResourceMgr.GetString("StringPage73_WhereAreWe"); }
        }

        public string PageInstruction
        {
            get { return ResourceMgr.GetString("StringPage73_Instructions"); }
        }

        public string PageHelpTopic
        {
            get { return "Getting_started_with_Quanpedia.htm"; }
        }

        /// <summary>
        /// Detaches the content element from this page's logical tree so the caller can give it
        /// another parent.
        /// </summary>
        public System.Windows.UIElement PageUI
        {
            get
            {
                this.RemoveLogicalChild(deleteSummaryPage);
                return deleteSummaryPage;
            }
        }

        public bool EnableBackButton
        {
            get { return false; }
        }

        public string ForwardButtonText
        {
            get { return ResourceMgr.GetString("StringCMDBPage_NextText"); }
        }

        public bool EnableForwardButton
        {
            get { return false; }
        }

        public IWizardPage ForwardPage()
        {
            return null;
        }

        public string CancelButtonText
        {
            get { return ResourceMgr.GetString("StringCMDBPage_HomeText"); }
        }

        /// <summary>
        /// Passes straight through to the deleteSummary element, so it works only after
        /// InitializeComponent has created that element.
        /// </summary>
        public string Summary
        {
            get 
            {
                return deleteSummary.Summary; 
            }
            set
            {
                deleteSummary.Summary = value;
            }
        }

        public DeleteSummaryPage()
        {
            InitializeComponent();
        }
    }

}
