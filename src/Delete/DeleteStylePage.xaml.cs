/*
 * Wizard page where the user chooses between deleting analyses and deleting compounds. The forward
 * button stays disabled and ForwardPage returns null, so the only way on is one of the two click
 * handlers. Each handler builds the matching selection page and passes it to the GoForwardEvent
 * subscribers.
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
    /// Interaction logic for DeleteStylePage.xaml
    /// </summary>
    public partial class DeleteStylePage : Page, IWizardPage, IWizardPageGoForward
    {
        private WizardData.WizardData data = null;

        public WizardData.WizardData Data
        {
            get { return data; }
            set { data = value; }
        }

        public string PageTitle
        {
            get { return ResourceMgr.GetString("StringPage70_WhereAreWe"); }
        }

        public string PageInstruction
        {
            get { return ResourceMgr.GetString("StringPage70_Instructions"); }
        }

        public string PageHelpTopic
        {
            get { return "Getting_started_with_Quanpedia.htm"; }
        }

        /// <summary>
        /// The content element is detached from this page's logical tree before it is returned. A
        /// WPF element can have only one logical parent, so this lets the caller place it in
        /// another one.
        /// </summary>
        public System.Windows.UIElement PageUI
        {
            get
            {
                this.RemoveLogicalChild(deleteStylePage);
                return deleteStylePage;
            }
        }

        public bool EnableBackButton
        {
            get { return true; }
        }

        public string ForwardButtonText
        {
            get { return "Next"; }
        }

        public bool EnableForwardButton
        {
            get
            {
                return false;
            }
        }

        public IWizardPage ForwardPage()
        {
            return null;
        }

        public string CancelButtonText
        {
            get { return ResourceMgr.GetString("StringCMDBPage_CancelText"); }
        }

        /// <summary>
        /// Backing delegate for the GoForwardDelegate event. The click handlers call it directly
        /// and do nothing when no one has subscribed.
        /// </summary>
        private GoForwardEventHandler GoForwardEvent;
        public event GoForwardEventHandler GoForwardDelegate
        {
            add { GoForwardEvent += value; }
            remove { GoForwardEvent -= value; }
        }

        public DeleteStylePage()
        {
            InitializeComponent();
        }

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            SetButtonStates();
        }

        void SetButtonStates()
        {

        }

        void AnalysesClick(object sender, RoutedEventArgs e)
        {
            IWizardPage page = new SelectAnalysesPage();
            if (GoForwardEvent != null && page != null)
            {
                GoForwardEvent(page);
            }
        }

        void CompoundsClick(object sender, RoutedEventArgs e)
        {
            IWizardPage page = new SelectCompoundsPage();
            if (GoForwardEvent != null && page != null)
            {
                GoForwardEvent(page);
            }
        }
    }
}
