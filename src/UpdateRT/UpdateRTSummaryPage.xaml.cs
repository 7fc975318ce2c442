/*
 * Builds the last page of the retention time update wizard, which lists every compound that was
 * given a new retention time and then saves the wizard's settings through WriteToRegistry. Back
 * and forward are both disabled and ForwardPage returns null, so the wizard ends here and the
 * cancel button is labelled as the way home. All of the work happens in the constructor, which
 * expects the wizard data to be an UpdateRTWizard.
 */
using System.Text;
using System.Windows.Controls;
using System.Windows;

using WizardData;
using CMDB.Controls;
using ResourceClassLibrary;
using CMDB.WizardFramework;
using Microsoft.Win32;


namespace CMDB.UpdateRT
{
	/// <summary>
	/// Interaction logic for UpdateRTSummaryPage.xaml
	/// </summary>
	public partial class UpdateRTSummaryPage : Page, IWizardPage
	{
        #region Data
        private WizardData.WizardData data;
        #endregion

        #region Public Properties
        public WizardData.WizardData Data
		{
			get { return data; }
            set { data = value; }
		}
		public string PageTitle
		{
					get { return "Summary";}
		}
		public string PageInstruction
		{
					get { return "Summary of retention time update actions performed";}
		}
		public string PageHelpTopic
		{
			get { return "Getting_started_with_Quanpedia.htm"; }
		}

		public System.Windows.UIElement PageUI
		{
			// Detaches updateSummaryPage from this page's logical tree before handing it to the
			// host, because a WPF element can have only one logical parent.
			get { this.RemoveLogicalChild(updateSummaryPage); return updateSummaryPage; }
		}

		public bool EnableBackButton
		{
			get { return false; }
		}
		public string ForwardButtonText
		{
			get { return ResourceMgr.GetString("StringCMDBPage_NextText"); }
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
			get { return ResourceMgr.GetString("StringCMDBPage_HomeText"); }
		}

		public string SummaryText
		{
			// Reads the shared CreateAnalysisWizardData object, not this page's Data.
			get { return ((SelectWizardData)GlobalObjects.CreateAnalysisWizardData).Summary; }
		}
		#endregion

		#region Constructor
		public UpdateRTSummaryPage(WizardData.WizardData wizardData)
		{
            Data = wizardData;
			this.InitializeComponent();
			UtilityClassLibrary.SummaryBuilder summaryTDO = new UtilityClassLibrary.SummaryBuilder();
			string summary = "";
			// Add an item for each compound in the list
			int numUpdated = 0;
			foreach (UpdateRTWizard.CompoundRTContext context in ((UpdateRTWizard)Data).CompoundRTs)
			{
				// A compound with a null or empty NewRT is skipped and not counted. For example,
				// with three compounds where one has NewRT "", the summary has two lines and the
				// count is 2.
				if (context.NewRT != null && context.NewRT.Length > 0)
				{
					summary += context.CompoundName + " had retention time modified from " + context.OldRT + " mins to " + context.NewRT +
						"mins (∆t = " + context.DeltaT + ")";
                    // Goes from QuantitationDetailsID to the quantitation row, then through its
                    // method ID to the method row, and appends the method name. Both branches end
                    // the line with a newline.
                    if (((UpdateRTWizard)wizardData).MatchingChromatography)
                    {
                        CompoundDatabaseClassLibrary.QuantitationDetailsDataRow qdrow = GlobalDatabase.QuanDS[context.QuantitationDetailsID];
                        CompoundDatabaseClassLibrary.MethodsDataRow mdrow = GlobalDatabase.Methods[qdrow.QuantitationDetails_MethodID];
                        summary += "(method: " + mdrow.Name + ")\n";
                    }
                    else
                    {
                        summary += "\n";
                    }
					numUpdated++;
				}
			}
			// The whole text becomes one item, headed by the count, for example "2 retention time
			// modifications were made...".
			summaryTDO.AddItem(summary, numUpdated.ToString() + " retention time modifications were made...");
			summaryView.SetSummary(summaryTDO);

            (wizardData as UpdateRTWizard).WriteToRegistry();
        }
		#endregion

	}
}
