/*
 * Shows the report built up by an ImportWizardProcessor and uses the forward button as Retry.
 * CanGoForward returns at once if the last import succeeded; otherwise it runs the processor again
 * and reloads the report so the retry's messages appear. ForwardPage moves on to the summary page
 * only after a successful import and returns null otherwise. The page disposes the processor when
 * it unloads.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using CMDB.WizardFramework;
using ResourceClassLibrary;
using WizardData;

namespace CMDB.ImportCompound
{
    public partial class ImportReportPage : Page, IWizardPage, IWizardPageUpdateButtons, INotifyPropertyChanged, IWizardPageGoForwardProcess
    {
        /// <summary>
        /// Owned by this page: disposed and set to null in OnUnloaded.
        /// </summary>
        private ImportWizardProcessor importWizProc;

        public ImportReportPage(WizardData.WizardData wizardData, ImportWizardProcessor importWizProc)
        {
            Data = wizardData;
            this.importWizProc = importWizProc;
            InitializeComponent();
            
            // The report is shown as soon as the page is built, from the summary already collected
            // in the wizard data.
            LoadReportToScreen();
        }

        protected override void OnInitialized(System.EventArgs args)
        {
        }

        protected void OnLoaded(object sender, RoutedEventArgs args)
        {
        }

        protected void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (importWizProc != null)
            {
                importWizProc.Dispose();
                importWizProc = null;
            }
        }

        /// <summary>
        /// Clears the control before loading the summary builder, so repeated calls after each
        /// retry replace the text instead of appending to it; always returns true.
        /// </summary>
        private bool LoadReportToScreen()
        {
            importReport.ClearSummary();
            importReport.SetSummary((Data as ImportWizardData).SummaryBuilder);

            return true;
        }

        /// <summary>
        /// When the previous run failed, StartProcess runs again and the report is refreshed before
        /// the result is read; ForwardPage applies the same ImportSuccessful test, so a failed
        /// retry also yields a null forward page.
        /// </summary>
        public bool CanGoForward()
        {
            if (importWizProc.ImportSuccessful)
            {
                return true;
            }
            importWizProc.StartProcess();
            LoadReportToScreen();
            if (importWizProc.ImportSuccessful)
            {
                return true;
            }
            return false;
        }


        public WizardData.WizardData Data { get; set; }

        #region PageInfo
        public string PageTitle
        {
            get { return ResourceMgr.GetString("StringPage78_WhereAreWe"); }
        }
        public string PageInstruction
        {
            get { return ResourceMgr.GetString("StringPage78_Instructions"); }
        }

        public string PageHelpTopic
        {
            get { return "Understanding_the_error_messages.htm"; }
        }
        #endregion PageInfo

        /// <summary>
        /// Detaches the root element as a logical child so the wizard host can display it; the same
        /// element is returned each time.
        /// </summary>
        public System.Windows.UIElement PageUI
        {
            get
            {
                RemoveLogicalChild(importReportPage);
                return importReportPage;
            }
        }

        #region BackButtonInfo

        public bool EnableBackButton
        {
            get { return true; }
        }

        #endregion BackButtonInfo

        #region ForWardButtonInfo

        public string ForwardButtonText
        {
            // The forward button is labelled Retry, because pressing it re-runs the import through
            // CanGoForward while the import has not succeeded.
            get { return ResourceMgr.GetString("StringCMDBPage_RetryText");  }
        }

        /// <summary>
        /// Always enabled so the user can retry a failed import.
        /// </summary>
        public bool EnableForwardButton
        {
            get { return true; }
        }

        public IWizardPage ForwardPage()
        {
            if (!importWizProc.ImportSuccessful)
            {
                return null;
            }
            return new ImportSummaryPage(Data);
        }

        #endregion ForWardButtonInfo

        #region CancelButtonInfo
        public string CancelButtonText
        {
            get { return ResourceMgr.GetString("StringCMDBPage_CancelText"); }
        }
        #endregion CancelButtonInfo

        private UpdateButtonsEventHandler _UpdateButtonsEvent;
        public event UpdateButtonsEventHandler UpdateButtonsDelegate
        {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add { _UpdateButtonsEvent += value; }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove { _UpdateButtonsEvent -= value; }
        }

        private PropertyChangedEventHandler _PropertyChangedEvent;
        public event PropertyChangedEventHandler PropertyChanged
        {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add { _PropertyChangedEvent += value; }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove { _PropertyChangedEvent -= value; }
        }

        /// <summary>
        /// Raises the button update and then PropertyChanged, skipping either event when nobody has
        /// subscribed.
        /// </summary>
        private void NotifyPropertyChanged(string info)
        {
            if (_UpdateButtonsEvent != null)
            {
                _UpdateButtonsEvent(this);
            }
            if (_PropertyChangedEvent != null)
            {
                _PropertyChangedEvent(this, new PropertyChangedEventArgs(info));
            }
        }

        public string SummaryText
        {
            set
            {
                (Data as ImportWizardData).Summary = value;
                NotifyPropertyChanged("SummaryText");
            }
        }

        /// <summary>
        /// Pass-through to the wizard data; Data must be an ImportWizardData.
        /// </summary>
        public string ReportFileName
        {
            get
            {
                return (Data as ImportWizardData).ReportFileName;
            }

            set
            {
                (Data as ImportWizardData).ReportFileName = value;
            }
        }
    }
}
