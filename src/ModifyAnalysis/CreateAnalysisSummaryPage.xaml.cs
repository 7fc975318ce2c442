using System.Windows;
using System.Windows.Controls;
using CMDB.WizardFramework;
using WizardData;
namespace CMDB.ModifyAnalysis
{
    /// <summary>
    /// A Page showing the summary of the analysis conditions
    /// </summary>
    public partial class CreateAnalysisSummaryPage : Page, IWizardPage
    {
        /// <summary>
        /// The data held through the context of the wizard is 
        /// accessed through this property which is set in the constructor
        /// </summary>
        private WizardData.WizardData data;
        public WizardData.WizardData Data
        {
            get { return data; }
            set { data = value; }
        }
        /// <summary>
        /// Text to use in the wizard frame super title area
        /// </summary>
        public string PageTitle
        {
            get { return ResourceClassLibrary.ResourceMgr.GetString("StringPage37_WhereAreWe"); }
        }
        /// <summary>
        /// Text to use at the top of the page
        /// </summary>
        public string PageInstruction
        {
            get { return ResourceClassLibrary.ResourceMgr.GetString("StringPage37_Instructions"); }
        }
        /// <summary>
        /// Name of the HTML help file to be be opened when the help button is pressed in the wizard
        /// </summary>
        public string PageHelpTopic
        {
            get { return "Getting_started_with_Quanpedia.htm"; }
        }
        /// <summary>
        /// The user interface component for this page
        /// </summary>
        public UIElement PageUI
        {
            get
            {
                // Remove the node from the logical tree because we reset this UI node's parent 
                // and WPF throws an exception if the node still exists in the logical tree 
                // when we set a new parent (we dont have a parent)
                RemoveLogicalChild(createAnalysisSummaryPage);
                // The same element is returned on every call, so the detach must happen each time
                // before the frame reparents it.
                return createAnalysisSummaryPage;
            }
        }
        /// <summary>
        /// Returns flag to indicate whether the Back Button can move onto the next page
        /// </summary>
        public bool EnableBackButton
        {
            // Back is disabled so the summary cannot return into pages whose changes are already
            // applied.
            get { return false; }
        }
        /// <summary>
        /// The user interface components button text to display telling the 
        /// user what operation will happen with the forward button click
        /// </summary>
        public string ForwardButtonText
        {
            get { return ResourceClassLibrary.ResourceMgr.GetString("StringCMDBPage_NextText"); }
        }
        /// <summary>
        /// Returns flag to indicate whether the forward button can move forward or whether the operation 
        /// represented by the button click is complete
        /// </summary>
        public bool EnableForwardButton
        {
            get
            {
                // This is the last page of the flow, so forward is always disabled and ForwardPage
                // returns null.
                bool enable = false;
                return enable;
            }
        }
        /// <summary>
        /// Returns an instance of the next page to be shown in the wizard frame
        /// </summary>
        public IWizardPage ForwardPage()
        {
            return null;
        }
        /// <summary>
        /// The user interface components button text to display telling the 
        /// user what operation will happen with the cancel/help button click
        /// </summary>
        public string CancelButtonText
        {
            get { return ResourceClassLibrary.ResourceMgr.GetString("StringCMDBPage_HomeText"); }
        }
        /// <summary>
        /// gets the text for the summary box in the wizard frame used to show what analysis conditions will be used to set up with this page
        /// </summary>
        public string SummaryText
        {
            // The cast yields null for any other WizardData type, so this throws unless the wizard
            // was started with ModifyAnalysisWizardData.
            get { return (Data as ModifyAnalysisWizardData).Summary; }
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="CreateAnalysisSummaryPage"/> class.
        /// </summary>
        /// <param name="wizardData">The wizard data.</param>
        public CreateAnalysisSummaryPage(WizardData.WizardData wizardData)
        {
            Data = wizardData;
            InitializeComponent();
            // Data must be assigned before this line, since SummaryText reads it;
            // InitializeComponent must run first so analysisSummary exists.
            analysisSummary.Summary = SummaryText;
        }
    }
}
