namespace CMDB.UpdateRT
{
	using System.Text;
	using System.Windows.Controls;

	using MassSpectrometerClassLibrary;
	using WizardFramework;
	using System.Windows;

	/// <summary>
	/// Interaction logic for SelectCompoundsPage.xaml
	/// </summary>
	public partial class SelectCompoundsPage : Page, IWizardPage, IWizardPageGoForward
	{
		#region Members

		private WizardData.WizardData data = null;

		#endregion

		#region Constructor

		public SelectCompoundsPage ( WizardData.WizardData wizardData )
		{
			this.Data = wizardData;

			this.InitializeComponent();
		}

		#endregion

		#region Properties

		public WizardData.WizardData Data
		{
			get
			{
				return this.data;
			}
			set
			{
				this.data = value;
			}
		}


		public string PageTitle
		{
			get
			{
				return ResourceClassLibrary.ResourceMgr.GetString( "RTSelectCompounds_WhereAreWe" );
			}
		}


		public string PageInstruction
		{
			get
			{
				return ResourceClassLibrary.ResourceMgr.GetString( "RTSelectCompounds_Instructions" );
			}
		}


		public string PageHelpTopic
		{
			get
			{
				return "Updating_retention_times_using_a_manual_edit.htm";
			}
		}


		public UIElement PageUI
		{
			get
			{
				this.RemoveLogicalChild( this.selectCompoundsPage );

				return this.selectCompoundsPage;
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
				return ResourceClassLibrary.ResourceMgr.GetString( "StringCMDBPage_NextText" );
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
				return ResourceClassLibrary.ResourceMgr.GetString( "StringCMDBPage_CancelText" );
			}
		}


		public event GoForwardEventHandler GoForwardDelegate;
		#endregion

		#region Methods

		/// <summary>
		/// Event handler fires when the page has been loaded
		/// </summary>
		protected void OnLoaded ( object sender, RoutedEventArgs args )
		{
			// If the instrument is LCT, the SelectDataPage is disabled.
			// Do not enable this until the instrument notes indicate that the LCT now offers the data selection page.
			if ( MSGlobals.CurrentInstrument.InstrumentType == InstrumentType.LCMalachite )
			{
				// The data-file route is blocked for this instrument type, which leaves "All
				// compounds" as the only choice.
				this.rawFileCompoundsButton.IsEnabled = false;
			}
		}


		/// <summary>
		/// Clears RawFile so AdjustRTsPage works on all compounds rather than a file left from an
		/// earlier pass.
		/// </summary>
		private void AllClick ( object sender, RoutedEventArgs e )
		{
			// In this case, there will be no data file.
			( this.Data as WizardData.UpdateRTWizard ).RawFile = null;


			AdjustRTsPage page = new AdjustRTsPage( this.Data );

			if ( this.GoForwardDelegate != null )
			{
				this.GoForwardDelegate( page );
			}
		}


		private void DataClick ( object sender, RoutedEventArgs e )
		{
			SelectDataPage page = new SelectDataPage( this.Data );

			if ( this.GoForwardDelegate != null )
			{
				this.GoForwardDelegate( page );
			}
		}

		#endregion
	}
}
