using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CMDB.ImportCompound;
using CMDB.WizardFramework;
using ResourceClassLibrary;
using WizardData;

namespace CMDB.ModifyAnalysis
{
    /// <summary>
    /// The analysis's name and information. Next writes the analysis.
    /// </summary>
    public partial class NameAnalysisPage : Page, IWizardPage, IWizardPageUpdateButtons, IWizardPageGoForwardProcess
    {
        private WizardData.WizardData data;

        /// <summary>
        /// Creates the page showing the analysis's name and information.
        /// </summary>
        public NameAnalysisPage(WizardData.WizardData wizardData)
        {
            Data = wizardData;
            InitializeComponent();
            analysisName.Text = ((ModifyAnalysisWizardData)Data).AnalysisName;
            analysisInfo.Text = ((ModifyAnalysisWizardData)Data).AnalysisInfo;
        }

        #region IWizardPage Members

        /// <summary>
        /// The analysis being created, derived or edited.
        /// </summary>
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

        /// <summary>
        /// The page's title.
        /// </summary>
        public string PageTitle
        {
            get { return ResourceMgr.GetString("NameAnalysis_WhereAreWe"); }
        }

        /// <summary>
        /// What the page asks for.
        /// </summary>
        public string PageInstruction
        {
            get { return ResourceMgr.GetString("NameAnalysis_Instructions"); }
        }

        /// <summary>
        /// The help topic of the page.
        /// </summary>
        public string PageHelpTopic
        {
            get { return "Creating_and_editing_an_analysis.htm"; }
        }

        /// <summary>
        /// The page's content, detached so the wizard can show it.
        /// </summary>
        public UIElement PageUI
        {
            get
            {
                RemoveLogicalChild(nameAnalysisPage);
                return nameAnalysisPage;
            }
        }

        /// <summary>
        /// Back returns to the ion export mode.
        /// </summary>
        public bool EnableBackButton
        {
            get { return true; }
        }

        /// <summary>
        /// The text of the forward button.
        /// </summary>
        public string ForwardButtonText
        {
            get { return ResourceMgr.GetString("StringCMDBPage_NextText"); }
        }

        /// <summary>
        /// Next is enabled once the analysis has a name.
        /// </summary>
        public bool EnableForwardButton
        {
            get { return analysisName.Text.Trim().Length > 0; }
        }

        /// <summary>
        /// The summary of what was written.
        /// </summary>
        public IWizardPage ForwardPage()
        {
            return new CreateAnalysisSummaryPage(Data);
        }

        /// <summary>
        /// The text of the cancel button.
        /// </summary>
        public string CancelButtonText
        {
            get { return ResourceMgr.GetString("StringCMDBPage_CancelText"); }
        }

        /// <summary>
        /// Raised when the name changes, so the wizard updates its buttons.
        /// </summary>
        public event UpdateButtonsEventHandler UpdateButtonsDelegate;

        #endregion

        /// <summary>
        /// Puts the name and information into the wizard data and writes the analysis; stays on
        /// the page when that fails.
        /// </summary>
        public bool CanGoForward()
        {
            ModifyAnalysisWizardData analysis = (ModifyAnalysisWizardData)Data;
            analysis.AnalysisNameChanged = analysis.AnalysisName != analysisName.Text.Trim();
            analysis.AnalysisInfoChanged = analysis.AnalysisInfo != analysisInfo.Text.Trim();
            analysis.AnalysisName = analysisName.Text.Trim();
            analysis.AnalysisInfo = analysisInfo.Text.Trim();

            bool result;
            string failure = ResourceMgr.GetString("NameAnalysis_SaveFailed");
            if (analysis.ModificationType == ModifyAnalysisWizardData.ModifyType.Import5PartMethod)
            {
                // The analysis is made by the import that the import wizard's data describes.
                ImportWizardProcessor processor = new ImportWizardProcessor(analysis.Parent);
                processor.StartProcess();
                result = processor.ImportSuccessful;
                failure = string.Join(Environment.NewLine, ((ImportWizardData)analysis.Parent).SummaryBuilder.Items.Select(item => item.Content));
            }
            else
            {
                using (AnalysisModifier modifier = new AnalysisModifier(analysis, GlobalDatabase.DB, GlobalObjects.OptionsMode))
                {
                    result = modifier.DoModify();
                }
            }
            if (!result)
            {
                MessageWindow.ShowError(MessageWindow.MWType.MT_OK, PageTitle, failure);
            }
            return result;
        }

        private void NameChanged(object sender, TextChangedEventArgs e)
        {
            if (UpdateButtonsDelegate != null)
            {
                UpdateButtonsDelegate(this);
            }
        }
    }
}
