/*
 * Final wizard page, which shows the text produced by the conversion run. On Loaded it wraps the
 * ConversionSummary from its ConversionSummaryWizardData in a SummaryBuilder and hands that to the
 * summary control. Back and forward are both disabled, so the user leaves through the cancel
 * button, labelled with the home text.
 */
using System.Windows;
using System.Windows.Controls;

namespace CMDB.ConvertConeVoltages
{
    /// <summary>
    /// Interaction logic for ConvertSummaryPage.xaml
    /// </summary>
    public partial class ConvertSummaryPage : Page, WizardFramework.IWizardPage
    {
        #region Class data

        private WizardData.WizardData data;

        #endregion

        #region Constructors

        public ConvertSummaryPage(WizardData.ConversionSummaryWizardData wizardData)
        {
            // InitializeComponent runs before Data is set here, unlike the other pages; this order
            // is harmless because Data is read only in OnLoaded.
            InitializeComponent();                     
            Data = wizardData;
        }

        #endregion

        #region IWizardPage Members

        public WizardData.WizardData Data
        {
            get { return data; }
            set { data = value; }
        }

        public string PageTitle
        {
            get { return ResourceClassLibrary.ResourceMgr.GetString("StringPage82_WhereAreWe"); }
        }

        public string PageInstruction
        {
            get { return ResourceClassLibrary.ResourceMgr.GetString("StringPage82_Instructions"); }
        }

        public string PageHelpTopic
        {
            get { return "Getting_started_with_Quanpedia.htm"; }
        }

        /// <summary>
        /// The database has already been written by now, so going back to the earlier pages is
        /// turned off.
        /// </summary>
        public bool EnableBackButton
        {
            get { return false; }
        }

        public string ForwardButtonText
        {
            get { return ResourceClassLibrary.ResourceMgr.GetString("StringCMDBPage_NextText"); }
        }

        public bool EnableForwardButton
        {
            get { return false; }
        }

        public WizardFramework.IWizardPage ForwardPage()
        {
            return null;
        }

        public string CancelButtonText
        {
            get { return ResourceClassLibrary.ResourceMgr.GetString("StringCMDBPage_HomeText"); }
        }

        public UIElement PageUI
        {
            get 
            {
                // Detaches the root element from this page's logical tree so the wizard host can
                // place it in its own.
                this.RemoveLogicalChild(convertSummaryPage);
                return convertSummaryPage;
            }
        }

        #endregion

        #region Event Handlers
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The whole conversion summary goes in as a single item.
            UtilityClassLibrary.SummaryBuilder builder = new UtilityClassLibrary.SummaryBuilder();
            // ConversionSummary is an empty string if the background conversion failed, as the
            // error it showed says.
            builder.AddItem((Data as WizardData.ConversionSummaryWizardData).ConversionSummary);
            convertSummary.SetSummary(builder);
        }

        #endregion
    }
}
