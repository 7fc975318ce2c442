/*
 * Presents the first page of the analysis wizard, with one button for each path: derive from
 * existing analyses, add a new analysis, modify one, or delete analyses. Each click handler builds
 * the next page and hands it to the wizard through GoForwardDelegate. The derive, add and modify
 * paths each wrap a fresh ModifyAnalysisWizardData carrying the chosen ModifyType. The wizard's
 * own forward button stays disabled and ForwardPage returns null, so the page is left only through
 * these buttons. On load the delete button is hidden.
 */
using System.Windows;
using System.Windows.Controls;
using CMDB.WizardFramework;
using ResourceClassLibrary;
using WizardData;

namespace CMDB.ModifyAnalysis
{
    public partial class SelectActionPage : Page, IWizardPage, IWizardPageGoForward
    {
        private WizardData.WizardData data;
        public event GoForwardEventHandler GoForwardDelegate;

        #region IWizardPage Interface

        // Wizard Data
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

        // Page Title that appears at the top right of the wizard dialog
        public string PageTitle
        {
            get
            {
                return ResourceMgr.GetString("StringPage30_WhereAreWe");
            }
        }

        // Page Instruction that appears below page title
        public string PageInstruction
        {
            get
            {
                return ResourceMgr.GetString("StringPage30_Instructions");
            }
        }

        // Help topic filename
        public string PageHelpTopic
        {
            get
            {
                return @"Creating_and_editing_an_analysis.htm";
            }
        }

        // WPF wizard page content
        public UIElement PageUI
        {
            // Detaches the content element from this page's logical tree before returning it,
            // because a WPF element can have only one logical parent and the wizard hosts it in
            // its own dialog.
            get
            {
                this.RemoveLogicalChild(selectActionPage);
                return selectActionPage;
            }
        }

        //Wizard Back Button
        public bool EnableBackButton
        {
            get
            {
                return true;
            }
        }

        // Forward Button
        public string ForwardButtonText
        {
            get
            {
                return ResourceMgr.GetString("StringCMDBPage_NextText");
            }
        }

        /// <summary>
        /// Kept false because moving on happens through the action buttons raising
        /// GoForwardDelegate, not through the wizard's forward button.
        /// </summary>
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
            get
            {
                return ResourceMgr.GetString("StringCMDBPage_CancelText");
            }
        }

        public SelectActionPage()
        {
            InitializeComponent();
        }

        #endregion

        #region Event Handlers

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            SetButtonStates();
        }

        /// <summary>
        /// Hidden rather than Collapsed, so the delete button keeps its layout space while it
        /// cannot be seen or clicked.
        /// </summary>
        private void SetButtonStates()
        {
            buttonDeleteAnalysis.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// DERIVE opens the analysis picker, which allows selecting several analyses in this mode.
        /// When no handler is attached to GoForwardDelegate, the click does nothing.
        /// </summary>
        private void ExistingAnalysisClick(object sender, RoutedEventArgs e)
        {
            IWizardPage page = new SelectAnalysisPage(new ModifyAnalysisWizardData(ModifyAnalysisWizardData.ModifyType.DERIVE));
            if (GoForwardDelegate != null)
            {
                GoForwardDelegate(page);
            }

        }

        /// <summary>
        /// ADD skips choosing an analysis and goes straight to picking an existing method.
        /// </summary>
        private void NewAnalysisClick(object sender, RoutedEventArgs e)
        {
            ModifyAnalysisWizardData data = new ModifyAnalysisWizardData(ModifyAnalysisWizardData.ModifyType.ADD);
            IWizardPage page = new SelectExistingMethodPage(data);
            if (GoForwardDelegate != null)
            {
                GoForwardDelegate(page);
            }
        }

        private void ModifyAnalysisClick(object sender, RoutedEventArgs e)
        {
            IWizardPage page = new SelectAnalysisPage(new ModifyAnalysisWizardData(ModifyAnalysisWizardData.ModifyType.MODIFY));
            if (GoForwardDelegate != null)
            {
                GoForwardDelegate(page);
            }
        }

        /// <summary>
        /// The delete path builds its page without wizard data, unlike the other three actions.
        /// </summary>
        private void DeleteAnalysesClick(object sender, RoutedEventArgs e)
        {
            IWizardPage page = new Delete.SelectAnalysesPage();
            if (GoForwardDelegate != null && page != null)
            {
                GoForwardDelegate(page);
            }
        }


        #endregion
    }
}
