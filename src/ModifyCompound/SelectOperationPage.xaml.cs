/*
 * Branching page of the compound wizard. Next stays disabled and ForwardPage returns null, so the
 * operation buttons are the only way forward. Each click handler builds its target page and passes
 * it to GoForwardDelegate. New goes straight to CompoundInformationPage with
 * ModifyCompoundWizardData built from true, and Modify goes to SelectCompoundsPage with data built
 * from false; both also pass GlobalObjects.OptionsMode. Delete opens Delete.SelectCompoundsPage,
 * and OnLoaded hides the delete button.
 */
using System.Windows;
using System.Windows.Controls;
using CMDB.WizardFramework;
using ResourceClassLibrary;
using MassSpectrometerClassLibrary;
using WizardData;

namespace CMDB.ModifyCompound
{
    /// <summary>
    /// Interaction logic for SelectOperationPage.xaml
    /// </summary>
    public partial class SelectOperationPage : Page, IWizardPage, IWizardPageGoForward
    {
        /// <summary>
        /// Reachable only through the Data property; the constructor does not set it, and the click
        /// handlers build new wizard data instead of using it.
        /// </summary>
        private WizardData.WizardData data; 
        

        #region IWizardPage Members

        public WizardData.WizardData Data
        {
            get { return data; }
            set { data = value; }
        }

        public string PageTitle
        {
            get
            {
                return ResourceMgr.GetString("StringPage40_WhereAreWe");
            }
        }
        public string PageInstruction
        {
            get
            {
                return ResourceMgr.GetString("StringPage40_Instructions");
            }
        }

        public string PageHelpTopic
        {
            get
            {
                return "Adding_a_new_compound_to_the_database.htm";
            }
        }

        public UIElement PageUI
        {
            get
            {
                // Detaches the content from this Page's logical tree so it can be given a
                // different parent.
                this.RemoveLogicalChild(selectOperationPage);
                return this.selectOperationPage;
            }
        }

        public bool EnableBackButton
        {
            get
            {
                return true;
            }

        }

        public string ForwardButtonText
        {
            get { return ResourceMgr.GetString("StringCMDBPage_NextText"); }
        }

        public bool EnableForwardButton
        {
            get
            {

                //this page is used to determine which page to move to; thus move forward should never be possible from it.
                return false;
            }
        }

        /// <summary>
        /// Returns null because moving on from this page goes through GoForwardDelegate in the
        /// click handlers.
        /// </summary>
        public IWizardPage ForwardPage()
        {
            return null;
        }

        public string CancelButtonText
        {
            get { return ResourceMgr.GetString("StringCMDBPage_CancelText"); }
        }

        public event GoForwardEventHandler GoForwardDelegate;

        #endregion



        public SelectOperationPage()
        {
            InitializeComponent();
        }
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            SetButtonStates();
        }

        private void SetButtonStates()
        {
            //Temporarily disable this because it's not yet supported in the database
            buttonDeleteCompound.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// The new page is passed to any handler attached to GoForwardDelegate; with no handler
        /// attached, the click does nothing.
        /// </summary>
        private void NewClick(object sender, RoutedEventArgs e)
        {
            IWizardPage newPage = new CompoundInformationPage(new WizardData.ModifyCompoundWizardData(true, GlobalObjects.OptionsMode));
            if (GoForwardDelegate != null && newPage != null)
            {
                GoForwardDelegate(newPage);
            }
        }

        private void ModifyClick(object sender, RoutedEventArgs e)
        {
            // Modify needs a compound chosen first, so it goes through SelectCompoundsPage, which
            // later forwards the same data object to CompoundInformationPage.
            IWizardPage newPage = new SelectCompoundsPage(new WizardData.ModifyCompoundWizardData(false, GlobalObjects.OptionsMode));
            if (GoForwardDelegate != null && newPage != null)
            {
                GoForwardDelegate(newPage);
            }
        }

        private void DeleteClick(object sender, RoutedEventArgs e)
        {
            // This page is built without wizard data.
            IWizardPage newPage = new Delete.SelectCompoundsPage();
            if (GoForwardDelegate != null && newPage != null)
            {
                GoForwardDelegate(newPage);
            }
        }
    }
}
