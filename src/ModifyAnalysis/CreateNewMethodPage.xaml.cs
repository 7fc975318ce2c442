using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using CompoundDatabaseClassLibrary;
using CMDB.Controls;
using CMDB.WizardFramework;
using InletClassLibrary;
using WizardData;
namespace CMDB.ModifyAnalysis
{
	/// <summary>
	/// A Page for setting the name, inlet method file, column and advice
	/// of a new or existing method
	/// </summary>
	public partial class CreateNewMethodPage : Page, IWizardPage, IWizardPageUpdateButtons, INotifyPropertyChanged, IWizardPageGoForwardProcess, IWizardPageGoBackProcess
	{
		public event PropertyChangedEventHandler PropertyChanged;

		private void NotifyPropertyChanged(String info)
		{
			if (updateButtonsDelegate != null)
			{
				updateButtonsDelegate(this);
			}
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(info));
			}
		}

		/// <summary>
		/// Returns flag to indicate whether the wizard can move to the next page
		/// </summary>
		public bool CanGoForward()
		{
			bool go = true;
			string errorMessage = "";

			// If its a discover analysis and we are keeping the method
			// then make sure the file still exists,
			// The change could happen when returning to its wizard page from a later wizard page.
			if ((Data as ModifyAnalysisWizardData).BlobChanged &&
				(Data as ModifyAnalysisWizardData).BlobPath.Length > 0 &&
				!File.Exists((Data as ModifyAnalysisWizardData).BlobPath))
			{
				errorMessage = "Method file does not exist";
				go = false;
			}

			if (go)
			{
				ModifyAnalysisWizardData wizard = (Data as ModifyAnalysisWizardData);
				foreach (DataRow row in GlobalDatabase.Methods.Dic.Values)
				{
					MethodsDataRow methodrow = row as MethodsDataRow;
					// Names are compared case-insensitively, so "Method1" and "method1" count as
					// duplicates.
					if (wizard.MethodDetails.Name.ToLower() == methodrow.Name.ToLower())
					{
						// When modifying, a match with the method's own row is allowed; any other
						// mode rejects every match, including the row it came from.
						if (wizard.ModificationType != ModifyAnalysisWizardData.ModifyType.Modify ||
							(wizard.ModificationType == ModifyAnalysisWizardData.ModifyType.Modify
							&& wizard.MethodDetails.MethodID != methodrow.MethodID))
						{
							errorMessage = ResourceClassLibrary.ResourceMgr.GetString("DuplicateMethod");
							go = false;
							break;
						}
					}
				}
			}
			if (!go)
			{
				MessageWindow.ShowError(MessageWindow.MWType.MT_OK, "Method", errorMessage);
			}
			return go;
		}

		/// <summary>
		/// Returns flag to indicate whether the wizard can move to the previous page
		/// </summary>
		public bool CanGoBack()
		{
			bool go = true;
			// Warn only when an existing method (MethodID above zero) was edited, or when any
			// method file was chosen; an unsaved new method with only text edits goes back
			// silently.
			if (((Data as ModifyAnalysisWizardData).MethodDetailsChanged &&
					(Data as ModifyAnalysisWizardData).MethodDetails.MethodID > 0) ||
				(Data as ModifyAnalysisWizardData).BlobChanged)
			{
				string msg = ResourceClassLibrary.ResourceMgr.GetString("WarningMessage_LoseChanges");
				string caption = ResourceClassLibrary.ResourceMgr.GetString("WarningCaption_LoseChanges");
				MessageWindow.MWResult result = MessageWindow.ShowWarning(MessageWindow.MWType.MT_YESNO, caption, msg);
				// Any result other than yes or no leaves go true, so the page still goes back.
				switch (result)
				{
					case MessageWindow.MWResult.MW_YES:
						go = true;
						break;
					case MessageWindow.MWResult.MW_NO:
						go = false;
						break;
				}
			}
			return go;
		}

		private UpdateButtonsEventHandler updateButtonsDelegate;
		/// <summary>
		/// Used to tell the wizard that this page needs the buttons updating
		/// </summary>
		public event UpdateButtonsEventHandler UpdateButtonsDelegate
		{
			add { updateButtonsDelegate += value; }
			remove { updateButtonsDelegate -= value; }
		}


		/// <summary>
		/// The data held through the context of the analysis wizard is 
		/// accessed through this property which is set in the constructor
		/// </summary>
		private WizardData.WizardData data;
		/// <summary>
		/// The wizard data
		/// </summary>
		public WizardData.WizardData Data
		{
			get { return data; }
			set { data = value; }
		}

		public string PageTitle
		{
            get
            {
                if ((Data as ModifyAnalysisWizardData).MethodDetails.MethodID <= 0)
                {
                    return ResourceClassLibrary.ResourceMgr.GetString("StringPage34_WhereAreWeNew");
                }
                else
                {
                    return ResourceClassLibrary.ResourceMgr.GetString("StringPage34_WhereAreWeModify");
                }
            }
		}

		public string PageInstruction
		{
			get { return ResourceClassLibrary.ResourceMgr.GetString("StringPage34_Instructions"); }
		}

		public string PageHelpTopic
		{
			get { return "Editing_the_chromatogram_method.htm"; }
		}

		public UIElement PageUI
		{
			get
			{
				RemoveLogicalChild(createNewMethodPage);
				return createNewMethodPage;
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
				return "Next";
			}
		}

		public bool EnableForwardButton
		{
			get { return Validate(); }
		}

		public IWizardPage ForwardPage()
		{
			return new ModifyColumnPage(Data);
		}

		public string CancelButtonText
		{
			get
			{
				return "Cancel";
			}
		}

		/// <summary>
		/// The name of the Method being created
		/// </summary>
		public string MethodName
		{
			get
			{
				if (Data == null)
				{
					return "";
				}
				return (Data as ModifyAnalysisWizardData).MethodDetails.Name;
			}
			set
			{
				if (Data == null)
				{
					return;
				}
				// Comparison ignores case, so changing only capitalisation is not stored or marked
				// as changed; the stored value is trimmed while the comparison is not.
				if ((Data as ModifyAnalysisWizardData).MethodDetails.Name.ToLower() != value.ToLower())
				{
					(Data as ModifyAnalysisWizardData).MethodDetails.Name = value.Trim();
					(Data as ModifyAnalysisWizardData).MethodDetailsChanged = true;
				}
				// Raised even when nothing changed, so the buttons are re-evaluated on every set.
				NotifyPropertyChanged("MethodName");
			}
		}

		/// <summary>
		/// The file path of the inlet method for the Method being created
		/// </summary>
		public string MethodPath
		{
			get
			{
				if (Data == null)
				{
					return "";
				}
				return (Data as ModifyAnalysisWizardData).BlobPath;

			}
			set
			{
				if (Data == null)
				{
					return;
				}
				// This comparison is case-sensitive and untrimmed, unlike MethodName, so a
				// case-only change marks the blob as changed.
				if (!(Data as ModifyAnalysisWizardData).BlobPath.Equals(value))
				{
					(Data as ModifyAnalysisWizardData).BlobPath = value.Trim();
					(Data as ModifyAnalysisWizardData).BlobChanged = true;
					// Set the method's summary - but only if the path is currently enabled
					// If the path is enabled the method must be new, we should already have a summary in the database
					// if the path is disabled as the path cannot be changed once stored in the database.
					if (methodPath.IsEnabled)
					{
						if (InletConfigured() && (Data as ModifyAnalysisWizardData).BlobPath.Length > 0)
						{
							methodSummary.Text = inletInfo.BuildSummary((Data as ModifyAnalysisWizardData).BlobPath, ResourceClassLibrary.ResourceMgr.StringResourceManager);
						}
						else
						{
							methodSummary.Text = "";
						}
					}
					else
					{
						methodSummary.Text = (Data as ModifyAnalysisWizardData).MethodDetails.Summary;
					}
				}
				NotifyPropertyChanged("MethodPath");
			}
		}

		/// <summary>
		/// The advice for this method
		/// </summary>
		public string MethodAdvice
		{
			get
			{
				if (Data == null)
				{
					return "";
				}
				return (Data as ModifyAnalysisWizardData).MethodDetails.Advice;
			}
			set
			{
				if (Data == null)
				{
					return;
				}
				if ((Data as ModifyAnalysisWizardData).MethodDetails.Advice != value)
				{
					(Data as ModifyAnalysisWizardData).MethodDetails.Advice = value;
					(Data as ModifyAnalysisWizardData).MethodDetailsChanged = true;
				}
				NotifyPropertyChanged("MethodAdvice");
			}
		}

		/// <summary>
		/// Watches ComboBox.Text rather than SelectedItem so typed column names that match no row
		/// are also picked up.
		/// </summary>
		private DependencyPropertyDescriptor SelectedItemChangedDescriptor = DependencyPropertyDescriptor.FromProperty(ComboBox.TextProperty, typeof(ComboBox));

		/// <summary>
		/// Set once a method file has been browsed for
		/// </summary>
		private bool edited;

		/// <summary>
		/// Set once the user has started typing in the path
		/// </summary>
		private bool pathValidationStarted;

		public CreateNewMethodPage(WizardData.WizardData wizardData)
		{
			Data = wizardData;
			InitializeComponent();
			if (Data != null)
			{
				// Get column info. from the database
				(Data as ModifyAnalysisWizardData).ColumnDS = new ColumnDataset(GlobalObjects.IsGCModeAvailable());
				(Data as ModifyAnalysisWizardData).ColumnDS.FillFromDB(GlobalDatabase.DB);
				methodColumn.DataContext = (Data as ModifyAnalysisWizardData).ColumnDS.Dic.Values;
				methodAdvice.Text = (Data as ModifyAnalysisWizardData).MethodDetails.Advice;
				methodSummary.Text = (Data as ModifyAnalysisWizardData).MethodDetails.Summary;

				// Only an existing method has stored blobs; SetDefaultBlob relies on BlobsDS
				// loaded here.
				if ((Data as ModifyAnalysisWizardData).MethodDetails.MethodID > 0)
				{
					// Get blob info. from the database
					(Data as ModifyAnalysisWizardData).BlobsDS = new MethodBlobsDataset((Data as ModifyAnalysisWizardData).MethodDetails.MethodID);
					(Data as ModifyAnalysisWizardData).BlobsDS.FillFromDB(GlobalDatabase.DB);
				}
				ColumnDataRow row;
				//ComboBox
				foreach (DataRow dataRow in (Data as ModifyAnalysisWizardData).ColumnDS.Dic.Values)
				{
					row = dataRow as ColumnDataRow;
					if (row.ColumnID == (Data as ModifyAnalysisWizardData).MethodDetails.ColumnID)
					{
						methodColumn.SelectedItem = row;
						break;
					}
				}

				//Get method file
				EnablePathValidation(false);
				methodPath.Text = "";
				if ((Data as ModifyAnalysisWizardData).MethodDetails.MethodID > 0)
				{
					SetDefaultBlob();
				}

				// A path box already disabled by SetDefaultBlob stays disabled; otherwise it is
				// enabled only when an inlet is configured.
				if (methodPath.IsEnabled)
				{
					methodPath.IsEnabled = InletConfigured();
				}
				pathLabel.RequiredField = InletConfigured();

				InitialiseMethodName();

				(Data as ModifyAnalysisWizardData).MethodDetailsChanged = false;

				// Add a change event to the path of the method, this is so we can react
				// when the validation rule detects a change
				BindingExpression expression = methodPath.GetBindingExpression(TextBox.TextProperty);
				if (expression.ParentBinding.ValidationRules.Count > 0)
				{
					ValidPathRule rule = (expression.ParentBinding.ValidationRules[0] as ValidPathRule);
					rule.DependenciesUpdater += PathChanged;
				}
				methodPath.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(methodPath_PreviewKeyDown);
				(Data as ModifyAnalysisWizardData).BlobChanged = false;
			}
		}

		void methodPath_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			// Validation starts on the first key press only, so a field the user never types into
			// is not shown as an error.
			if (!pathValidationStarted)
			{
				EnablePathValidation(true);
				pathValidationStarted = true;
			}
		}

		/// <summary>
		/// This method is called when the path has been changed by the dependancy rule.
		/// It will set the state of the Next button
		/// </summary>
		/// <param name="callingRule">The dependancy rule object making the call</param>
		/// <param name="source">The source object in the UI</param>
		private void PathChanged(DependentRule callingRule, UIElement source)
		{
			if (updateButtonsDelegate != null)
			{
				updateButtonsDelegate(this);
			}
		}

		/// <summary>
		/// A NEW method will have a name of "New Methodxxx" and this might not be descriptive enough,
		/// So generate a new method name.
		/// If the first attempt at generating a method name fails it will append a number to the name
        /// until the name is unique.
		/// We want to get the name as close to the old name as possible - so check the name to see if a valid name already exists
		/// so that when using import to create methods, for example, the names don't get mangled
		/// </summary>		
		private void InitialiseMethodName()
		{
			ModifyAnalysisWizardData wizard = (Data as ModifyAnalysisWizardData);
			methodName.Text = wizard.MethodDetails.Name;
			//If this for a new method (name "New Method")
			if (wizard.ModificationType != ModifyAnalysisWizardData.ModifyType.Modify && methodName.Text.Length > 0)
			{
				string name = (Data as ModifyAnalysisWizardData).MethodDetails.Name;
				// Examples: "Method3" gives index 5 and the base "Method"; "777" gives -1.
				int lastNonNumericChar = GetLastNonNumericCharacter(name);
				// See if the method name is already taken
				List<string> names = new List<string>(GlobalDatabase.Methods.Dic.Values.Count);

				//Get the names from the list of methods
				foreach (DataRow dataRow in GlobalDatabase.Methods.Dic.Values)
				{
					MethodsDataRow method = dataRow as MethodsDataRow;
					names.Add(method.Name.ToLower());
				}

				// If a non numeric character was found in a name already taken... e.g. Method3 -> Method
				if (lastNonNumericChar >= 0 && names.Contains(name.ToLower()))
				{
					string newMethodName = "";
				
					//If the name ends in digits, drop them
					if (lastNonNumericChar < (name.Length - 1))
					{
						newMethodName = name.Substring(0, (lastNonNumericChar + 1));
					}
					else//Name is simply text..
					{
						newMethodName = name;
					}
					// The unique name always ends in a number, e.g. "Method" becomes "Method1", or
					// "Method2" if "Method1" is taken.
					methodName.Text = GenerateUniqueName(names, newMethodName);
				}
				//If the name doesn't have any non numeric characters e.g. 777
				else if (-1 == lastNonNumericChar)
				{
					uint i = 1;
					string baseName = name;
					while (names.Contains(baseName))
					{
						baseName = Convert.ToString(i++);
					}
					methodName.Text = baseName;
				}
			}
		}

		/// <summary>
		/// This method appends the trailing number until the name is unique.
		/// </summary>
		/// <param name="methodNames"></param>
		/// <param name="methodBaseName"></param>
		/// <returns></returns>
		private string GenerateUniqueName(List<string> methodNames, string methodBaseName)
		{
			// The first candidate uses 1; because i is post-incremented, the loop retries 1 once
			// before moving on, so it is a wasted check, not a skipped number.
			uint i = 1;
			string baseName = methodBaseName + Convert.ToString(i);

			// names holds the database's names in lower case, so this check ignores case as the
			// duplicate check in CanGoForward does.
			while (methodNames.Contains(baseName.ToLower()))
			{
				baseName = methodBaseName + Convert.ToString(i++);
			}
			return baseName;
		}

		/// <summary>
		/// This method find the first non numeric character from the end of the string
		/// </summary>
		/// <param name="str"></param>
		/// <returns>Returns the index of this character, if the string has no 
		/// non numeric characters the return value is -1</returns>
		private int GetLastNonNumericCharacter(String str)
		{
			int index = -1;
			// Start from the end of the string
			for (int i = (str.Length - 1); i >= 0; i--)
			{
				char chr = str[i];
				if (!Char.IsDigit(chr))
				{
					index = i;
					break;
				}
			}
			return index;
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			editableComboEventHandler = new EventHandler(EditableComboChanged);
			SelectedItemChangedDescriptor.AddValueChanged(methodColumn, editableComboEventHandler);

			// Start timer to check inlet config and update UI if necessary (as user might switch inlet config)
			timer = new DispatcherTimer();
			timer.Interval = TimeSpan.FromSeconds(0.5);
			timer.Tick += new EventHandler(Timer_Tick);
			timer.Tag = this;
			timer.Start();

			// Run once with initialise true so the current column fills ColumnDetails without
			// marking the method as changed.
			ProcessEditableCombo(methodColumn, true);
		}

		private void OnUnloaded(object sender, RoutedEventArgs e)
		{
			SelectedItemChangedDescriptor.RemoveValueChanged(methodColumn, editableComboEventHandler);
			editableComboEventHandler = null;

			// Stop the timer
			timer.Stop();
			timer = null;
		}

		private void SetDefaultBlob()
		{
			if ((Data as ModifyAnalysisWizardData).BlobsDS.Dic.Count > 0)
			{
				StringBuilder builder = new StringBuilder();
				string format = "{0}.{1}, ";
				MethodBlobsDataRow blob = null;
				foreach (DataRow dataRow in (Data as ModifyAnalysisWizardData).BlobsDS.Dic.Values)
				{
					blob = dataRow as MethodBlobsDataRow;
					builder.AppendFormat(format, (Data as ModifyAnalysisWizardData).MethodDetails.Name, blob.Extension);
				}
				string blobPath = "Stored " + builder.ToString();
				// Each entry ends with ", ", so the last two characters are dropped: two blobs
				// give "Stored X.a, X.b".
				blobPath = blobPath.Remove(blobPath.Length - 2); //Remove last comma and space
				methodPath.Text = blobPath;
				// A stored method file cannot be replaced, so the box is locked and IsPathValid
				// treats it as valid.
				methodPath.IsEnabled = false;
				(Data as ModifyAnalysisWizardData).BlobChanged = false;
			}
		}

		/// <summary>
		/// Set the require flag on the rule to whatever is passed
		/// and set the result to always be valid, this ensures the file path can be left
		/// blank by forcing the result to valid  e.g. 
		/// you might only want to change the column, so really don't want to validate the file path if its going to be left unchanged
		/// </summary>
		/// <param name="enabled"></param>
		private void EnablePathValidation(bool enabled)
		{
			//Get binding expression for the updated property
			BindingExpression expression = methodPath.GetBindingExpression(TextBox.TextProperty);
			if (expression.ParentBinding.ValidationRules.Count > 0)
			{
				ValidPathRule methodValidator = (expression.ParentBinding.ValidationRules[0] as ValidPathRule);
				methodValidator.Enabled = enabled;
				// With no inlet the path is optional and no extension is enforced.
				methodValidator.CanBeEmpty = !InletConfigured();
				// If inlet configured then must specify correct type otherwise no
				if (InletConfigured())
				{
					methodValidator.Extensions = new List<string>(inletInfo.GetAllowedExtensions());
				}
				else
				{
					methodValidator.Extensions.Clear();
				}
				// Force valid if not validating
				if (!enabled)
				{
					// Forcing a valid result lets the page move on while validation is off, such
					// as when only the column is being changed.
					methodValidator.Result = ValidationResult.ValidResult;
				}
				// Pushing the text back through the binding re-runs the rule with the new
				// settings.
				expression.UpdateSource();
			}
		}

		private bool IsPathValid(bool canBeEmpty)
		{
			// Its valid if the path is not editable - this only happens in the Modify
			// mode, when the source blob is already in the database, it cannot be removed so the name
			// should be valid if this is the case
			if (!methodPath.IsEnabled)
			{
				return true;
			}

			bool valid = true;
			//Get binding expression for the updated property
			BindingExpression expression = methodPath.GetBindingExpression(TextBox.TextProperty);
			if (expression.ParentBinding.ValidationRules.Count > 0)
			{
				ValidPathRule methodValidator = (expression.ParentBinding.ValidationRules[0] as ValidPathRule);
				valid = (methodValidator.Result == ValidationResult.ValidResult);
			}
			//If the validation of the name was valid, check against regular data requirements
			if (valid && !canBeEmpty)
			{
				// An empty path passes the rule but fails here when a path is required.
				valid = methodPath.Text.Length > 0;
			}
			return valid;
		}

		/// <summary>
		/// Validate the method name and path and the column details.
		/// </summary>
		/// <returns></returns>
		private bool Validate()
		{
			bool val = true;
			val &= (Data as ModifyAnalysisWizardData).MethodDetails.Name.Length > 0;
			val &= (Data as ModifyAnalysisWizardData).ColumnDetails.Name.Length > 0;
			val &= IsPathValid(!InletConfigured());
			return val;
		}

		private static bool InletConfigured()
		{
			// The comparison ignores case; the inlet type is refreshed by the timer via
			// UpdateConfiguration.
			return !inletInfo.InletType.ToLower().Equals(InletInformation.NO_INLET.ToLower());
		}

		private EventHandler editableComboEventHandler;
		/// <summary>
		/// When the combo box selection changes...
		/// </summary>
		/// <param name="sender">Event source object</param>
		/// <param name="e">Event details</param>
		private void EditableComboChanged(object sender, EventArgs e)
		{
			ComboBox comboBox = sender as ComboBox;
			if (comboBox != null)
			{
				ProcessEditableCombo(comboBox, false);
			}
		}

		private void ProcessEditableCombo(ComboBox combo, bool initialise)
		{
			// No matching selection means a typed, new column: a fresh row with ColumnID -1 and
			// NewColumn set.
			if (combo.SelectedIndex < 0)
			{
				(Data as ModifyAnalysisWizardData).ColumnDetails = new ColumnDataRow();
				(Data as ModifyAnalysisWizardData).ColumnDetails.Name = combo.Text;
                (Data as ModifyAnalysisWizardData).ColumnDetails.ColumnID = -1;
				(Data as ModifyAnalysisWizardData).NewColumn = true;
			}
			else
			{
				ColumnDataRow columnRow = combo.SelectedItem as ColumnDataRow;
				if (columnRow != null)
				{
					(Data as ModifyAnalysisWizardData).ColumnDetails.Name = columnRow.Name;
					(Data as ModifyAnalysisWizardData).ColumnDetails.LengthID = columnRow.LengthID;
					(Data as ModifyAnalysisWizardData).ColumnDetails.Info = columnRow.Info;
					(Data as ModifyAnalysisWizardData).ColumnDetails.ParticleID = columnRow.ParticleID;
					(Data as ModifyAnalysisWizardData).ColumnDetails.PartNo = columnRow.PartNo;
					(Data as ModifyAnalysisWizardData).ColumnDetails.GC = columnRow.GC;

					(Data as ModifyAnalysisWizardData).ColumnDetails.ColumnID = columnRow.ColumnID;
					(Data as ModifyAnalysisWizardData).ColumnDetails.ChemistryID = columnRow.ChemistryID;
					(Data as ModifyAnalysisWizardData).ColumnDetails.DiameterID = columnRow.DiameterID;
					(Data as ModifyAnalysisWizardData).NewColumn = false;
				}
			}
			// Changes during loading or initial processing are not counted as user edits.
			if (createNewMethodPage.IsLoaded && !initialise)
			{
				(Data as ModifyAnalysisWizardData).MethodDetailsChanged = true;
			}
			if (updateButtonsDelegate != null)
			{
				updateButtonsDelegate(this);
			}
		}

		private void BrowseClick(System.Object sender, RoutedEventArgs e)
		{
			if (InletConfigured())
			{
				string msInstrFile = GetMSMethodFileName();
				string defaultPath = methodPath.Text;
				//If the typed file exists, set it as the folder
				if (methodPath.Text.Length > 0 && File.Exists(methodPath.Text))
				{
					defaultPath = methodPath.Text;
				}
				else if (msInstrFile.Length > 0 && File.Exists(msInstrFile))
				{
					defaultPath = msInstrFile;
				}
				string prj = MassLynxClassLibrary.ProjectAccess.CurrentProject;
				string fileName = UserInterfaceLibrary.MassLynxBrowse.BrowseForLCMethod(prj, defaultPath);
				// Null means the browse dialog was cancelled, and nothing changes.
				if (fileName != null)
				{
					methodPath.Text = fileName;
					(Data as ModifyAnalysisWizardData).MethodDetailsChanged = true;
					// Uses BlobPath, which the path binding updates from the text set just above.
					methodSummary.Text = inletInfo.BuildSummary((Data as ModifyAnalysisWizardData).BlobPath, ResourceClassLibrary.ResourceMgr.StringResourceManager);
					(Data as ModifyAnalysisWizardData).MethodDetails.Summary = methodSummary.Text;
					methodPath.IsEnabled = true;
					edited = true;
					EnablePathValidation(true);
				}
			}
			else
			{
				MessageWindow.ShowError(MessageWindow.MWType.MT_OK, "No Inlet Configured", "You must configure an inlet before selecting an inlet method file.");
			}
		}

		private string GetMSMethodFileName()
		{
			// Get the MS method file name from the parent import wizard (used with auto import)
			string filename = "";
			ModifyAnalysisWizardData modData = Data as ModifyAnalysisWizardData;
			if (modData != null)
			{
				if (modData.ModificationType == ModifyAnalysisWizardData.ModifyType.Import5PartMethod)
				{
					if (modData.Parent != null)
					{
						if (modData.Parent is ImportMSAndQuanMethodsWizardData)
						{
							filename = (modData.Parent as ImportMSAndQuanMethodsWizardData).MSMethodFileName;
						}
					}
				}
			}
			return filename;
		}

		private void Timer_Tick(object sender, EventArgs e)
		{
			CreateNewMethodPage page = (sender as DispatcherTimer).Tag as CreateNewMethodPage;
			if (page != null)
			{
				// Stop the timer while doing this
				timer.Stop();

				// Update the inlet config (might have changed the inlet type)
				inletInfo.UpdateConfiguration();

				// Enable UI if an inlet is configured
				bool configured = InletConfigured();
				page.pathLabel.RequiredField = configured;

				// Allow the method file to be specified if an inlet has been configured, unless
				// the method's stored files lock it and no method file has been browsed for
				methodPath.IsEnabled = (configured && (edited || (Data as ModifyAnalysisWizardData).MethodDetails.MethodID <= 0 || (Data as ModifyAnalysisWizardData).BlobsDS.Dic.Count == 0));

				// Start timer again
				timer.Start();
			}
		}

		private static InletInformation inletInfo = new InletInformation();

		private static System.Windows.Threading.DispatcherTimer timer = null;
	}
}
