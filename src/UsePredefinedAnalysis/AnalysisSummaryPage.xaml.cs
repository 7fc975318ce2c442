/*
 * Builds the last page of the predefined analysis wizard and shows the summary kept on the shared
 * CreateAnalysisWizardData object, cast to SelectWizardData. Back and forward are disabled and
 * ForwardPage returns null, so this page ends the wizard. Titles and button labels come from
 * ResourceMgr.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;

using WizardData;
using CMDB.Controls;
using ResourceClassLibrary;
using CMDB.WizardFramework;

namespace CMDB.UsePredefinedAnalysis
{
    /// <summary>
    /// Interaction logic for AnalysisSummaryPage.xaml
    /// </summary>
    public partial class AnalysisSummaryPage : Page, CMDB.WizardFramework.IWizardPage
    {
        #region IWizardPage Members

        private WizardData.WizardData data;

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

        public string PageTitle
        {
            get { return ResourceMgr.GetString("StringPage12_WhereAreWe"); }
        }

        public string PageInstruction
        {
            get { return ResourceMgr.GetString("StringPage12_Instructions"); }
        }

        public string PageHelpTopic
        {
            get { return "Getting_started_with_Quanpedia.htm"; }
        }

        public System.Windows.UIElement PageUI
        {
            // Detaches analysisSummaryPage from this page's logical tree so the wizard host can
            // parent it, since WPF allows only one logical parent.
            get { this.RemoveLogicalChild(analysisSummaryPage); return analysisSummaryPage; }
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

        public string SummaryText
        {
            // Reads the shared object again on every call, so it reflects later changes to the
            // summary.
            get { return ((SelectWizardData)GlobalObjects.CreateAnalysisWizardData).Summary; }
        }

        #endregion

        #region Constructor

        public AnalysisSummaryPage()
        {
            this.InitializeComponent();

            // The view gets the summary once, at construction time; later changes to the shared
            // summary do not reach summaryView unless it is set again.
            summaryView.Summary = ((SelectWizardData)GlobalObjects.CreateAnalysisWizardData).Summary;
        }

        #endregion
    }
}
