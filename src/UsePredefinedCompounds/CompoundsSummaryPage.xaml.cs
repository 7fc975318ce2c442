/*
 * Shows, as an end step of the compounds wizard, the summary held by
 * SelectCompoundsWizardData.SummaryBuilder, leaving the user only the button labelled with the
 * Home text.
 */
using System.Text;
using CMDB.WizardFramework;
using System.Windows.Controls;
using System.Windows;

namespace CMDB.UsePredefinedCompounds
{
    /// <summary>
    /// Interaction logic for CompoundsSummaryPage.xaml
    /// </summary>
    public partial class CompoundsSummaryPage : Page, IWizardPage
    {
        #region IWizardPage Members

        private WizardData.WizardData data;
        public WizardData.WizardData Data 
        { 
            get { return data; } 
            set { data = value; } 
        }
        
        public string PageTitle
        {
            get { return ResourceClassLibrary.ResourceMgr.GetString("StringPage22_WhereAreWe"); }
        }
      
        public string PageInstruction
        {
            get { return ResourceClassLibrary.ResourceMgr.GetString("StringPage22_Instructions"); }
        }

        public string PageHelpTopic
        {
            get { return "Getting_started_with_Quanpedia.htm"; }
        }

        public System.Windows.UIElement PageUI
        {
            get 
            {
                // Detached from this Page so the wizard host can give the element a new logical
                // parent.
                RemoveLogicalChild(compoundsSummaryPage);
                return compoundsSummaryPage; 
            }
        }

        public bool EnableBackButton
        {
            // Back and forward are both disabled and ForwardPage returns null, so the cancel
            // button, labelled Home, is the only way off this page.
            get { return false;}
        }

        public string ForwardButtonText
        {
            get
            {
                return ResourceClassLibrary.ResourceMgr.GetString("StringCMDBPage_NextText");
            }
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
            get { return ResourceClassLibrary.ResourceMgr.GetString("StringCMDBPage_HomeText"); }
        }
      
        #endregion
        
        public CompoundsSummaryPage(WizardData.WizardData wizardData)
        {
            InitializeComponent();
            Data = wizardData;
            // Assumes the wizard data is a SelectCompoundsWizardData; InitializeComponent has to
            // run first so that summaryView exists.
            summaryView.SetSummary((wizardData as WizardData.SelectCompoundsWizardData).SummaryBuilder);
        }
    }
}
