/*
 * Wizard page that offers two ways on: pick an existing chromatographic method from the database,
 * or create a new one. Each button builds the next page with the shared wizard data and passes it
 * to GoForwardDelegate. The forward button is always disabled and ForwardPage returns null, so the
 * only way on is one of the two buttons.
 */
using System.Windows;
using System.Windows.Controls;
using CMDB.WizardFramework;
using CMDB.Controls;
using CompoundDatabaseClassLibrary;
using CompoundDatabaseClassLibrary.Datasets;
using CMDB.Resources;

namespace CMDB.ModifyAnalysis
{
    /// <summary>
    /// Interaction logic for SelectExistingMethodPage.xaml
    /// </summary>
    public partial class SelectExistingMethodPage : Page, IWizardPage, IWizardPageGoForward
    {
        private WizardData.WizardData data;  

        public SelectExistingMethodPage(WizardData.WizardData wizardData)
        {
            // Data is assigned before InitializeComponent. MethodDetails is reset to an empty row
            // only when Data is not null, and the 'as' cast expects ModifyAnalysisWizardData.
            this.Data = wizardData;

            InitializeComponent();

            if (this.Data != null)
            {
                (Data as WizardData.ModifyAnalysisWizardData).MethodDetails = new MethodsDataRow();
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.SetButtonStates();
        }

        private void SetButtonStates()
        {
        }

        #region IWizardPage Members

        public WizardData.WizardData Data
        {
            get { return data; }
            set { data = value; }
        }

        public string PageTitle
        {
            get { return ResourceClassLibrary.ResourceMgr.GetString("StringPage38_WhereAreWe"); }
        }

        public string PageInstruction
        {
            get { return ResourceClassLibrary.ResourceMgr.GetString("StringPage38_Instructions"); }
        }

        public string PageHelpTopic
        {
            get { return @"Using_or_creating_a_chromatographic_method.htm"; }
        }

        public UIElement PageUI
        {
            get
            {
                this.RemoveLogicalChild(this.selectExistingMethodPage);

                return this.selectExistingMethodPage;
            }
        }

        public bool EnableBackButton
        {
            get { return true; }
        }

        public string ForwardButtonText
        {
            get { return ResourceClassLibrary.ResourceMgr.GetString("StringCMDBPage_NextText"); }
        }

        public bool EnableForwardButton
        {
            // Always false, so the standard Next button never advances; DatabaseClick and NewClick
            // navigate through GoForwardDelegate instead.
            get { return false; }
        }

        public IWizardPage ForwardPage()
        {
            return null;
        }

        public string CancelButtonText
        {
            get { return ResourceClassLibrary.ResourceMgr.GetString("StringCMDBPage_CancelText"); }
        }

        #endregion

        #region IWizardPageGoForward Members

        /// <summary>
        /// Raised by the two click handlers. If no handler is attached, the clicks do nothing.
        /// </summary>
        public event GoForwardEventHandler GoForwardDelegate;

        #endregion

        private void DatabaseClick(object sender, RoutedEventArgs e)
        {
            // page to choose from existing methods in the database
            SelectMethodPage nextPage = new SelectMethodPage(Data);

            if (GoForwardDelegate != null && nextPage != null)
            {
                GoForwardDelegate(nextPage);
            }
        }

        private void NewClick(object sender, RoutedEventArgs e)
        {
            // new method is going to be created from scratch
            (Data as WizardData.ModifyAnalysisWizardData).MethodDetails = new MethodsDataRow();

            CreateNewMethodPage nextPage = new CreateNewMethodPage(Data);

            if (GoForwardDelegate != null && nextPage != null)
            {
                GoForwardDelegate(nextPage);
            }
        }
    }
}
