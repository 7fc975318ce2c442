// Stand-in for the outside library MSMethodClassLibrary: makes an MS method for chosen compound
// ions from a template. The real method format is not rebuilt: the template is a text file whose
// lines are copied into the new method, which then gets a line "AcquisitionTime=<minutes>" and a
// line a function, "Function=<n>;Compound=<name>;IonMode=<mode>;" followed by the acquisition
// values (ParentMass, ProductMass, CV, CE for MRM; Mass, CV for SIR) and, when the method's
// retention time is known, RT.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using CompoundDatabaseClassLibrary;
using MassSpectrometerClassLibrary;

namespace MSMethodClassLibrary
{
    /// <summary>
    /// Makes and saves an MS method.
    /// </summary>
    public class MSMethodGenerator
    {
        private CompoundDatabase db;
        private IonModeDataset ionModes;
        private CompositeCompoundDataset compounds;
        private IonDetailsDataSet ionDetails;
        private IonExportModeConfiguration exportMode;
        private List<string> method = null;
        private Dictionary<int, int> functions = new Dictionary<int, int>();

        /// <summary>
        /// Creates the generator of a method for the acquisition rows of compounds, in the ion
        /// export mode given; mode is the database's mode, which the rows already follow.
        /// </summary>
        public MSMethodGenerator(CompoundDatabase db, IonModeDataset ionModes, CompoundDatabase.TransMode mode, CompositeCompoundDataset compounds, IonDetailsDataSet ionDetails, IonExportModeConfiguration exportMode)
        {
            this.db = db;
            this.ionModes = ionModes;
            this.compounds = compounds;
            this.ionDetails = ionDetails;
            this.exportMode = exportMode;
            StatusReport = "";
            compounds.FillFromDB(db);
            int function = 0;
            foreach (IGrouping<int, CompositeBaseDataRow> ion in Ions())
            {
                functions[ion.Key] = function + 1;
                function += Math.Min(ion.Count(), exportMode.RowsPerIon);
            }
        }

        /// <summary>
        /// The acquisition time of the method, in minutes.
        /// </summary>
        public float AcquisitionTime { get; set; }

        /// <summary>
        /// The stored method whose retention times the functions get; 0 for none.
        /// </summary>
        public int MethodID { get; set; }

        /// <summary>
        /// What went wrong, or what was made.
        /// </summary>
        public string StatusReport { get; private set; }

        /// <summary>
        /// The first function of each ion, by IonDetailsID, known from the start.
        /// </summary>
        public Dictionary<int, int> MapIonDetailsIDToFunctionNumber
        {
            get
            {
                return functions;
            }
        }

        /// <summary>
        /// Makes the method from the template file; false, with the reason in StatusReport, when
        /// the template is missing or no acquisition row is chosen.
        /// </summary>
        public bool Transform(string templatePath)
        {
            if (!File.Exists(templatePath))
            {
                StatusReport = "The template MS method " + templatePath + " does not exist.";
                return false;
            }
            if (compounds.Dic.Count == 0)
            {
                StatusReport = "The compounds chosen have no acquisition details in this mode.";
                return false;
            }

            QuantitationDetailsDataSet retentionTimes = new QuantitationDetailsDataSet() { MethodID = MethodID };
            if (MethodID > 0)
            {
                retentionTimes.FillFromDB(db);
            }
            method = File.ReadAllLines(templatePath).ToList();
            method.Add("AcquisitionTime=" + AcquisitionTime.ToString(CultureInfo.InvariantCulture));
            int function = 0;
            foreach (IGrouping<int, CompositeBaseDataRow> ion in Ions())
            {
                IonDetailsDataRow ionRow = ionDetails[ion.Key];
                IonModeDataRow ionMode = ionRow == null ? null : ionModes[ionRow.IonModeID];
                QuantitationDetailsDataRow quantitation = retentionTimes.Dic.Values.Cast<QuantitationDetailsDataRow>().FirstOrDefault(row => row.QuantitationDetails_IonDetailsID == ion.Key);
                foreach (CompositeBaseDataRow row in ion.Take(exportMode.RowsPerIon))
                {
                    function++;
                    method.Add(string.Format(CultureInfo.InvariantCulture, "Function={0};Compound={1};IonMode={2};{3}{4}",
                        function, row.Compound_Name, ionMode == null ? "" : ionMode.Name, Values(row.AcquisitionDetails),
                        quantitation == null ? "" : ";RT=" + quantitation.QuantitationDetails_RT.ToString(CultureInfo.InvariantCulture)));
                }
            }
            StatusReport = function + " functions made.";
            return true;
        }

        /// <summary>
        /// Writes the method made to path; false, with the reason in StatusReport, when it
        /// cannot.
        /// </summary>
        public bool SaveFile(string path)
        {
            try
            {
                File.WriteAllLines(path, method);
                return true;
            }
            catch (Exception exception)
            {
                StatusReport = exception.Message;
                return false;
            }
        }

        private IEnumerable<IGrouping<int, CompositeBaseDataRow>> Ions()
        {
            return compounds.Dic.Values.Cast<CompositeBaseDataRow>().GroupBy(row => row.IonDetails_ID);
        }

        private static string Values(DataRow acquisition)
        {
            MRMAcquisitionDetailsDataRow mrm = acquisition as MRMAcquisitionDetailsDataRow;
            if (mrm != null)
            {
                return string.Format(CultureInfo.InvariantCulture, "ParentMass={0};ProductMass={1};CV={2};CE={3}", mrm.ParentMass, mrm.ProductMass, mrm.CV, mrm.CE);
            }
            SIRAcquisitionDetailsDataRow sir = (SIRAcquisitionDetailsDataRow)acquisition;
            return string.Format(CultureInfo.InvariantCulture, "Mass={0};CV={1}", sir.Mass, sir.CV);
        }
    }
}
