namespace CMDB.UpdateRT
{
	using System;
	using System.ComponentModel;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Data;
	using MassLynxClassLibrary;
	using CMDB.Controls;
	using CMDB.WizardFramework;

	/// <summary>
	/// Interaction logic for SelectDataPage.xaml
	/// </summary>
	public partial class SelectDataPage : Page, IWizardPage, IWizardPageUpdateButtons, INotifyPropertyChanged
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

		public SelectDataPage ( WizardData.WizardData wizardData )
		{
			this.Data = wizardData;

			// Used when clicking browse and cancelling
			this.lastDataFilePath = this.DataFilePath;

			this.InitializeComponent();

			// Hook up the path changed delegate to update the buttons on each path change.
			BindingExpression bindingExp = dataFile.GetBindingExpression( TextBox.TextProperty );

			// Only the first validation rule is examined, and it is assumed to be a ValidPathRule;
			// any other type makes rule null.
			if ( bindingExp.ParentBinding.ValidationRules.Count > 0 )
			{
				ValidPathRule rule = bindingExp.ParentBinding.ValidationRules[0] as ValidPathRule;

				rule.DependenciesUpdater +=
					new DependentRule.UpdateDependenciesHandler( this.PathChanged );

				// Raw data is a folder, so the rule validates directories instead of files.
				rule.DirectoryOnly = true;
			}

			// Show last file or empty box.
			GlobalObjects.ReadOptionsFromRegistry();
			if ( !GlobalObjects.ShowLastFileSelection )
			{
				// Clearing the text pushes "" through the binding into RawFile, so the wizard's
				// previous selection is discarded too.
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
				return "Select Data File";
			}
		}


		public string PageInstruction
		{
			get
			{
				return "Select a data file containing the compounds to update:";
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
				this.RemoveLogicalChild( this.selectDataPage );

				return this.selectDataPage;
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
				// Every check must pass in order: validation rule, non-null, non-empty, existing
				// directory, then ".raw" anywhere in the path (case-insensitive). Each later check
				// runs only after the earlier ones succeed, so a null path never reaches Length.
				bool enable = true;

				BindingExpression bindingExp = dataFile.GetBindingExpression( TextBox.TextProperty );

				if ( bindingExp.ParentBinding.ValidationRules.Count > 0 )
				{
					ValidPathRule rule = bindingExp.ParentBinding.ValidationRules[0] as ValidPathRule;
					// This will force the result to be disabled and the batch path
					// will not be updated until the error is fixed.
					enable = ( rule.Result == ValidationResult.ValidResult ? true : false );
				}

				// Ensure raw file is valid.
				enable &= ( ( this.Data as WizardData.UpdateRTWizard ).RawFile == null ) ? false : true;

				if ( enable == true )
				{
					enable &= ( ( this.Data as WizardData.UpdateRTWizard ).RawFile.Length > 0 ) ? true : false;

					if ( enable == true )
					{
						enable &= System.IO.Directory.Exists( ( this.Data as WizardData.UpdateRTWizard ).RawFile ) ? true : false;

						if ( enable == true )
						{
							enable &= ( ( this.Data as WizardData.UpdateRTWizard ).RawFile.ToLower().Contains( ".raw" ) ) ? true : false;
						}
					}
				}

				return enable;
			}
		}


		public IWizardPage ForwardPage()
		{
			// If we are using a RAW file then we must check that we can read/extract the info from it.
			// A data file has already been selected.
			// Ensure RAW file can be read prior to continuing.
			UtilityClassLibrary.RawFileAccessor rawFileAccessor = new UtilityClassLibrary.RawFileAccessor();

			// Opens the raw data before moving on; returning null keeps the wizard on this page
			// after the error is shown.
			if ( !rawFileAccessor.LoadFile( ( this.data as WizardData.UpdateRTWizard ).RawFile ) )
			{
				string error = "Error: Unable to open file: [" + ( this.data as WizardData.UpdateRTWizard ).RawFile + "]";
				MessageWindow.ShowError( MessageWindow.MWType.MT_OK,
					"Invalid data file.", error );

				return null;
			}

			// Read the RAW file so the instrument type is correct.
			( this.data as WizardData.UpdateRTWizard ).ReadRawFile();

			return new AdjustRTsPage( this.Data );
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
				// Reads through to the shared wizard data, so this page and the wizard never hold
				// separate copies of the path.
				return ( this.Data as WizardData.UpdateRTWizard ).RawFile;
			}
			set
			{
				( this.Data as WizardData.UpdateRTWizard ).RawFile = value;
				this.NotifyPropertyChanged( "DataFilePath" );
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
			string currentProject = ProjectAccess.CurrentProject;

			// Depending on which gets changed, we want the previous
			// valid folder path to be the non-empty one regardless
			// of which the suer clicks first.
			string initialPath = !string.IsNullOrEmpty( this.DataFilePath ) ? this.DataFilePath : this.lastDataFilePath;

			string path = currentProject;

			string fpath = UserInterfaceLibrary.MassLynxBrowse.BrowseForRawFile( path, initialPath );

			// Cancel was not clicked
			if ( fpath != null )
			{
				this.DataFilePath = fpath;
			}
		}
		#endregion
	}
}
