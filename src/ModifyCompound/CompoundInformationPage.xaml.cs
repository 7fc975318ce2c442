/*
 * Lets the user enter or edit a compound's name, CAS, formula, mass, structure, info and group
 * memberships as one page of a wizard, keeping every value in the shared ModifyCompoundWizardData
 * held in Data. Each text property setter trims its input, recomputes CompoundDetailsChanged
 * against the stored database row (or against emptiness for a new compound), then raises
 * UpdateButtons and PropertyChanged so the wizard re-reads its button state. Three group combo
 * boxes draw their options from one master list, and SetupGroupsLists rebuilds a box's options so
 * that a group chosen in one box is removed from the others. The free-text box for further groups
 * is kept free of names already chosen in boxes one to three. All group text is parsed by
 * SetGroupsFromString into Data.Groups, and CanGoForward and CanGoBack decide whether the wizard
 * may move on or back.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

using CMDB.WizardFramework;
using CMDB.Controls;

namespace CMDB.ModifyCompound
{
    /// <summary>
    /// Interaction logic for CompoundInformationPage.xaml
    /// </summary>
    public partial class CompoundInformationPage : Page, IWizardPage, IWizardPageUpdateButtons, System.ComponentModel.INotifyPropertyChanged, IWizardPageGoForwardProcess, IWizardPageGoBackProcess, IWizardPageMenu, IWizardPageShortcutKeys
    {
        #region Private Member Variables

        /// <summary>
        /// Shared wizard state; nearly every member casts it to ModifyCompoundWizardData without a
        /// check, and only the text property getters guard against another type.
        /// </summary>
        private WizardData.WizardData data = null;
        /// <summary>
        /// Subscribers set through UpdateButtonsDelegate; raised by NotifyPropertyChanged on every
        /// field change.
        /// </summary>
        private UpdateButtonsEventHandler UpdateButtons;
        private System.ComponentModel.PropertyChangedEventHandler PropChanged;

        #region PROPERTIES

        public WizardData.WizardData Data
        {
            set { data = value; }
            get { return data; }
        }

        public string PageTitle
        {
            get { return ResourceClassLibrary.ResourceMgr.GetString("StringPage42_WhereAreWe"); }
        }

        public string PageInstruction
        {
            // The localized instruction text is formatted with the forward button's caption as its
            // only argument.
            get { return String.Format(ResourceClassLibrary.ResourceMgr.GetString("StringPage42_Instructions"), ForwardButtonText); }
        }

        public string PageHelpTopic
        {
            get { return "Entering_compound_details.htm"; }
        }

        public UIElement PageUI
        {
            get
            {
                // The root element is detached from this page's logical tree before it is handed
                // out, so the wizard host can place it under its own parent; WPF does not let an
                // element have two logical parents.
                RemoveLogicalChild(compoundInformationPage);
                return compoundInformationPage;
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
                return ResourceClassLibrary.ResourceMgr.GetString("StringCMDBPage_NextText"); ;
            }
        }

        public bool EnableForwardButton
        {
            // Recomputed on each read, so the button reflects new input only after the wizard
            // re-reads it in response to UpdateButtons.
            get { return ValidInfo(); }
        }

        public IWizardPage ForwardPage()
        {

            // A new next page is built on every call, sharing the same Data instance.
            return new IonDetailsMRMPage(Data);
        }
        public string CancelButtonText
        {
            get
            {
                return ResourceClassLibrary.ResourceMgr.GetString("StringCMDBPage_CancelText"); ;
            }
        }

        object IWizardPageMenu.MenuItems
        {
            get
            {
                // The same resource array whose menu items the constructor retargets to this page.
                return Resources["MenuItems"];
            }
        }

        public System.Windows.Input.CommandBindingCollection KeyBindings
        {
            get
            {
                // A new collection is built on each read; Ctrl+G uses the keyboard handler, which
                // flips the checkbox before applying it.
                CommandBindingCollection KeyCommands = new CommandBindingCollection();
                KeyCommands.Add(new CommandBinding(AdditionalGroupsCommand, KeyboardAdditionalGroupsCommandExecuted, AdditionalGroupsCommandCanExecute));
                return KeyCommands;
            }
        }

        #endregion PROPERTIES
        #region EVENT HELPERS

        /// <summary>
        /// Custom accessors keep the handlers in private fields so that NotifyPropertyChanged can
        /// raise them directly.
        /// </summary>
        public event UpdateButtonsEventHandler UpdateButtonsDelegate
        {
            add
            {
                UpdateButtons += value;
            }
            remove
            {
                UpdateButtons -= value;
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropChanged += value;
            }
            remove
            {
                PropChanged -= value;
            }
        }


        #endregion EVENT HELPERS

        #endregion Private Member Variables

        /// <summary>
        /// Sends notification to PópertyChanged subscribers
        /// </summary>
        /// <param name="info">String describing the property that changed</param>
        private void NotifyPropertyChanged(String info)
        {
            // UpdateButtons fires before PropertyChanged, and does so for every property name, so
            // any field edit makes the wizard re-evaluate its buttons.
            if (UpdateButtons != null)
            {
                UpdateButtons(this);
            }

            if (PropChanged != null)
            {
                PropChanged(this, new System.ComponentModel.PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// Blocks forward movement when another compound already uses the same name, compared
        /// case-insensitively. For example, when editing compound 7 as "Caffeine", a database row 7
        /// named "caffeine" is allowed because it is the same compound, but row 9 named "CAFFEINE"
        /// blocks it. A new compound (CompoundID 0) is blocked by any name match.
        /// </summary>
        public bool CanGoForward()
        {
            bool result = true;

            foreach (CompoundDatabaseClassLibrary.CompoundDataRow compound in GlobalDatabase.Compound.Dic.Values)
            {
                if (compound.Name.ToLower() == ((WizardData.ModifyCompoundWizardData)Data).CompoundDetails.Name.ToLower())
                {
                    // Reduces to: the compound is new, or the matching row belongs to a different
                    // compound ID.
                    if (((WizardData.ModifyCompoundWizardData)Data).CompoundID == 0 ||
                        (((WizardData.ModifyCompoundWizardData)Data).CompoundID != 0 && ((WizardData.ModifyCompoundWizardData)Data).CompoundID != compound.CompoundID))
                    {
                        result = false;
                        break;
                    }
                }
            }

            // The error dialog is shown once after the scan, no matter how many rows matched.
            if (!result)
            {
                // IDS_COMPOUND_NAME_EXISTS_WARN="The compound '%s' already exists in the database. Please give this compound a different name." 
                MessageWindow.ShowError(MessageWindow.MWType.MT_OK, "Compound Details", ResourceClassLibrary.ResourceMgr.StringResourceManager.GetString("CompoundNameExistsWarning"));
            }
            return result;

        }

        /// <summary>
        /// Asks for confirmation only when CompoundDetailsChanged is set. Yes allows going back and
        /// No blocks it; any other dialog result leaves result true, so the page goes back.
        /// </summary>
        public bool CanGoBack()
        {
            //Ask user for confirmation before going back if they have modified the compound details on this page - 
            // they will lose them if they go back.
            bool result = true;

            if (((WizardData.ModifyCompoundWizardData)Data).CompoundDetailsChanged)
            {
                //IDS_INFOTEXT_MODIFIYCOMP_LOSE_CHANGES "It looks as if you were modifying a compound. Are you sure you want to lose these changes?";
                string messageText = ResourceClassLibrary.ResourceMgr.GetString("WarningMessage_LoseChanges");
                //IDS_INFOCAP_MODIFIYCOMP_LOSE_CHANGES "Warning: Changed Compound Details";
                string messageCaption = ResourceClassLibrary.ResourceMgr.GetString("WarningCaption_LoseChanges");


                MessageWindow.MWResult answer = MessageWindow.ShowWarning(MessageWindow.MWType.MT_YESNO, messageCaption, messageText);

                switch(answer)
                {
                    case MessageWindow.MWResult.MW_YES:
                        result = true;
                        break;
                    case MessageWindow.MWResult.MW_NO:
                        result = false;
                        break;
                    default:
                        break;

                }
            }
            return result;

        }

        public string CompoundName
        {
            get
            {
                // Returns an empty string while Data is not the modify-compound type. The setter
                // casts without this check, trims the value, and recomputes the changed flag
                // before notifying, so subscribers see the flag already current.
                if (!(Data is WizardData.ModifyCompoundWizardData))
                {
                    return "";
                }
                return ((WizardData.ModifyCompoundWizardData)Data).CompoundDetails.Name;
            }
            set
            {
                ((WizardData.ModifyCompoundWizardData)Data).CompoundDetails.Name = value.Trim();
                ValidateCompoundInformation();
                NotifyPropertyChanged("CompoundName");
            }
        }

        /// <summary>
        /// Same pattern as CompoundName. The CAS text box also carries the CASRule that ValidInfo
        /// consults.
        /// </summary>
        public string CAS
        {
            get
            {
                if (!(Data is WizardData.ModifyCompoundWizardData))
                {
                    return "";
                }
                return ((WizardData.ModifyCompoundWizardData)Data).CompoundDetails.CAS;
            }
            set
            {
                ((WizardData.ModifyCompoundWizardData)Data).CompoundDetails.CAS = value.Trim();
                ValidateCompoundInformation();
                NotifyPropertyChanged("CAS");
            }
        }

        public string Formula
        {
            get
            {
                if (!(Data is WizardData.ModifyCompoundWizardData))
                {
                    return "";
                }
                return ((WizardData.ModifyCompoundWizardData)Data).CompoundDetails.Formula;
            }
            set
            {
                ((WizardData.ModifyCompoundWizardData)Data).CompoundDetails.Formula = value.Trim();
                ValidateCompoundInformation();
                NotifyPropertyChanged("Formula");
            }
        }

        public string Mass
        {
            get
            {
                if (!(Data is WizardData.ModifyCompoundWizardData))
                {
                    return "";
                }
                return ((WizardData.ModifyCompoundWizardData)Data).CompoundDetails.Mass;
            }
            set
            {
                ((WizardData.ModifyCompoundWizardData)Data).CompoundDetails.Mass = value.Trim();
                ValidateCompoundInformation();
                NotifyPropertyChanged("Mass");
            }
        }

        public string Structure
        {
            get
            {
                if (!(Data is WizardData.ModifyCompoundWizardData))
                {
                    return "";
                }
                return ((WizardData.ModifyCompoundWizardData)Data).CompoundDetails.Structure;
            }
            set
            {
                ((WizardData.ModifyCompoundWizardData)Data).CompoundDetails.Structure = value.Trim();
                ValidateCompoundInformation();
                NotifyPropertyChanged("Structure");
            }
        }

        public string Info
        {
            get
            {
                if (!(Data is WizardData.ModifyCompoundWizardData))
                {
                    return "";
                }
                return ((WizardData.ModifyCompoundWizardData)Data).CompoundDetails.Info;
            }
            set
            {
                ((WizardData.ModifyCompoundWizardData)Data).CompoundDetails.Info = value.Trim();
                ValidateCompoundInformation();
                NotifyPropertyChanged("Info");
            }
        }

        /// <summary>
        /// The getter lists only the groups beyond the third entry in Data.Groups. The setter goes
        /// through ValidateAndSetGroupString, which strips names already chosen in boxes one to
        /// three and rebuilds Data.Groups.
        /// </summary>
        public string GroupFourPlus
        {
            get
            {
                if (!(Data is WizardData.ModifyCompoundWizardData))
                {
                    return "";
                }
                return GetGroupsStringFromDataset();
            }
            set
            {
                ValidateAndSetGroupString(value);
                ValidateCompoundInformation();
                NotifyPropertyChanged("GroupFourPlus");
            }

        }

        /// <summary>
        /// Forward is allowed only when the trimmed name is non-empty and, if the CAS binding has
        /// any validation rules, the first rule read as a CASRule reports ValidResult. For example,
        /// the name "Aspirin" with an invalid CAS gives false, while an empty name gives false
        /// whatever the CAS.
        /// </summary>
        private bool ValidInfo()
        {

            bool isValid =  ((WizardData.ModifyCompoundWizardData)Data).CompoundDetails.Name.Length > 0;
            System.Windows.Data.BindingExpression casBinding = compoundCAS.GetBindingExpression(TextBox.TextProperty);
            if (casBinding.ParentBinding.ValidationRules.Count > 0)
            {
                
                    CASRule casValidation = casBinding.ParentBinding.ValidationRules[0] as CASRule;
                    isValid &= casValidation.Result == ValidationResult.ValidResult; 
            }


            return isValid;

        }

        /// <summary>
        /// Takes a comma seprarted group string and create groups in the add compound dataset as well as setting
        /// the group 4 plus string to not include group ones, twos and threes group names
        /// </summary>
        /// <param name="value"></param>
        public void ValidateAndSetGroupString(string value)
        {
            // Split keeps empty pieces. An empty piece is appended like any other, and
            // SetGroupsFromString discards it later. Example: with boxes "A", "B" and "E" and the
            // value " a, C ,B,D", "a" matches box one ignoring case and "B" matches box two, so
            // the box becomes "C,D". Data.Groups is then rebuilt from "A,B,E,C,D".
            string[] groupNames = value.Trim().Split(',');
            string stringValueUsed = "";
            
            foreach (string groupName in groupNames)
            {
                bool used = false;
                //check if the group name is actully one of the three groups
                if (groupName.Trim().ToLower().Equals(groupOne.Text.Trim().ToLower()))
                {
                    used = true;
                }
                if (groupName.Trim().ToLower().Equals(groupTwo.Text.Trim().ToLower()))
                {
                    used = true;
                }
                if (groupName.Trim().ToLower().Equals(groupThree.Text.Trim().ToLower()))
                {
                    used = true;
                }
                if (!used) //no conflict so far, add group name back on
                {
                    // Each kept name is trimmed and followed by a comma; the final comma is
                    // removed below.
                    stringValueUsed = stringValueUsed + groupName.Trim() + ",";
                }
            }

            //remove trailing comma
            if (stringValueUsed.Length > 0)
            {
                // An empty input ends up as "" here. It passes through as a lone "," that is then
                // trimmed off.
                stringValueUsed = stringValueUsed.Remove(stringValueUsed.Length - 1);
            }

            {
                //  - update the text box containing groups 4 plus to reflect that we have removed any group names that belong in groups 1, 2 or 3
                groupFourPlus.Text = stringValueUsed;
            }

            // The box texts come first, so Data.Groups begins with the combo selections;
            // GetGroupsStringFromDataset treats everything after the third entry as extra groups.
            string allGroups = groupOne.Text + "," + groupTwo.Text + "," + groupThree.Text + "," + stringValueUsed.Trim();
            SetGroupsFromString(allGroups);
        }

        /// <summary>
        /// Sets CompoundDetailsChanged. For an existing compound (ID above zero), CAS and Mass are
        /// compared exactly and the other text fields case-insensitively. So a stored formula
        /// "C8H10N4O2" against the typed "c8h10n4o2" counts as unchanged, while any CAS difference
        /// counts. Group membership is checked only when no field differs. A new compound counts as
        /// changed as soon as any text is entered or any box leaves its first entry, which is the
        /// no-group placeholder.
        /// </summary>
        private void ValidateCompoundInformation()
        {

            CompoundDatabaseClassLibrary.CompoundDataRow currentDetails = ((WizardData.ModifyCompoundWizardData)Data).CompoundDetails;
            if (currentDetails.CompoundID > 0)
            {
                // we could be editing an existing compound - compare with existing compound details
                CompoundDatabaseClassLibrary.CompoundDataRow dbDetails = GlobalDatabase.Compound[currentDetails.CompoundID];
                ((WizardData.ModifyCompoundWizardData)Data).CompoundDetailsChanged = ( dbDetails.CAS != currentDetails.CAS ||
                                                                                            dbDetails.Name.ToLower() != currentDetails.Name.ToLower() ||
                                                                                            dbDetails.Info.ToLower() != currentDetails.Info.ToLower() ||
                                                                                            dbDetails.Formula.ToLower() != currentDetails.Formula.ToLower() ||
                                                                                            dbDetails.Structure.ToLower() != currentDetails.Structure.ToLower() ||
                                                                                            dbDetails.Mass != currentDetails.Mass );


                // editing an existing compound, and none of the compound details have been changed
                // Check if the group details have changed
                if (!((WizardData.ModifyCompoundWizardData)Data).CompoundDetailsChanged)
                {
                    // The stored memberships are compared with Data.Groups in both directions.
                    // First, every stored group ID must be present in Data.Groups. Then every
                    // group in Data.Groups must have its ID in the stored list, so both an added
                    // group and a removed group are detected.
                    if (((WizardData.ModifyCompoundWizardData)Data).CompoundGroups.CompoundsLookup.ContainsKey(currentDetails.CompoundID))
                    {
                        //first compare the current groups to the dbGroups
                        foreach (int groupID in ((WizardData.ModifyCompoundWizardData)Data).CompoundGroups.CompoundsLookup[currentDetails.CompoundID])
                        {
                            if (!((WizardData.ModifyCompoundWizardData)Data).Groups.Contains(GlobalDatabase.Groups[groupID]))
                            {
                                ((WizardData.ModifyCompoundWizardData)Data).CompoundDetailsChanged = true;
                                break;
                            }
                        }
                        //if we havent found a difference on the pass we need to compare the new groups with the groupDB
                        if (!((WizardData.ModifyCompoundWizardData)Data).CompoundDetailsChanged)
                        {
                            foreach (CompoundDatabaseClassLibrary.GroupDataRow group in ((WizardData.ModifyCompoundWizardData)Data).Groups)
                            {
                                if (!((WizardData.ModifyCompoundWizardData)Data).CompoundGroups.CompoundsLookup[currentDetails.CompoundID].Contains(group.GroupID))
                                {
                                    ((WizardData.ModifyCompoundWizardData)Data).CompoundDetailsChanged = true;
                                    break;
                                }
                            }

                        }

                        
                    }
                    else //no groups in the dbDetails
                    {
                        //if any new groups in the cpd set compound details changed = true
                        if (groupOne.SelectedIndex > 0 || groupTwo.SelectedIndex > 0 || groupThree.SelectedIndex > 0)
                        {
                            ((WizardData.ModifyCompoundWizardData)Data).CompoundDetailsChanged = true;
                            // With no stored memberships, choosing any real group in a box (index
                            // 0 is always the placeholder) marks the compound as changed.
                            return;
                        }


                    } 
                }

            }
            else // new compound - set CompoundDetailsChanged to true if anything has been filled in
            {
                ((WizardData.ModifyCompoundWizardData)Data).CompoundDetailsChanged = ( currentDetails.CAS.Length > 0 ||
                                                                                            currentDetails.Formula.Length > 0 ||
                                                                                            currentDetails.Mass.Length > 0 ||
                                                                                            currentDetails.Info.Length > 0 ||
                                                                                            currentDetails.Structure.Length > 0 ||
                                                                                            currentDetails.Name.Length > 0 ||
                                                                                            groupOne.SelectedIndex > 0 ||
                                                                                            groupTwo.SelectedIndex > 0 ||
                                                                                            groupThree.SelectedIndex > 0);
            }


        }

        /// <summary>
        /// The three option lists are rebuilt in place by SetupGroupsLists rather than replaced.
        /// The combo boxes get this page as their DataContext in the constructor.
        /// </summary>
        public List<GroupContext> GroupOneOptions
        {
            get { return groupOneOptions; }
            set {groupOneOptions = value;}
        }

        public List<GroupContext> GroupTwoOptions
        {
            get { return groupTwoOptions; }
            set { groupTwoOptions = value; }
        }

        public List<GroupContext> GroupThreeOptions
        {
            get { return groupThreeOptions; }
            set { groupThreeOptions = value; }
        }


        #region COMMAND BINDINGS

        /// <summary>
        /// Ctrl+G is registered as the command's own input gesture.
        /// </summary>
        private static readonly RoutedUICommand additionalGroupsCommand = new RoutedUICommand("AdditionalGroups", "AdditionalGroups", typeof(CompoundInformationPage), new InputGestureCollection(new InputGesture[] { new KeyGesture(Key.G, ModifierKeys.Control) }));
        public static RoutedUICommand AdditionalGroupsCommand
        {
            get { return additionalGroupsCommand; }
        }

        public void AdditionalGroupsCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command is always available.
            e.CanExecute = true;
        }

        public void AdditionalGroupsCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Applies the checkbox state as it already stands; the keyboard handler below flips
            // the checkbox first.
            SetAdditionalGroupsVisibility(additionalGroupsOption.IsChecked);
        }

        public void KeyboardAdditionalGroupsCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            additionalGroupsOption.IsChecked = !additionalGroupsOption.IsChecked;
            SetAdditionalGroupsVisibility(additionalGroupsOption.IsChecked);
        }

        /// <summary>
        /// The choice is stored in Data.UseAdditionalGroups, which the constructor reads back.
        /// Rebuilding the page therefore restores whether the extra-groups label and box are shown.
        /// </summary>
        private void SetAdditionalGroupsVisibility(bool visible)
        {
            ((WizardData.ModifyCompoundWizardData)Data).UseAdditionalGroups = visible;
            additionalGroupsLabel.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
            groupFourPlus.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        }
        #endregion COMMAND BINDINGS

        /// <summary>
        /// Master list with one entry per database group, filled once in the constructor. The three
        /// per-box lists are rebuilt from it, and they share its objects.
        /// </summary>
        List<GroupContext> allGroupOptions = new List<GroupContext>();
        List<GroupContext> groupOneOptions = new List<GroupContext>();
        List<GroupContext> groupTwoOptions = new List<GroupContext>();
        List<GroupContext> groupThreeOptions = new List<GroupContext>();

        /// <summary>
        /// One entry in a group combo box. A default instance (ID 0 with the placeholder text)
        /// stands for "no group".
        /// </summary>
        public class GroupContext
        {
            public int groupID = 0;

            public static string noGroup = "---- No Group ----";

            private string listDisplayString = GroupContext.noGroup;
            public string ListDisplayString
            {
                get { return listDisplayString; }
                set { listDisplayString = value;}
            }

            /// <summary>
            /// Equality compares display text and ID, not the reference. A new GroupContext
            /// therefore equals the placeholder in any list, and List.Remove drops an equal entry
            /// even when it comes from another box's list.
            /// </summary>
            public override bool Equals(object obj)
            {
                bool result = false;
                GroupContext objToCompare = obj as GroupContext;
                if (objToCompare != null &&
                    listDisplayString.Equals(objToCompare.ListDisplayString) &&
                    groupID == objToCompare.groupID)
                {
                    result = true;
                }

                return result;
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
        }

        /// <summary>
        /// Despite its name, this watches ComboBox.Text. EditableComboChanged therefore runs both
        /// for typed text and for list selections.
        /// </summary>
        System.ComponentModel.DependencyPropertyDescriptor SelectedItemChangedDescriptor = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(ComboBox.TextProperty, typeof(ComboBox));

        /// <summary>
        /// Initializes a new instance of the <see cref="CompoundInformationPage"/> class.
        /// </summary>
        /// <param name="wizardData">The wizard data.</param>
        public CompoundInformationPage(WizardData.WizardData wizardData)
        {
            // Data is assigned before the XAML loads, so the guarded property getters already see
            // it.
            Data = wizardData;
            InitializeComponent();

            // Required to get the correct Command Binding targets up
            foreach (Control control in (Control[])Resources["MenuItems"])
            {
                // Only top-level menu items and their direct children get this page as their
                // command target; deeper levels are not reached.
                if (control is MenuItem)
                {
                    (control as MenuItem).CommandTarget = this;

                    foreach (Control subControl in (control as MenuItem).Items)
                    {
                        if (subControl is MenuItem)
                        {
                            (subControl as MenuItem).CommandTarget = this;
                        }
                    }
                }
            }

            // Restores the extra-groups checkbox and visibility from the shared data.
            additionalGroupsOption.IsChecked = ((WizardData.ModifyCompoundWizardData)Data).UseAdditionalGroups;
            SetAdditionalGroupsVisibility(additionalGroupsOption.IsChecked);

            // The constructor attaches the Text watcher here. OnLoaded re-attaches only after
            // OnUnloaded has cleared the field, which prevents a double subscription on the first
            // load.
            editableComboEventHandler = new EventHandler(EditableComboChanged);

            // listening to group comboboxes
            SelectedItemChangedDescriptor.AddValueChanged(groupOne, editableComboEventHandler);
            SelectedItemChangedDescriptor.AddValueChanged(groupTwo, editableComboEventHandler);
            SelectedItemChangedDescriptor.AddValueChanged(groupThree, editableComboEventHandler);

            if (Data != null)
            {
                // set up the group combo boxes OnLostFocus handlers
                groupOne.LostFocus += GroupLostFocus;
                groupTwo.LostFocus += GroupLostFocus;
                groupThree.LostFocus += GroupLostFocus;


                // populate the list of Groups
                foreach (CompoundDatabaseClassLibrary.GroupDataRow group in GlobalDatabase.Groups.Dic.Values)
                {
                    // Each option carries the database group's ID and name.
                    GroupContext groupOption = new GroupContext();
                    groupOption.groupID = group.GroupID;
                    groupOption.ListDisplayString = group.Name;

                    allGroupOptions.Add(groupOption);
                }



                // check if we have to SetSelectedItems (ie changing an existing compound)
                groupOne.DataContext = this;
                groupTwo.DataContext = this;
                groupThree.DataContext = this;
                // Fills each box's options, placeholder first, and selects the placeholder in any
                // box with no selection. Each call also re-filters the extra-groups text and
                // rebuilds Data.Groups.
                SetupGroupsLists(0,true);
                SetupGroupsLists(1,true);
                SetupGroupsLists(2,true);

                // clear the Ion Details 
                ((WizardData.ModifyCompoundWizardData)Data).IonDetails.Clear();


                ((WizardData.ModifyCompoundWizardData)Data).CompoundGroups.CompoundID = ((WizardData.ModifyCompoundWizardData)Data).CompoundDetails.CompoundID;
                // fill the compoundID dataset
                ((WizardData.ModifyCompoundWizardData)Data).CompoundGroups.Dic.Clear();
                {
                    ((WizardData.ModifyCompoundWizardData)Data).CompoundGroups.FillFromDB(GlobalDatabase.DB);
                }
                ((WizardData.ModifyCompoundWizardData)Data).Groups.Clear();

                // After ion details are cleared and CompoundGroups, given the compound's ID, is
                // refilled from the database, Data.Groups is rebuilt from these membership rows in
                // their dictionary order. Only the first three rows are also selected into boxes
                // one, two and three. Later rows are added to Data.Groups alone.
                if (((WizardData.ModifyCompoundWizardData)Data).CompoundGroups.Dic.Count > 0)
                {
                    int i = 0;
                    foreach (CompoundDatabaseClassLibrary.CompoundsInGroupDataRow dataRow in ((WizardData.ModifyCompoundWizardData)Data).CompoundGroups.Dic.Values)
                    {
                        // The membership's group ID must exist in the global group dictionary, and
                        // the row is cast to GroupDataRow.
                        CompoundDatabaseClassLibrary.GroupDataRow group = (CompoundDatabaseClassLibrary.GroupDataRow)GlobalDatabase.Groups.Dic[dataRow.GroupID];
                        ((WizardData.ModifyCompoundWizardData)Data).Groups.Add(group);
                        ComboBox groupBox = null;
                        List<GroupContext> groupOptions = null;
                        switch (i)
                        {
                            case 0:
                                groupBox = groupOne;
                                groupOptions = groupOneOptions;
                                break;
                            case 1:
                                groupBox = groupTwo;
                                groupOptions = groupTwoOptions;
                                break;
                            case 2:
                                groupBox = groupThree;
                                groupOptions = groupThreeOptions;
                                break;
                        }

                        if (groupBox != null)
                        {
                            foreach (GroupContext option in groupOptions)
                            {
                                // The option is matched by exact, case-sensitive name rather than
                                // by ID. If no option matches, the box keeps its current
                                // selection.
                                if (option.ListDisplayString == group.Name)
                                {
                                    groupBox.SelectedItem = option;
                                    break;
                                }
                            }
                        }


                        i++;
                   }
                }

                // set CASRule DependenciesUpdater
                System.Windows.Data.BindingExpression casBinding = compoundCAS.GetBindingExpression(TextBox.TextProperty);
                if (casBinding.ParentBinding.ValidationRules.Count > 0)
                {

                    CASRule casValidation = casBinding.ParentBinding.ValidationRules[0] as CASRule;
                        casValidation.DependenciesUpdater += new CMDB.Controls.DependentRule.UpdateDependenciesHandler(this.UpdatePage);

                }

                // this removes more invalid XML chars and we also have the InputValidationRule
                // handle the ',' char separately
                compoundName.PreviewTextInput += new TextCompositionEventHandler(compoundName_PreviewTextInput);
                // Group boxes reject a typed comma, because group text is split on commas when it
                // is parsed into groups.
                groupOne.PreviewTextInput += new TextCompositionEventHandler(group_PreviewTextInput);
                groupTwo.PreviewTextInput += new TextCompositionEventHandler(group_PreviewTextInput);
                groupThree.PreviewTextInput += new TextCompositionEventHandler(group_PreviewTextInput);

            }

            // Copies the current data into the text boxes and focuses the name box. OnLoaded
            // repeats this.
            SetFields();
        }

        /// <summary>
        /// Handles the PreviewTextInput event of the CompoundName control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="TextCompositionEventArgs"/> instance containing the event data.</param>
        void compoundName_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The input is cancelled when it consists of exactly one of these characters: dollar,
            // double quote, colon, tab, newline or pipe. e.Text is compared as a whole, so only a
            // single-character input matches.
            string invalidChars = "$\":\t\n|";
            foreach (char c in invalidChars)
            {
                if (c.ToString().Equals(e.Text))
                {
                    e.Handled = true;
                    return;
                }
            }
        }

        /// <summary>
        /// A comma inside a box would later be split into two group names.
        /// </summary>
        void group_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // commas are not allowed in a group name
            if (e.Text.Equals(","))
            {
                e.Handled = true;
            }
        }

        private void UpdatePage(CMDB.Controls.DependentRule callingRule, UIElement source)
        {
            // The property name is not one of this page's properties; the call only serves to
            // raise UpdateButtons and PropertyChanged.
            NotifyPropertyChanged("Changed");
        }


        /// <summary>
        /// if class Group LostFocus 
        ///     If the user enters an invalid group (does not have a valid Item in the ItemsControl.ItemsSource) in any 
        ///     of the 3 boxes (delete), experence a problem with the other 2 boxes lists (they become disabled => they will have no further value changed
        ///     events)
        ///     
        /// we have now made each group combo box  Editable so this soltuion works slice
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GroupLostFocus(object sender, RoutedEventArgs e)
        {
            // A box left blank is given a new default GroupContext, which compares equal to the
            // no-group placeholder in its list.
            ComboBox groupBox = sender as ComboBox;
            
            if(groupBox.Text.Length == 0)
            {
                groupBox.SelectedItem = new GroupContext();
            }
        }


        /// <summary>
        /// Rebuilds the option list of one box (0, 1 or 2). The locals groupTwoOptions and
        /// groupThreeOptions hide the fields and refer to the other two boxes' lists. For example,
        /// with groups A, B and C, box two holding B and box three holding C, box one's list
        /// becomes [placeholder, A]. If box one holds A, A is also removed from the other two
        /// lists. Groups are only ever removed from the other lists; they get entries back when
        /// their own list is rebuilt.
        /// </summary>
        private void SetupGroupsLists(int groupList, bool initialise)
        {
            // comboBoxes
            GroupContext noGroup = new GroupContext();
            List<GroupContext> groupOptions = null;
            List<GroupContext> groupTwoOptions = null;
            List<GroupContext> groupThreeOptions = null;
            ComboBox group1 = null;
            ComboBox group2 = null;
            ComboBox group3 = null;

            switch (groupList)
            {
                case 0:
                    group1 = groupOne;
                    group2 = groupTwo;
                    group3 = groupThree;
                    groupOptions = groupOneOptions;
                    groupTwoOptions = this.groupTwoOptions;
                    groupThreeOptions = this.groupThreeOptions;
                    break;
                case 1:
                    group1 = groupTwo;
                    group2 = groupOne;
                    group3 = groupThree;
                    groupOptions = this.groupTwoOptions;
                    groupTwoOptions = this.groupOneOptions;
                    groupThreeOptions = this.groupThreeOptions;
                    break;
                case 2:
                    group1 = groupThree;
                    group2 = groupOne;
                    group3 = groupTwo;
                    groupOptions = this.groupThreeOptions;
                    groupTwoOptions = this.groupOneOptions;
                    groupThreeOptions = this.groupTwoOptions;
                    break;
            }


            // Every rebuild creates a new placeholder at index 0, which the SelectedIndex > 0
            // checks depend on.
            groupOptions.Clear();
            groupOptions.Add(noGroup);
            groupOptions.AddRange(allGroupOptions);

            if (group2.SelectedItem != null && (group2.SelectedItem as GroupContext).ListDisplayString != GroupContext.noGroup)
            {
                groupOptions.Remove(group2.SelectedItem as GroupContext);
            }
            if (group3.SelectedItem != null && (group3.SelectedItem as GroupContext).ListDisplayString != GroupContext.noGroup)
            {
                groupOptions.Remove(group3.SelectedItem as GroupContext);
            }

            // initialse selecteditem
            if (initialise && group1.SelectedItem == null)
            {
                // Only the initial setup selects the placeholder; later rebuilds keep whatever is
                // selected.
                group1.SelectedItem = groupOptions[0];
            }

            // The placeholder is never removed from the other lists, so every box can always
            // return to "no group".
            if (group1.SelectedItem is GroupContext && (group1.SelectedItem as GroupContext).ListDisplayString != GroupContext.noGroup)
            {
                groupTwoOptions.Remove(group1.SelectedItem as GroupContext);
                groupThreeOptions.Remove(group1.SelectedItem as GroupContext);
            }

            // The lists were changed in place, so the boxes must be refreshed to show the new
            // contents.
            group1.Items.Refresh();
            group2.Items.Refresh();
            group3.Items.Refresh();
            // In case the group4+ data has clashed with a group 1-3 wipe out the unsed group
            ValidateAndSetGroupString(groupFourPlus.Text);
                        
                    
        }

       

        EventHandler editableComboEventHandler;
        /// <summary>
        /// Runs whenever any group box's text changes. A real list selection rebuilds the other two
        /// boxes' lists. Free text that matches no option is compared, trimmed and
        /// case-insensitively, with the other boxes, and only the first one that matches is reset
        /// to the placeholder. For example, typing "solvents " in box one while box three shows
        /// "Solvents" clears box three. With a null sender, only the changed flag is recomputed.
        /// </summary>
        private void EditableComboChanged(object sender, EventArgs e)
        {
            ComboBox sendingComboBox = sender as ComboBox;
            
            if (sendingComboBox != null)
            {
                if (sendingComboBox.SelectedIndex >= 0)
                {
                    GroupSelectionChanged(sender);
                }
                else if (sendingComboBox.Text.Length != 0)
                {
                    // if is not the selectedIndex and the text in the combo box is not blank
                    // anychanges made here will need to be done in the GroupSelectionChanged method
                    // to ensure results when a user presses a key on the keyboard or uses cut copy paste
                    if (sendingComboBox == groupOne)
                    {

                        // Box two is checked before box three, so at most one other box is cleared
                        // per change.
                        if (sendingComboBox.Text.Trim().ToLower().Equals(groupTwo.Text.Trim().ToLower()))
                        {
                            groupTwo.SelectedItem = new GroupContext();
                            SetupGroupsLists(1, false);
                        }
                        else if (sendingComboBox.Text.Trim().ToLower().Equals(groupThree.Text.Trim().ToLower()))
                        {
                            groupThree.SelectedItem = new GroupContext();
                            SetupGroupsLists(2, false);
                        }

                    }
                    else if (sendingComboBox == groupTwo)
                    {
                        if (sendingComboBox.Text.Trim().ToLower().Equals(groupOne.Text.Trim().ToLower()))
                        {
                            groupOne.SelectedItem = new GroupContext();
                            SetupGroupsLists(0, false);
                        }
                        else if (sendingComboBox.Text.Trim().ToLower().Equals(groupThree.Text.Trim().ToLower()))
                        {
                            groupThree.SelectedItem = new GroupContext();
                            SetupGroupsLists(2, false);
                        }

                    }
                    else if (sendingComboBox == groupThree)
                    {
                        if (sendingComboBox.Text.Trim().ToLower().Equals(groupTwo.Text.Trim().ToLower()))
                        {
                            groupTwo.SelectedItem = new GroupContext();
                            SetupGroupsLists(1, false);
                        }
                        else if (sendingComboBox.Text.Trim().ToLower().Equals(groupOne.Text.Trim().ToLower()))
                        {
                            groupOne.SelectedItem = new GroupContext();
                            SetupGroupsLists(0, false);
                        }
                    }
                }

                // Non-empty box texts are joined with ", ". For example, an empty box one with box
                // two "B" and extras "D" gives ", B, D", and the empty leading piece is skipped
                // when it is parsed.
                string fullGroupString = "";
                if (groupOne.Text.Length > 0)
                {
                    fullGroupString += groupOne.Text;
                }
                if (groupTwo.Text.Length > 0)
                {
                    fullGroupString += ", " + groupTwo.Text;
                }
                if (groupThree.Text.Length > 0)
                {
                    fullGroupString += ", " + groupThree.Text;
                }
                if (groupFourPlus.Text.Length > 0)
                {
                    fullGroupString += ", " + groupFourPlus.Text;
                }
                // Data.Groups is rebuilt from the visible text each time, so groups typed but not
                // in the database become new group rows.
                SetGroupsFromString(fullGroupString);
            }



            // Runs last so the changed flag reflects the rebuilt groups.
            ValidateCompoundInformation();
        }

        /// <summary>
        /// Data.Groups is cleared first; it is refilled through SetupGroupsLists and again by the
        /// caller. Only the two boxes other than the sender are rebuilt, because the sender's list
        /// does not depend on its own selection.
        /// </summary>
        private void GroupSelectionChanged(object sender)
        {
            ((WizardData.ModifyCompoundWizardData)Data).Groups.Clear();
            if (sender == groupOne)
            {
                SetupGroupsLists(1, false);
                SetupGroupsLists(2, false);
            }
            else if (sender == groupTwo)
            {
                SetupGroupsLists(0, false);
                SetupGroupsLists(2, false);
            }
            else if (sender == groupThree)
            {
                SetupGroupsLists(0, false);
                SetupGroupsLists(1, false);
            }
        }

        #region EVENT HANDLERS
        void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The handler is non-null only while it is attached, so this re-attaches it after an
            // unload without doubling it on the first load.
            if (editableComboEventHandler == null)
            {
                editableComboEventHandler = new EventHandler(EditableComboChanged);

                // listening to group comboboxes
                SelectedItemChangedDescriptor.AddValueChanged(groupOne, editableComboEventHandler);
                SelectedItemChangedDescriptor.AddValueChanged(groupTwo, editableComboEventHandler);
                SelectedItemChangedDescriptor.AddValueChanged(groupThree, editableComboEventHandler);
            }

            SetFields();
        }

        /// <summary>
        /// The descriptor keeps its handlers until they are removed, so they are detached on
        /// unload. Clearing the field tells OnLoaded to attach them again.
        /// </summary>
        void OnUnloaded(object sender, RoutedEventArgs e)
        {
            SelectedItemChangedDescriptor.RemoveValueChanged(groupOne, editableComboEventHandler);
            SelectedItemChangedDescriptor.RemoveValueChanged(groupTwo, editableComboEventHandler);
            SelectedItemChangedDescriptor.RemoveValueChanged(groupThree, editableComboEventHandler);
            editableComboEventHandler = null;
            
        }
        #endregion EVENT HANDLERS

        #region GROUPS STRING CONVERTER HELPERS
        /// <summary>
        /// Uses the string on the details page to initilise the groups in the main app data set
        /// </summary>
        /// <param name="groups">The group string - expected to be seperated by a comma</param>
        private void SetGroupsFromString(string groups)
        {
            // first clear out any inherited groups!!!!
            ((WizardData.ModifyCompoundWizardData)Data).Groups.Clear();

            // Each piece is trimmed, and empty pieces and the placeholder text are skipped.
            // Database names are matched case-insensitively, and the lowercase list keeps each
            // name once. A name with no database match becomes a new GroupDataRow that has only
            // its name set. For example, "Drugs, drugs, NewOne, , newone" with "Drugs" in the
            // database gives [database Drugs, new NewOne].
            string[] groupStrings = groups.Split(',');

            List<string> addedGroupStrings = new List<string>();
            foreach (string group in  groupStrings)
            {
                string groupString = group.Trim();

                if (!groupString.Trim().Equals(GroupContext.noGroup.Trim()) && groupString.Length != 0)
                {
                    bool exists = false;
                    foreach (CompoundDatabaseClassLibrary.DataRow dr in GlobalDatabase.Groups.Dic.Values)
                    {
                        CompoundDatabaseClassLibrary.GroupDataRow groupRow = (CompoundDatabaseClassLibrary.GroupDataRow)dr;
                        // Group names match case-insensitively against the database, and so
                        // does the duplicate check on the typed text, so "Drugs" and "drugs"
                        // typed together add the database row once.
                        if (groupRow.Name.ToLower() == groupString.ToLower())
                        {
                            if (!addedGroupStrings.Contains(groupString.ToLower()))
                            {
                                addedGroupStrings.Add(groupString.ToLower());
                                ((WizardData.ModifyCompoundWizardData)Data).Groups.Add(groupRow);
                            }
                            exists = true;
                            break;
                        }
                    }

                    // The duplicate check also stops a new name from being added twice when it
                    // differs only in case.
                    if (!exists && !addedGroupStrings.Contains(groupString.ToLower()))
                    {
                        // This is a new group - create a new group row for this one
                        CompoundDatabaseClassLibrary.GroupDataRow newGroup = new CompoundDatabaseClassLibrary.GroupDataRow();
                        newGroup.Name = groupString;
                        ((WizardData.ModifyCompoundWizardData)Data).Groups.Add(newGroup);
                        addedGroupStrings.Add(groupString.ToLower());
                    }

                }
            }
        }

        #endregion GROUPS STRING CONVETER HELPERS

        #region INTANCE HELPERS
        /// <summary>
        /// Pushes the shared data into the text boxes. The extra-groups box gets the derived string
        /// of groups beyond the third.
        /// </summary>
        private void SetFields()
        {
            compoundName.Text = CompoundName;
            compoundCAS.Text = CAS;
            compoundFormula.Text = Formula;
            compoundMass.Text = Mass;
            groupFourPlus.Text = GroupFourPlus;
            compoundStructure.Text = Structure;
            compoundInfo.Text = Info;
            compoundName.Focus();
        }
        #endregion INTANCE HELPERS

        /// <summary>
        /// Skips the first three entries of Data.Groups, which correspond to the combo boxes, and
        /// joins the rest with ", ". For example, [A, B, C, D, E] gives "D, E", and three or fewer
        /// groups give "".
        /// </summary>
        private string GetGroupsStringFromDataset()
        {
            string groupFourPlus = "";
            int groupCount = 0;
            foreach (CompoundDatabaseClassLibrary.GroupDataRow group in ((WizardData.ModifyCompoundWizardData)Data).Groups)
            {
                if (groupCount > 2)
                {
                    groupFourPlus += group.Name + ", ";
                }
                groupCount++;
            }

            if (groupFourPlus.Length > 1)
            {
                // Removes the final ", " separator.
                groupFourPlus = groupFourPlus.Remove(groupFourPlus.Length - 2);
            }

            return groupFourPlus;
        }
    }
}
