/*
 * Wizard page that offers three ways to edit retention times. Each button sets the
 * UpdateRTWizard's EditingRTs flag and, through the GoForwardDelegate event, asks the host to move
 * to a new page built on the same wizard data. The forward button stays disabled and ForwardPage
 * returns null, so leaving this page forward happens only through those button handlers.
 */
using System.Text;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows;
using CMDB.WizardFramework;
using WizardData;

namespace CMDB.UpdateRT
{
    public partial class SelectActionPage : Page, IWizardPage, IWizardPageGoForward
    {
        private WizardData.WizardData data;
        public WizardData.WizardData Data
        {
            set
            {
                this.data = value;
            }
            get
            {
                return this.data;
            }
        }
        public string PageTitle
        {
            get
            {
                return ResourceClassLibrary.ResourceMgr.GetString("UpdateRTOption_WhereWeAre");
            }
        }
        public string PageInstruction
        {
            get
            {
                return ResourceClassLibrary.ResourceMgr.GetString("UpdateRTOption_Instructions");
            }
        }
        public string PageHelpTopic
        {
            get
            {
                return "Choosing_an_editing_type_for_retention_times.htm";
            }
        }
        public UIElement PageUI
        {
            get
            {
                // RemoveLogicalChild detaches selectActionPage from this page's logical tree
                // before returning it, because a WPF element can have only one logical parent and
                // the caller places it elsewhere.
                this.RemoveLogicalChild(selectActionPage);
                return this.selectActionPage;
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
            get
            {
                return ResourceClassLibrary.ResourceMgr.GetString("StringCMDBPage_NextText");
            }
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
            get
            {
                return ResourceClassLibrary.ResourceMgr.GetString("StringCMDBPage_CancelText");
            }
        }

        /// <summary>
        /// Backing delegate for GoForwardDelegate; it is null while nothing is subscribed, which
        /// every handler checks before raising it.
        /// </summary>
        private GoForwardEventHandler goforward;
        public event GoForwardEventHandler GoForwardDelegate
        {
            add
            {
                goforward += value;
            }
            remove
            {
                goforward -= value;
            }
        }

        /// <summary>
        /// Data is assigned before InitializeComponent, so it is already set once the XAML-built
        /// content exists.
        /// </summary>
        public SelectActionPage(WizardData.WizardData data)
        {
            this.Data = data;
            InitializeComponent();
        }

        private void UpdateRT(object sender, System.Windows.RoutedEventArgs e)
        {
            // Data must be an UpdateRTWizard; with any other type the as-cast yields null and
            // setting EditingRTs throws NullReferenceException.
            SelectCompoundsPage page = new SelectCompoundsPage(this.Data);
            (this.Data as UpdateRTWizard).EditingRTs = true;
            if (goforward != null)
            {
                goforward(page);
            }
        }

        private void AdjustRT(object sender, System.Windows.RoutedEventArgs e)
        {
            // Formula-based adjustment is the one choice that turns EditingRTs off.
            FormulaPage page = new FormulaPage(this.Data);
            (this.Data as UpdateRTWizard).EditingRTs = false;
            if (goforward != null)
            {
                goforward(page);
            }
        }

        private void UpdateFromDataRT(object sender, System.Windows.RoutedEventArgs e)
        {
            // Picking RTs from quantitation data also counts as direct editing, so EditingRTs is
            // turned on.
            SelectQuanDataPage page = new SelectQuanDataPage(this.Data);
            (this.Data as UpdateRTWizard).EditingRTs = true;
            if (goforward != null)
            {
                goforward(page);
            }
        }
    }
 }
