// Stand-in for the outside library QuantifyClassLibrary: writes a quantify method for the
// compound ions of an analysis. The real method format is not rebuilt: the template is a text
// file whose lines are copied into the new method, which then gets a line an ion,
// "Compound=<name>;Function=<n>;Masses=<m>,<m>,...;" followed, when the analysis's method holds
// a retention time for the ion, by "RT=<minutes>". The masses are the product masses for MRM and
// the masses for SIR of the acquisition rows the ion export mode writes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using CompoundDatabaseClassLibrary;
using MassSpectrometerClassLibrary;

namespace QuantifyClassLibrary
{
    /// <summary>
    /// Makes quantify methods.
    /// </summary>
    public static class QuanMethodGenerator
    {
        /// <summary>
        /// How far the last method got.
        /// </summary>
        public enum QuanMethodState
        {
            None,
            Complete
        }

        /// <summary>
        /// How far the last method got.
        /// </summary>
        public static QuanMethodState State { get; private set; }

        /// <summary>
        /// Why the last method failed.
        /// </summary>
        public static string LastError { get; private set; }

        /// <summary>
        /// Writes the method for the acquisition rows of compounds to outFile from the template,
        /// each ion in the function functions gives it, with the retention times stored for the
        /// method methodID; false, with the reason in LastError, when it cannot.
        /// </summary>
        public static bool ExportQuanMethod(CompoundDatabase db, CompositeCompoundDataset compounds, IonModeDataset ionModes, Dictionary<int, int> functions, SpectrumDataset spectra, IonDetailsDataSet ionDetails, int methodID, string template, string outFile, IonExportModeConfiguration exportMode)
        {
            State = QuanMethodState.None;
            LastError = "";
            try
            {
                compounds.FillFromDB(db);
                if (compounds.Dic.Count == 0)
                {
                    LastError = "The compounds chosen have no acquisition details in this mode.";
                    return false;
                }
                QuantitationDetailsDataSet retentionTimes = new QuantitationDetailsDataSet() { MethodID = methodID };
                retentionTimes.FillFromDB(db);
                List<string> method = File.ReadAllLines(template).ToList();
                foreach (IGrouping<int, CompositeBaseDataRow> ion in compounds.Dic.Values.Cast<CompositeBaseDataRow>().GroupBy(row => row.IonDetails_ID))
                {
                    int function;
                    if (!functions.TryGetValue(ion.Key, out function))
                    {
                        LastError = "No function acquires the ion of " + ion.First().Compound_Name + ".";
                        return false;
                    }
                    QuantitationDetailsDataRow quantitation = retentionTimes.Dic.Values.Cast<QuantitationDetailsDataRow>().FirstOrDefault(row => row.QuantitationDetails_IonDetailsID == ion.Key);
                    method.Add(string.Format(CultureInfo.InvariantCulture, "Compound={0};Function={1};Masses={2};{3}", ion.First().Compound_Name, function,
                        string.Join(",", ion.Take(exportMode.RowsPerIon).Select(row => Mass(row.AcquisitionDetails))),
                        quantitation == null ? "" : "RT=" + quantitation.QuantitationDetails_RT.ToString(CultureInfo.InvariantCulture)));
                }
                File.WriteAllLines(outFile, method);
                State = QuanMethodState.Complete;
                return true;
            }
            catch (Exception exception)
            {
                LastError = exception.Message;
                return false;
            }
        }

        private static string Mass(DataRow acquisition)
        {
            MRMAcquisitionDetailsDataRow mrm = acquisition as MRMAcquisitionDetailsDataRow;
            float mass = mrm != null ? mrm.ProductMass : ((SIRAcquisitionDetailsDataRow)acquisition).Mass;
            return mass.ToString(CultureInfo.InvariantCulture);
        }
    }
}
