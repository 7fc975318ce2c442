using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CMDB.WizardFramework;
using CompoundDatabaseClassLibrary;
using ResourceClassLibrary;
using WizardData;

namespace CMDB.ModifyAnalysis
{
    /// <summary>
    /// The method's column: its chemistry, particle size, length and diameter, each chosen from
    /// those stored or typed as a new one, its part number and information.
    /// </summary>
    public partial class ModifyColumnPage : Page, IWizardPage, IWizardPageUpdateButtons
    {
        private WizardData.WizardData data;

        /// <summary>
        /// Creates the page showing the parts of the method's column.
        /// </summary>
        public ModifyColumnPage(WizardData.WizardData wizardData)
        {
            Data = wizardData;
            InitializeComponent();

            ColumnDataRow column = ((ModifyAnalysisWizardData)Data).ColumnDetails;
            ShowPart(chemistry, GlobalDatabase.Chemistry, column.ChemistryID);
            ShowPart(particle, GlobalDatabase.Particle, column.ParticleID);
            ShowPart(length, GlobalDatabase.Length, column.LengthID);
            ShowPart(diameter, GlobalDatabase.Diameter, column.DiameterID);
            partNo.Text = column.PartNo;
            columnInfo.Text = column.Info;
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
            get { return ResourceMgr.GetString("ModifyColumn_WhereAreWe"); }
        }

        /// <summary>
        /// What the page asks for.
        /// </summary>
        public string PageInstruction
        {
            get { return ResourceMgr.GetString("ModifyColumn_Instructions"); }
        }

        /// <summary>
        /// The help topic of the page.
        /// </summary>
        public string PageHelpTopic
        {
            get { return "Editing_the_chromatogram_method.htm"; }
        }

        /// <summary>
        /// The page's content, detached so the wizard can show it.
        /// </summary>
        public UIElement PageUI
        {
            get
            {
                RemoveLogicalChild(modifyColumnPage);
                return modifyColumnPage;
            }
        }

        /// <summary>
        /// Back returns to the method.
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
        /// Next is enabled once each of the four parts is chosen or typed; the part number and
        /// information may be left empty.
        /// </summary>
        public bool EnableForwardButton
        {
            get { return new[] { chemistry, particle, length, diameter }.All(box => box.Text.Trim().Length > 0); }
        }

        /// <summary>
        /// Puts the column entered into the wizard data and goes on to the compounds, or, for an
        /// analysis imported from method files, whose compounds come from its MS method, to the
        /// ion export mode.
        /// </summary>
        public IWizardPage ForwardPage()
        {
            ModifyAnalysisWizardData analysis = (ModifyAnalysisWizardData)Data;
            ColumnDataRow column = analysis.ColumnDetails;
            string chemistryName;
            string particleName;
            string lengthName;
            string diameterName;
            column.ChemistryID = EnteredPart(chemistry, GlobalDatabase.Chemistry, out chemistryName);
            column.ParticleID = EnteredPart(particle, GlobalDatabase.Particle, out particleName);
            column.LengthID = EnteredPart(length, GlobalDatabase.Length, out lengthName);
            column.DiameterID = EnteredPart(diameter, GlobalDatabase.Diameter, out diameterName);
            column.PartNo = partNo.Text.Trim();
            column.Info = columnInfo.Text.Trim();
            analysis.ChemistryName = chemistryName;
            analysis.ParticleName = particleName;
            analysis.LengthName = lengthName;
            analysis.DiameterName = diameterName;

            CompositeColumnDataRow stored = GlobalDatabase.Columns[column.ColumnID];
            analysis.ColumnDetailsChanged = analysis.NewColumn || stored == null
                || (chemistryName + particleName + lengthName + diameterName).Length > 0
                || stored.ChemistryID != column.ChemistryID || stored.ParticleID != column.ParticleID
                || stored.LengthID != column.LengthID || stored.DiameterID != column.DiameterID
                || stored.PartNo != column.PartNo || stored.Info != column.Info;
            if (analysis.ModificationType == ModifyAnalysisWizardData.ModifyType.Import5PartMethod)
            {
                return new IonExportModePage(Data);
            }
            return new SelectCompoundsPage(Data);
        }

        /// <summary>
        /// The text of the cancel button.
        /// </summary>
        public string CancelButtonText
        {
            get { return ResourceMgr.GetString("StringCMDBPage_CancelText"); }
        }

        /// <summary>
        /// Raised when a part changes, so the wizard updates its buttons.
        /// </summary>
        public event UpdateButtonsEventHandler UpdateButtonsDelegate;

        #endregion

        private void PartChanged(object sender, TextChangedEventArgs e)
        {
            if (UpdateButtonsDelegate != null)
            {
                UpdateButtonsDelegate(this);
            }
        }

        /// <summary>
        /// Offers the stored parts in box and selects the one with the key id.
        /// </summary>
        private static void ShowPart<T>(ComboBox box, Dataset<T> parts, int id) where T : ColumnBaseDataRow, new()
        {
            box.ItemsSource = parts.Dic.Values;
            box.SelectedItem = parts[id];
        }

        /// <summary>
        /// The key of the stored part named as the text of box, ignoring case; 0 with the text as
        /// newName when no stored part has that name, or when the box is empty.
        /// </summary>
        private static int EnteredPart<T>(ComboBox box, Dataset<T> parts, out string newName) where T : ColumnBaseDataRow, new()
        {
            string text = box.Text.Trim();
            ColumnBaseDataRow part = parts.Dic.Values.Cast<ColumnBaseDataRow>().FirstOrDefault(row => string.Equals(row.Name, text, StringComparison.CurrentCultureIgnoreCase));
            newName = part == null ? text : "";
            return part == null ? 0 : part.ID;
        }
    }
}
