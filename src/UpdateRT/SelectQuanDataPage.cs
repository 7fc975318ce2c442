namespace CMDB.UpdateRT
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.IO;
	using System.Threading;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Data;
	using System.Windows.Documents;

	using MassLynxClassLibrary;
	using CMDB.Controls;
	using CMDB.WizardFramework;
	using QuantifyClassLibrary;

	/// <summary>
	/// Interaction logic for SelectQuanDataPage.xaml
	/// </summary>
	public partial class SelectQuanDataPage : Page, IWizardPage, IWizardPageUpdateButtons, INotifyPropertyChanged, IWizardPageGoForwardProcess
	{
		#region Members

		public event PropertyChangedEventHandler PropertyChanged;

		private void NotifyPropertyChanged ( String info )
		{
			if ( this.UpdateButtonsDelegate != null )
			{
				this.UpdateButtonsDelegate( this );
			}
			if ( this.PropertyChanged != null )
			{
				this.PropertyChanged( this, new PropertyChangedEventArgs( info ) );
			}
		}


		public event UpdateButtonsEventHandler UpdateButtonsDelegate;


		private WizardData.WizardData data = null;
		#endregion

		#region Constructor

		public SelectQuanDataPage ( WizardData.WizardData wizardData )
		{
			this.Data = wizardData;

			// Used when clicking browse and cancelling
			this.lastDataFilePath = this.DataFilePath;

			this.InitializeComponent();

			// Hook up the path changed delegate to update the buttons on each path change.
			BindingExpression bindingExp = dataFile.GetBindingExpression( TextBox.TextProperty );

			if ( bindingExp.ParentBinding.ValidationRules.Count > 0 )
			{
				ValidPathRule rule = bindingExp.ParentBinding.ValidationRules[0] as ValidPathRule;

				rule.DependenciesUpdater +=
					new DependentRule.UpdateDependenciesHandler( this.PathChanged );
			}

			// Show last file or empty box.
			GlobalObjects.ReadOptionsFromRegistry();
			if ( !GlobalObjects.ShowLastFileSelection )
			{
				// Clearing the text writes "" into QuanFilePath through the binding.
				dataFile.Text = "";
			}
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
				return "Select TargetLynx Data File";
			}
		}


		public string PageInstruction
		{
			get
			{
				return "Select a TargetLynx data file containing the compounds to update.  "
					+ "Clicking next will import the data file and may take a few seconds.";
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
				this.RemoveLogicalChild( this.selectQuanDataPage );

				return this.selectQuanDataPage;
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
				// Passes only if the rule is valid and the path is non-null, non-empty and an
				// existing file containing ".qld" or ".xml" anywhere (case-insensitive). A folder
				// named "x.qld" would fail the File.Exists check.
				bool enable = true;

				BindingExpression bindingExp = dataFile.GetBindingExpression( TextBox.TextProperty );

				if ( bindingExp.ParentBinding.ValidationRules.Count > 0 )
				{
					ValidPathRule rule = bindingExp.ParentBinding.ValidationRules[0] as ValidPathRule;
					// This will force the result to be disabled and the batch path
					// will not be updated until the error is fixed.
					enable = ( rule.Result == ValidationResult.ValidResult ? true : false );
				}

				// Ensure the data file is valid.
				enable &= ( ( this.Data as WizardData.UpdateRTWizard ).QuanFilePath == null ) ? false : true;

				if ( enable == true )
				{
					enable &= ( ( this.Data as WizardData.UpdateRTWizard ).QuanFilePath.Length > 0 ) ? true : false;

					if ( enable == true )
					{
						// TargetLynx data files will always have an extension
						enable &= File.Exists( ( this.Data as WizardData.UpdateRTWizard ).QuanFilePath ) ? true : false;

						if ( enable == true )
						{
							// Accept either quan result file (.qld) or xml export files (.xml)
							enable &= ( ( this.Data as WizardData.UpdateRTWizard ).QuanFilePath.ToLower().Contains( ".qld" ) ||
								( this.Data as WizardData.UpdateRTWizard ).QuanFilePath.ToLower().Contains( ".xml" ) ) ? true : false;
						}
					}
				}

				return enable;
			}
		}


		public IWizardPage ForwardPage()
		{
			return new RTUpdateDetailsPage( this.Data );
		}


		public string CancelButtonText
		{
			get
			{
				return ResourceClassLibrary.ResourceMgr.GetString( "StringCMDBPage_CancelText" );
			}
		}
		#endregion

		#region View Properties

		private string lastDataFilePath = "";

		public string DataFilePath
		{
			get
			{
				return ( this.Data as WizardData.UpdateRTWizard ).QuanFilePath;
			}
			set
			{
				( this.Data as WizardData.UpdateRTWizard ).QuanFilePath = value;
				NotifyPropertyChanged( "DataFilePath" );
			}
		}
		#endregion

		#region Methods


		private void PathChanged ( CMDB.Controls.DependentRule callingRule, System.Windows.UIElement source )
		{
			if ( this.UpdateButtonsDelegate != null )
			{
				this.UpdateButtonsDelegate( this );
			}
		}


		private void BrowseClick ( object sender, RoutedEventArgs e )
		{
			string result = UserInterfaceLibrary.MassLynxBrowse.BrowseOpenFileDialog( null,
				"Select TargetLynx data file", "TargetLynx data (*.qld)|*.qld|xml files (*.xml)|*.xml" );

			// Cancel was not clicked
			if ( result != null )
			{
				this.DataFilePath = result;
			}
		}

		#endregion

		#region IWizardPageGoForwardProcess Interface Members

		public bool CanGoForward()
		{
			// The import runs on its own thread; ShowBusy is expected to block until HideBusy in
			// the worker's finally block, otherwise the count below would be read before the
			// import finishes.
			Thread thread = new Thread( new ParameterizedThreadStart( this.backgroundWorkerDoWork ) );

			thread.Start( this.Data as WizardData.UpdateRTWizard );

			Controls.BusyControl.ShowBusy();

			bool b = true;

			// Zero compounds, from an empty file or a failed import logged by the worker, keeps
			// the wizard on this page.
			if ( ( this.Data as WizardData.UpdateRTWizard ).QuanCompoundRTs.Count == 0 )
			{
				MessageWindow.ShowWarning( MessageWindow.MWType.MT_OK, "No compounds",
					"No compounds were found in the data file." );
				b = false;
			}
			return b;
		}


		/// <summary>
		/// Reads the retention times from the selected data file.
		/// </summary>
		/// <param name="data">The update wizard data</param>
		private void backgroundWorkerDoWork ( object data )
		{
			App.SetThreadCultureInfo( System.Threading.Thread.CurrentThread );

			WizardData.UpdateRTWizard wiz = data as WizardData.UpdateRTWizard;

			// Both collections are cleared first so a failed or empty import never leaves results
			// from a previously chosen file.
			wiz.QuanCompoundRTs.Clear();
			wiz.CompoundRTs.Clear();

			try
			{
				// Read compounds from the selected qld file
				// or xml file.

				if ( wiz.QuanFilePath.ToLower().Contains( ".qld" ) )
				{
					wiz.QuanCompoundRTs = QuanInterface.GetRTsFromQLD( wiz.QuanFilePath );
				}
				else if ( wiz.QuanFilePath.ToLower().Contains( ".xml" ) )
				{
					using ( StreamReader sr = new StreamReader( wiz.QuanFilePath ) )
					{
						string text = sr.ReadToEnd();

						wiz.QuanCompoundRTs = QuanInterface.GetRTsFromXML( text );
					}
				}

				// Now concentrate on those found in the quan. data.
				if ( wiz.QuanCompoundRTs.Count > 0 )
				{
					// The quan compound names are copied into a list that RTUpdater uses to pick
					// the database compounds to update.
					string[] keyArray = new string[wiz.QuanCompoundRTs.Count];
					wiz.QuanCompoundRTs.Keys.CopyTo( keyArray, 0 );
					List<string> keys = new List<string>( keyArray );

					// Find the list of compounds to update.
					RTUpdater.GenerateRTUpdatesList( wiz, keys );

					// Now add the RTs from the quan data.
					foreach ( WizardData.UpdateRTWizard.CompoundRTContext item in wiz.CompoundRTs )
					{
						// Looks up names trimmed and lower-cased, so QuanCompoundRTs keys must use
						// the same form; a compound without a matching key throws and is caught
						// and logged below.
						item.NewRT =
							wiz.QuanCompoundRTs[item.CompoundName.Trim().ToLower()].ToString( WizardData.UpdateRTWizard.CompoundRTContext.RTFormat );
					}
				}
			}
			catch ( Exception ex )
			{
				// A failure part way leaves no compounds, so the wizard does not go on with
				// some of them.
				wiz.QuanCompoundRTs.Clear();
				UtilityClassLibrary.Logger.LOGGER.HandleException( ex );
			}

			finally
			{
				// Runs on success or failure so the busy display is always released.
				CMDB.Controls.BusyControl.HideBusy();
			}
		}
		#endregion
	}
}
