/*
 * Builds its fields in code: one group box for each ion mode in GlobalDatabase.IonModes, with a
 * grid of acquisition rows and a spectrum field, and a grid with a retention time field for each
 * analysis in the compound's RetentionTimes. The fields are kept in two dictionaries, keyed by ion
 * mode ID and by analysis ID, so that ValidFields and StoreFields can find them again. Each
 * field's change raises UpdateButtonsDelegate, so the wizard rereads EnableForwardButton, which
 * runs ValidFields. On Next, CanGoForward copies the fields into the ModifyCompoundWizardData
 * through StoreFields, which marks rows as new, changed or deleted, then a CompoundModifier writes
 * the compound. In SIR mode the product mass and collision energy are neither shown, checked nor
 * stored.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using CMDB.WizardFramework;
using CompoundDatabaseClassLibrary;
using ResourceClassLibrary;
using WizardData;

namespace CMDB.ModifyCompound
{
    /// <summary>
    /// The compound's ions: for each ion mode up to five acquisition rows (parent and product mass,
    /// cone voltage and collision energy in MRM mode; mass and cone voltage in SIR mode) and a
    /// spectrum, then its retention time in each analysis. Next writes the compound.
    /// </summary>
    public partial class IonDetailsMRMPage : Page, IWizardPage, IWizardPageUpdateButtons, IWizardPageGoForwardProcess
    {
        /// <summary>
        /// The fields of one ion mode.
        /// </summary>
        private class IonFields
        {
            /// <summary>
            /// Each array is indexed by acquisition row, from 0 to IonRows - 1, and
            /// CreateIonModeBox fills every slot.
            /// </summary>
            public TextBox[] parentMass = new TextBox[ModifyCompoundWizardData.IonRows];
            public TextBox[] productMass = new TextBox[ModifyCompoundWizardData.IonRows];
            public TextBox[] cv = new TextBox[ModifyCompoundWizardData.IonRows];
            public TextBox[] ce = new TextBox[ModifyCompoundWizardData.IonRows];
            public CheckBox[] delete = new CheckBox[ModifyCompoundWizardData.IonRows];
            /// <summary>
            /// CreateIonModeBox assigns the spectrum field that is placed in the grid.
            /// </summary>
            public TextBox spectrum = new TextBox();
        }

        /// <summary>
        /// Resource keys of the row labels, indexed by acquisition row. There are five, so
        /// CreateIonModeBox needs ModifyCompoundWizardData.IonRows to be at most five.
        /// </summary>
        private static readonly string[] RowLabels = { "StringPage43_labelFirstIon", "StringPage43_labelSecondIon", "StringPage43_labelThird", "StringPage43_labelFourthIon", "StringPage43_labelFifthIon" };

        private WizardData.WizardData data;
        /// <summary>
        /// The instrument's limits that ValidFields checks: one mass range for both parent and
        /// product mass, plus ranges for cone voltage and collision energy.
        /// </summary>
        private RangeValues ranges = new RangeValues();
        /// <summary>
        /// Set once, from the compound's mode. It decides which columns are shown, which fields are
        /// checked and which values are stored.
        /// </summary>
        private bool sirMode;
        /// <summary>
        /// Keyed by IonModeID. CreateIonModeBox adds one entry for each ion mode box it builds.
        /// </summary>
        private Dictionary<int, IonFields> ionFields = new Dictionary<int, IonFields>();
        /// <summary>
        /// Keyed by analysis ID, the same keys as compound.RetentionTimes. StoreFields depends on
        /// this when it looks up each field's retention time.
        /// </summary>
        private Dictionary<int, TextBox> retentionTimeFields = new Dictionary<int, TextBox>();

        /// <summary>
        /// Creates the page with the stored ions and retention times of the compound.
        /// </summary>
        public IonDetailsMRMPage(WizardData.WizardData wizardData)
        {
            Data = wizardData;
            InitializeComponent();

            ModifyCompoundWizardData compound = (ModifyCompoundWizardData)Data;
            sirMode = CompoundDatabase.IsSIR(compound.Mode);
            // Runs before the boxes are built, because CreateIonModeBox reads the stored ions from
            // compound.IonDetails.
            compound.LoadIonDetails(GlobalDatabase.DB);

            // Every ion mode in the database gets a box, even one with no stored ions; such a box
            // starts with empty fields.
            foreach (IonModeDataRow ionMode in GlobalDatabase.IonModes.Dic.Values)
            {
                ionModePanel.Children.Add(CreateIonModeBox(ionMode, compound));
            }

            retentionTimesBox.Header = ResourceMgr.GetString("StringPage43_RetentionTimes");
            // With no retention times the box is hidden and no fields are made, so the retention
            // time loops in ValidFields and StoreFields do nothing.
            retentionTimesBox.Visibility = compound.RetentionTimes.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            foreach (KeyValuePair<int, ModifyCompoundWizardData.AnalysisRT> retentionTime in compound.RetentionTimes)
            {
                // The row count before the add is the new row's index. For example, the third
                // analysis goes on row 2, with its name in column 0 and its field in column 1.
                int row = retentionTimesGrid.RowDefinitions.Count;
                retentionTimesGrid.RowDefinitions.Add(new RowDefinition());
                AddToGrid(retentionTimesGrid, new TextBlock() { Text = GlobalDatabase.Analyses[retentionTime.Key].Name }, row, 0);
                // Shown in the current culture, which is the culture Value and InRange parse with.
                // A value of 2.5 therefore reads "2,5" in a comma-decimal culture and parses back
                // unchanged.
                retentionTimeFields[retentionTime.Key] = NewField(retentionTime.Value.rt.ToString(CultureInfo.CurrentCulture));
                AddToGrid(retentionTimesGrid, retentionTimeFields[retentionTime.Key], row, 1);
            }
            updateMatchingChromatography.Content = ResourceMgr.GetString("StringPage43_UpdateMatchingChromatography");
            updateMatchingChromatography.IsChecked = compound.UpdateMatchingChromatography;
        }

        #region IWizardPage Members

        /// <summary>
        /// The compound being added or modified.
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
            get { return ResourceMgr.GetString("StringPage43_WhereAreWe"); }
        }

        /// <summary>
        /// What the page asks for.
        /// </summary>
        public string PageInstruction
        {
            get { return ResourceMgr.GetString("StringPage43_Instructions"); }
        }

        /// <summary>
        /// The help topic of the page.
        /// </summary>
        public string PageHelpTopic
        {
            get { return "Entering_compound_details.htm"; }
        }

        /// <summary>
        /// The page's content, detached so the wizard can show it.
        /// </summary>
        public UIElement PageUI
        {
            get
            {
                RemoveLogicalChild(ionDetailsMRMPage);
                return ionDetailsMRMPage;
            }
        }

        /// <summary>
        /// Back returns to the compound's details.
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
        /// Next is enabled while every value entered is a number within the instrument's limits.
        /// </summary>
        public bool EnableForwardButton
        {
            get { return ValidFields(); }
        }

        /// <summary>
        /// The summary of what was written.
        /// </summary>
        public IWizardPage ForwardPage()
        {
            return new CompoundSummaryPage(Data);
        }

        /// <summary>
        /// The text of the cancel button.
        /// </summary>
        public string CancelButtonText
        {
            get { return ResourceMgr.GetString("StringCMDBPage_CancelText"); }
        }

        /// <summary>
        /// Raised when a value changes, so the wizard updates its buttons.
        /// </summary>
        public event UpdateButtonsEventHandler UpdateButtonsDelegate;

        #endregion

        /// <summary>
        /// Puts the values entered into the wizard data and writes the compound; stays on the page
        /// when that fails.
        /// </summary>
        public bool CanGoForward()
        {
            ModifyCompoundWizardData compound = (ModifyCompoundWizardData)Data;
            // Must run before the modifier is made, so that it writes the values entered rather
            // than those loaded.
            StoreFields(compound);

            bool result;
            using (CompoundModifier modifier = new CompoundModifier(compound, GlobalDatabase.DB, compound.Mode))
            {
                // Passes true only when the compound has a retention time in at least one
                // analysis.
                result = modifier.DoModify(compound.RetentionTimes.Count > 0);
            }
            if (!result)
            {
                MessageWindow.ShowError(MessageWindow.MWType.MT_OK, PageTitle, ResourceMgr.GetString("StringPage43_SaveFailed"));
            }
            return result;
        }

        /// <summary>
        /// The box of one ion mode: a row of fields for each acquisition row, then the spectrum.
        /// </summary>
        private GroupBox CreateIonModeBox(IonModeDataRow ionMode, ModifyCompoundWizardData compound)
        {
            ModifyCompoundWizardData.IonDetailsData stored;
            // When the compound has no ions in this mode, stored stays null, and every use below
            // checks for that.
            compound.IonDetails.TryGetValue(ionMode.IonModeID, out stored);
            IonFields fields = new IonFields();
            ionFields[ionMode.IonModeID] = fields;

            Grid grid = new Grid();
            // Six columns: the row label at its natural width, then parent mass (or mass), product
            // mass, cone voltage, collision energy and delete, sharing the remaining width
            // equally.
            for (int column = 0; column < 6; column++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = column == 0 ? GridLength.Auto : new GridLength(1, GridUnitType.Star) });
            }
            // The heading at index n goes in grid column n + 1. In SIR mode headings 1 and 3 are
            // skipped, leaving columns 2 and 4 empty, and "mass" replaces "parent mass".
            string[] headings = { sirMode ? "StringPage43_Mass" : "StringPage43_ParentMass", "StringPage43_ProductMass", "StringPage43_ConeVoltage", "StringPage43_CollisionEnergy", "StringPage43_Delete" };
            grid.RowDefinitions.Add(new RowDefinition());
            for (int column = 0; column < headings.Length; column++)
            {
                if (!sirMode || (column != 1 && column != 3))
                {
                    AddToGrid(grid, new TextBlock() { Text = ResourceMgr.GetString(headings[column]) }, 0, column + 1);
                }
            }

            for (int i = 0; i < ModifyCompoundWizardData.IonRows; i++)
            {
                // A row is null when the mode has no stored ions or this slot holds none. Its
                // fields then start blank.
                ModifyCompoundWizardData.AcquisitionDetails row = stored == null ? null : stored.row[i];
                grid.RowDefinitions.Add(new RowDefinition());
                AddToGrid(grid, new TextBlock() { Text = ResourceMgr.GetString(RowLabels[i]) }, i + 1, 0);
                fields.parentMass[i] = NewField(row == null ? "" : row.AcquisitionDetails_ParentMass.ToString(CultureInfo.CurrentCulture));
                fields.productMass[i] = NewField(row == null ? "" : row.AcquisitionDetails_ProductMass.ToString(CultureInfo.CurrentCulture));
                fields.cv[i] = NewField(row == null ? "" : row.AcquisitionDetails_CV.ToString(CultureInfo.CurrentCulture));
                fields.ce[i] = NewField(row == null ? "" : row.AcquisitionDetails_CE.ToString(CultureInfo.CurrentCulture));
                // Enabled only for a stored row. StoreFields reads the box only for rows with a
                // positive ID.
                fields.delete[i] = new CheckBox() { IsEnabled = row != null, VerticalAlignment = VerticalAlignment.Center };
                AddToGrid(grid, fields.parentMass[i], i + 1, 1);
                AddToGrid(grid, fields.cv[i], i + 1, 3);
                AddToGrid(grid, fields.delete[i], i + 1, 5);
                // In SIR mode the product mass and collision energy fields are still made, holding
                // any stored text, but they are not added to the grid. StoreFields then writes 0
                // for them.
                if (!sirMode)
                {
                    AddToGrid(grid, fields.productMass[i], i + 1, 2);
                    AddToGrid(grid, fields.ce[i], i + 1, 4);
                }
            }

            // Row 0 holds the headings and rows 1 to IonRows hold the acquisition rows, so the
            // spectrum goes on row IonRows + 1, spanning columns 1 to 5.
            grid.RowDefinitions.Add(new RowDefinition());
            AddToGrid(grid, new TextBlock() { Text = ResourceMgr.GetString("StringPage43_Spectrum") }, ModifyCompoundWizardData.IonRows + 1, 0);
            fields.spectrum = NewField(stored == null ? "" : stored.spectra.SpectrumString);
            AddToGrid(grid, fields.spectrum, ModifyCompoundWizardData.IonRows + 1, 1);
            Grid.SetColumnSpan(fields.spectrum, 5);

            return new GroupBox() { Header = ionMode.Name, Content = grid, Margin = new Thickness(0, 0, 0, 6) };
        }

        private TextBox NewField(string text)
        {
            TextBox field = new TextBox() { Text = text, Margin = new Thickness(2) };
            // Each keystroke in any field makes the wizard recheck EnableForwardButton, and so
            // rerun ValidFields.
            field.TextChanged += delegate
            {
                if (UpdateButtonsDelegate != null)
                {
                    UpdateButtonsDelegate(this);
                }
            };
            return field;
        }

        private static void AddToGrid(Grid grid, UIElement element, int row, int column)
        {
            Grid.SetRow(element, row);
            Grid.SetColumn(element, column);
            grid.Children.Add(element);
        }

        /// <summary>
        /// True when the text is empty or a number from min to max.
        /// </summary>
        private static bool InRange(string text, float min, float max)
        {
            float value;
            // An empty field passes here; ValidFields checks separately that each row is complete.
            // Both bounds are inclusive. NumberStyles.Float allows a sign, a decimal point and an
            // exponent but no group separator, so "1,000.5" fails in an English culture.
            return text.Trim().Length == 0 || (float.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value) && value >= min && value <= max);
        }

        private static float Value(TextBox field)
        {
            float value;
            // On a failed parse, or on empty text, TryParse sets value to 0, so an empty field is
            // stored as 0.
            float.TryParse(field.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out value);
            return value;
        }

        /// <summary>
        /// True when every acquisition row is either empty or complete, with each value within the
        /// instrument's limits, and every retention time is a number that is not negative.
        /// </summary>
        private bool ValidFields()
        {
            foreach (IonFields fields in ionFields.Values)
            {
                for (int i = 0; i < ModifyCompoundWizardData.IonRows; i++)
                {
                    // The fields a complete row needs: two in SIR mode, four in MRM mode.
                    TextBox[] rowFields = sirMode ? new TextBox[] { fields.parentMass[i], fields.cv[i] } : new TextBox[] { fields.parentMass[i], fields.productMass[i], fields.cv[i], fields.ce[i] };
                    int filled = 0;
                    foreach (TextBox field in rowFields)
                    {
                        filled += field.Text.Trim().Length > 0 ? 1 : 0;
                    }
                    // A row must have all of its fields or none. For example, an MRM row with
                    // parent mass 300 and cone voltage 20 but no product mass or collision energy
                    // has 2 of 4 filled and is rejected. The range checks also run on empty rows,
                    // which InRange lets through.
                    if ((filled != 0 && filled != rowFields.Length)
                        || !InRange(fields.parentMass[i].Text, ranges.MinMass, ranges.MaxMass)
                        || !InRange(fields.cv[i].Text, ranges.MinCV, ranges.MaxCV)
                        || (!sirMode && (!InRange(fields.productMass[i].Text, ranges.MinMass, ranges.MaxMass) || !InRange(fields.ce[i].Text, ranges.MinCE, ranges.MaxCE))))
                    {
                        return false;
                    }
                }
            }
            foreach (TextBox field in retentionTimeFields.Values)
            {
                // Unlike acquisition fields, a retention time may not be left empty. The lower
                // bound of 0 rejects negative times.
                if (field.Text.Trim().Length == 0 || !InRange(field.Text, 0, float.MaxValue))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Puts the values entered into the wizard data: new, changed and deleted acquisition rows,
        /// changed or deleted spectra, changed retention times.
        /// </summary>
        private void StoreFields(ModifyCompoundWizardData compound)
        {
            foreach (KeyValuePair<int, IonFields> ionMode in ionFields)
            {
                IonFields fields = ionMode.Value;
                ModifyCompoundWizardData.IonDetailsData ion;
                if (!compound.IonDetails.TryGetValue(ionMode.Key, out ion))
                {
                    ion = new ModifyCompoundWizardData.IonDetailsData();
                    compound.IonDetails[ionMode.Key] = ion;
                }
                for (int i = 0; i < ModifyCompoundWizardData.IonRows; i++)
                {
                    ModifyCompoundWizardData.AcquisitionDetails entered = new ModifyCompoundWizardData.AcquisitionDetails()
                    {
                        AcquisitionDetails_ParentMass = Value(fields.parentMass[i]),
                        AcquisitionDetails_ProductMass = sirMode ? 0 : Value(fields.productMass[i]),
                        AcquisitionDetails_CV = Value(fields.cv[i]),
                        AcquisitionDetails_CE = sirMode ? 0 : Value(fields.ce[i])
                    };
                    ModifyCompoundWizardData.AcquisitionDetails row = ion.row[i];
                    // A row not yet in the database is kept only when its parent mass is typed;
                    // otherwise the slot is cleared. ValidFields has already required every row to
                    // be complete or empty, so a typed parent mass means a complete row. The
                    // delete box is not read here.
                    if (row == null || row.AcquisitionDetails_ID <= 0)
                    {
                        ion.row[i] = fields.parentMass[i].Text.Trim().Length > 0 ? entered : null;
                    }
                    else
                    {
                        // A stored row takes the values entered and keeps its ID. It is dirty when
                        // any value differs after parsing: a stored 300.5 entered again as "300.5"
                        // is not dirty.
                        ion.toDelete[i] = fields.delete[i].IsChecked == true;
                        ion.isDirty[i] = row.AcquisitionDetails_ParentMass != entered.AcquisitionDetails_ParentMass || row.AcquisitionDetails_ProductMass != entered.AcquisitionDetails_ProductMass
                            || row.AcquisitionDetails_CV != entered.AcquisitionDetails_CV || row.AcquisitionDetails_CE != entered.AcquisitionDetails_CE;
                        entered.AcquisitionDetails_ID = row.AcquisitionDetails_ID;
                        ion.row[i] = entered;
                    }
                }

                string spectrum = fields.spectrum.Text.Trim();
                // Both flags compare against the old spectrum string, so they must be set before
                // it is overwritten below. For example, clearing the field of a stored spectrum
                // gives deleteSpectrum true and dirtySpectrum false.
                ion.deleteSpectrum = ion.spectra.SpectrumID > 0 && spectrum.Length == 0;
                ion.dirtySpectrum = spectrum.Length > 0 && spectrum != ion.spectra.SpectrumString;
                ion.spectra.SpectrumString = spectrum;
            }

            foreach (KeyValuePair<int, TextBox> field in retentionTimeFields)
            {
                // The key always exists, because the fields were made from these same entries in
                // the constructor.
                ModifyCompoundWizardData.AnalysisRT retentionTime = compound.RetentionTimes[field.Key];
                float rt = Value(field.Value);
                // Compared before rt is overwritten. An unchanged field gives back the same float,
                // so it is not marked dirty.
                retentionTime.dirty = rt != retentionTime.rt;
                retentionTime.rt = rt;
            }
            compound.UpdateMatchingChromatography = updateMatchingChromatography.IsChecked == true;
        }
    }
}
