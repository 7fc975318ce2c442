using System.Windows;
using System.Windows.Controls;

using ResourceClassLibrary;
using WizardData;
using CMDB.WizardFramework;

namespace CMDB.ModifyCompound
{
	public partial class CompoundSummaryPage : Page, IWizardPage
	{
		#region Private Data
		
		private WizardData.WizardData data;
		
		#endregion
		#region Constructors & Destructors

		//--------------------------------------------------------------------------
		/// <summary>
		/// Take a data object as the argument.
		/// </summary>
		/// <param name="wizardData">The wizard data holding the summary.</param>
		//--------------------------------------------------------------------------
		public CompoundSummaryPage(WizardData.WizardData wizardData)
		{
			// Data must be set before InitializeComponent and the SummaryText read, because
			// SummaryText casts Data to ModifyCompoundWizardData on every get.
			Data = wizardData;
			this.InitializeComponent();
			// The summary is copied once at construction, so later changes to the wizard data's
			// Summary are not shown.
			compoundSummary.Summary = SummaryText;
		}

		#endregion
		#region Public Interface
		#region Properties

		//--------------------------------------------------------------------------
		/// <summary>
		/// A (hopefully) unique title. 
		/// </summary>
		//--------------------------------------------------------------------------
		public string PageTitle
		{
			get
			{
				return ResourceMgr.GetString("StringPage48_WhereAreWe");
			}
		}
		

		//--------------------------------------------------------------------------
		/// <summary>
		/// The instructions, or greeting, to be displayed for the page. This is
		/// used to set the PageInstruction element in the MasterLayout.
		/// </summary>
		//--------------------------------------------------------------------------
		public string PageInstruction
		{
			get
			{
				return ResourceMgr.GetString("StringPage48_Instructions");
			}
		}
		
		
		//--------------------------------------------------------------------------
		/// <summary>
		/// The help topic to be opened for the page.
		/// </summary>
		//--------------------------------------------------------------------------
		public string PageHelpTopic
		{
			get
			{
				return "Getting_started_with_Quanpedia.htm";
			}
		}
		
		
		//--------------------------------------------------------------------------
		/// <summary>
		/// The page UI element to be displayed for the page.	 
		/// </summary>
		//--------------------------------------------------------------------------
		public UIElement PageUI
		{
			get
			{
				// The grid is detached from this page first, since a WPF element can have only one
				// logical parent and the wizard hosts it in its own layout.
				this.RemoveLogicalChild(compoundSummaryPage);
				return compoundSummaryPage;
			}
		}


		//--------------------------------------------------------------------------
		/// <summary>
		/// Indicates whether the Back button will be enabled for this page.   
		/// </summary>
		//--------------------------------------------------------------------------
		public bool EnableBackButton
		{
			get
			{
				// Back stays disabled because the change has already been made when this summary
				// shows.
				return false;
			}
		}
		
		
		//--------------------------------------------------------------------------
		/// <summary>
		/// The text to be displayed on the Forward button.
		/// </summary>
		//--------------------------------------------------------------------------
		public string ForwardButtonText
		{
			get
			{
				return ResourceMgr.GetString("StringCMDBPage_NextText");
			}
		}
		

		//--------------------------------------------------------------------------
		/// <summary>
		/// Enables or disables the Forward button for this page. 
		/// </summary>
		//--------------------------------------------------------------------------
		public bool EnableForwardButton
		{
			get
			{
				// Forward is disabled and ForwardPage returns null, so this is the last page and
				// the Cancel (Home) button is the only way out.
				return false;
			}
		}
		

		//--------------------------------------------------------------------------
		/// <summary>
		/// Returns a reference to the next page to be displayed in the Wizard. 
		/// </summary>
		//--------------------------------------------------------------------------
		public IWizardPage ForwardPage()
		{return null;}


		//--------------------------------------------------------------------------
		/// <summary>
		/// The text to be displayed on the Cancel button.
		/// </summary>
		//--------------------------------------------------------------------------
		public string CancelButtonText
		{
			get
			{
				return ResourceMgr.GetString("StringCMDBPage_HomeText");
			}
		}


		public string SummaryText
		{
			get
			{
				// The "as" cast gives null for any other WizardData type, and reading Summary then
				// throws NullReferenceException; the page only works with
				// ModifyCompoundWizardData.
				return (Data as WizardData.ModifyCompoundWizardData).Summary;
          }
		}

		public WizardData.WizardData Data { get { return data; } set { data = value; } }
		
		
		#endregion
		#endregion

	}
}
