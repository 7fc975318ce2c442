using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using CompoundDatabaseClassLibrary.Datasets;
using CMDB.Controls;
using CMDB.WizardFramework;
using WizardData;
using System.ComponentModel;

namespace CMDB.UpdateRT
{
    /// <summary>
    /// Bounds for the formula fields. MinM keeps the slope strictly positive (0.0001 or more),
    /// which matches the MValue &gt; 0 test in IsValid. C may take any float value.
    /// </summary>
    public class FormulaRangeValues
    {
        public float MaxM { get { return Single.MaxValue; } }
        public float MinM { get { return 0.0001f; } }
        public float MaxC { get { return Single.MaxValue; } }
        public float MinC { get { return Single.MinValue; } }
    }

	
	/// <summary>
	/// Interaction logic for FormulaPage.xaml
	/// </summary>
	public partial class FormulaPage : Page, IWizardPage, IWizardPageUpdateButtons, IWizardPreNavigate, INotifyPropertyChanged, IWizardPageGoForwardProcess
	{
        private const string PageRegistryKey = @"SOFTWARE\Velrevel\CompoundDatabase\FormulaPage";

        #region INotifyPropertyChanged Members

        private PropertyChangedEventHandler NotifyPropertyChangedHandler;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { lock (this) { NotifyPropertyChangedHandler += value; } }
            remove { lock (this) { NotifyPropertyChangedHandler -= value; } }
        }
        private void NotifyPropertyChanged(string info)
        {
            // Notify the wizard that page-specific settings have changed
            if (UpdateButtonsDelegate != null)
                UpdateButtonsDelegate(this);

            // Notify the interested rules that textbox values have changed
            if (NotifyPropertyChangedHandler != null)
                NotifyPropertyChangedHandler(this, new PropertyChangedEventArgs(info));
        }

        #endregion

        #region IWizardPage Members

		private WizardData.WizardData data;

		public WizardData.WizardData Data
		{
			get { return data; }
			set { data = value; }
		}

		public string PageTitle
		{
            get { return ResourceClassLibrary.ResourceMgr.GetString("Formula_WhereAreWe"); }
		}

		public string PageInstruction
		{
            get { return ResourceClassLibrary.ResourceMgr.GetString("Formula_Instructions"); }
		}

		public string PageHelpTopic
		{
			// The help file to be displayed when the help button is clicked on this page
			//  the string should be a file relative to the Help directory
			get { return "Setting_chromatographic_drift_formulas.htm"; }
		}

		/// <summary>
		/// Used to provide the "content" of the page - Just the UI which is
		///  supplied for display by the Wizard
		/// </summary>
		public UIElement PageUI
		{
			get
			{
				// Detaches the grid from this page so the wizard can parent it elsewhere. A WPF
				// element can have only one logical parent.
				RemoveLogicalChild(FormulaGrid);
				return FormulaGrid;
			}
		}
		public bool EnableBackButton
		{get { return true; }}
		public string ForwardButtonText
		{
            get { return "Next"; }
		}

		public bool EnableForwardButton
		{get { return IsValid(); }}

		#endregion

        /// <summary>
        /// Drives EnableForwardButton. M must be above zero and its field's first validation rule
        /// must report a valid result.
        /// </summary>
        public bool IsValid()
        {
            
            // The M setting should be greater than zero
            bool valid = MValue > 0;

            // M must also pass its validation rule
            if (valid)
            {
                BindingExpression be = this.mBox.GetBindingExpression(TextBox.TextProperty);
                if (be.ParentBinding.ValidationRules.Count > 0)
                {
                    // Assumes the first rule on the M binding is a DependentRule. The constructor
                    // relies on the same position.
                    DependentRule mRangeRule = (DependentRule)be.ParentBinding.ValidationRules[0];
                    valid = (mRangeRule.Result == ValidationResult.ValidResult);
                }
            }

            return valid;
        }

		public IWizardPage ForwardPage()
		{
			return new RTUpdateDetailsPage(this.Data);
		}

		// At the 'Go Forward' on this page we do the m X + c calculations
		//  but, if the resulting new RT for any compound is <= 0, we
		//  throw up a CONTINUE-CANCEL message, then, if the cancel is
		//  picked we simply reset the CompundRTs in the Data package
		//  to what it was prior to this page

		public bool CanGoForward()
		{
			// Save off the current compound RTs
			System.Collections.Generic.List<WizardData.UpdateRTWizard.CompoundRTContext> savedCompoundRTs = new System.Collections.Generic.List<WizardData.UpdateRTWizard.CompoundRTContext>();
			// Copies only the references to the current entries, so Cancel can put the previous
			// list back. The entries themselves are shared, not cloned.
			foreach (WizardData.UpdateRTWizard.CompoundRTContext crtx in ((WizardData.UpdateRTWizard)Data).CompoundRTs)
			{
                savedCompoundRTs.Add(crtx);
			}

			bool GoForward = true;

			// Run the new values through the m X + c
			((WizardData.UpdateRTWizard)Data).CompoundRTs.Clear();
            // Rebuilds the list from scratch before the formula runs. Without the Clear above,
            // entries would be added twice.
            RTUpdater.GenerateRTUpdatesList((WizardData.UpdateRTWizard)Data, null);
            // Worked example: new RT = m * X + c. With m = 1.05 and c = -0.2, an RT of 3.0 becomes
            // 2.95.
            RTUpdater.ApplyMXPlusC((WizardData.UpdateRTWizard)Data, this.MValue, this.CValue);

			// Examine the resulting list and see if any compound RTs are <= 0
			//  if so throw the warning message
			foreach (WizardData.UpdateRTWizard.CompoundRTContext crtx in ((WizardData.UpdateRTWizard)Data).CompoundRTs)
			{
				// Entries with no new RT, or an empty one, are skipped.
				if (crtx.NewRT != null)
				{
					if (crtx.NewRT.Length > 0)
					{
						try
						{
							// Values that can't be parsed are passed over silently by the catch
							// below.
							float newRT = Single.Parse(crtx.NewRT);
							if (newRT <= 0.0f)
							{
								MessageWindow.MWResult result = MessageWindow.ShowWarning(MessageWindow.MWType.MT_OKCANCEL, 
                                                                                          "Invalid Retention Time", "One or more of the new retention times will be\nless than or equal to zero.\nDo you want to continue?");
								if (result != MessageWindow.MWResult.MW_OK)
								{
                                    // Hack - A return won't work here since we want to restore the saved
                                    //  compound list 
                                    ((WizardData.UpdateRTWizard)Data).CompoundRTs = savedCompoundRTs;
									// Restores the list saved before the formula ran, so this
									// page's results are discarded on Cancel.
									GoForward = false;
									break;
								}
								else
								{
									// Only one warning is shown, however many RTs are at or below
									// zero. OK accepts all of them.
									break;
								}
							}
						}
						catch(FormatException)
						{
						}
					}
				}
			}
			
			return GoForward;
		}

		public string CancelButtonText
		{
            get { return ResourceClassLibrary.ResourceMgr.GetString("StringCMDBPage_CancelText"); }
		}

		public float MValue
		{
			get
			{
				return ((WizardData.UpdateRTWizard)Data).MValue;
			}
			set
			{
				((WizardData.UpdateRTWizard)Data).MValue = value;
				NotifyPropertyChanged("MValue");
			}
		}

		public float CValue
		{
			get
			{
				return ((WizardData.UpdateRTWizard)Data).CValue;
			}
			set
			{
				((WizardData.UpdateRTWizard)Data).CValue = value;
				NotifyPropertyChanged("CValue");
			}
		}

		#region Constructors

		// Constructor
		public FormulaPage(WizardData.WizardData wizardData)
		{
			// Data must be set first. The defaults below and the bindings created by
			// InitializeComponent read and write through Data.
			this.Data = wizardData;

            ((WizardData.UpdateRTWizard)Data).MValue = WizardData.UpdateRTWizard.DefaultMValue;
            ((WizardData.UpdateRTWizard)Data).CValue = WizardData.UpdateRTWizard.DefaultCValue;
            
            InitializeComponent();

            // Set up the range validation rule to use the change event handler
            BindingExpression be = this.mBox.GetBindingExpression(TextBox.TextProperty);
            if (be != null)
            {
                if (be.ParentBinding.ValidationRules.Count > 0)
                {
                    DependentRule mRangeRule = (DependentRule)be.ParentBinding.ValidationRules[0];
                    // An empty M field counts as invalid rather than as zero.
                    mRangeRule.CanBeEmpty = false;

                    // Register the update delegate
                    mRangeRule.DependenciesUpdater += MChanged;
                }
            }
		}



		#endregion

        /// <summary>
        /// Property changed handler for the M field - notify the wizard infra
        /// </summary>
        /// <param name="callingRule"></param>
        private void MChanged(DependentRule callingRule, UIElement source)
        {
            // Only the button state is refreshed. No PropertyChanged is raised here.
            if (UpdateButtonsDelegate != null)
                UpdateButtonsDelegate(this);
        }

		#region Event Handlers and Methods

		protected void OnLoaded(System.Object sender, RoutedEventArgs args)
		{
		}
		#endregion

		#region IWizardPageUpdateButtons Members

		public event UpdateButtonsEventHandler UpdateButtonsDelegate;

		#endregion

		#region IWizardPreNavigate Members

		public void PreNavigate()
		{
		}

		#endregion

        #region Local Methods

        private void DropUpdate()
        {
            // Notify the wizard that page-specific settings have changed
            if (UpdateButtonsDelegate != null)
                UpdateButtonsDelegate(this);
        }
        #endregion
	}
}
