using System.Collections.Generic;
using System.IO;
using System.Text;
using CompoundDatabaseClassLibrary;
using ConeVoltageConversionClassLibrary;
using ResourceClassLibrary;
using WizardData;

namespace CMDB.ConvertConeVoltages
{
    /// <summary>
    /// Works out which stored cone voltages of the database's mode the chosen mapping changes,
    /// before anything is converted.
    /// </summary>
    public class ConeVoltageConversionAnalyzer
    {
        private PreConversionWizardData data;
        private bool isConversionRequired = false;
        private string summary = "";
        private ConversionAnalysisData<ConeVoltageConversionItem> conversionAnalysisData;

        /// <summary>
        /// Creates the analyzer of the conversion the wizard data's provider works out.
        /// </summary>
        public ConeVoltageConversionAnalyzer(PreConversionWizardData data)
        {
            this.data = data;
        }

        /// <summary>
        /// Whether any stored cone voltage changes.
        /// </summary>
        public bool IsConversionRequired
        {
            get
            {
                return isConversionRequired;
            }
        }

        /// <summary>
        /// What changes, for the page that asks whether to convert.
        /// </summary>
        public string Summary
        {
            get
            {
                return summary;
            }
        }

        /// <summary>
        /// The stored cone voltages and those they convert to.
        /// </summary>
        public ConversionAnalysisData<ConeVoltageConversionItem> ConversionAnalysisData
        {
            get
            {
                return conversionAnalysisData;
            }
        }

        /// <summary>
        /// Works out the conversion of the open database, in its mode.
        /// </summary>
        public void StartProcess()
        {
            Analyze(GlobalDatabase.DB, CompoundDatabase.IsSIR(GlobalObjects.OptionsMode));
        }

        /// <summary>
        /// Works out the conversion of the SIR acquisition rows of db when sirMode is set, of its
        /// MRM rows otherwise, and sets the summary and its header.
        /// </summary>
        internal void Analyze(CompoundDatabase db, bool sirMode)
        {
            CompoundDataset compounds = new CompoundDataset();
            compounds.FillFromDB(db);
            IonDetailsDataSet ions = new IonDetailsDataSet();
            ions.FillFromDB(db);
            Dictionary<int, string> compoundOfRow = new Dictionary<int, string>();
            foreach (IonDetailsDataRow ion in ions.Dic.Values)
            {
                if (CompoundDatabase.IsSIR((CompoundDatabase.TransMode)ion.Type) == sirMode && compounds.Contains(ion.CompoundID))
                {
                    foreach (int row in new int[] { ion.AcquisitionDetails1, ion.AcquisitionDetails2, ion.AcquisitionDetails3, ion.AcquisitionDetails4, ion.AcquisitionDetails5 })
                    {
                        compoundOfRow[row] = compounds[ion.CompoundID].Name;
                    }
                }
            }

            List<ConeVoltageConversionItem> items = new List<ConeVoltageConversionItem>();
            Dataset rows = sirMode ? (Dataset)new SIRAcquisitionDetailsDataSet() : new MRMAcquisitionDetailsDataSet();
            rows.FillFromDB(db);
            foreach (KeyValuePair<int, DataRow> row in rows.Dic)
            {
                float cv = sirMode ? ((SIRAcquisitionDetailsDataRow)row.Value).CV : ((MRMAcquisitionDetailsDataRow)row.Value).CV;
                string compound;
                compoundOfRow.TryGetValue(row.Key, out compound);
                items.Add(new ConeVoltageConversionItem(row.Key, compound ?? "", cv));
            }
            conversionAnalysisData = data.ConversionProvider.Analyze(items);
            List<ConeVoltageConversionItem> changing = conversionAnalysisData.ReadyForConversionItems;
            isConversionRequired = changing.Count > 0;

            data.SummaryHeader = string.Format(ResourceMgr.GetString("ConeVoltageConversionSummary_Header"), data.ConversionProvider.InstrumentMapping, Path.GetFileNameWithoutExtension(GlobalDatabase.DBName));
            StringBuilder text = new StringBuilder();
            text.AppendLine(data.SummaryHeader);
            text.AppendLine(string.Format(ResourceMgr.GetString("ConeVoltageConversionSummary_Changes"), changing.Count, items.Count));
            foreach (ConeVoltageConversionItem item in changing)
            {
                text.AppendLine(string.Format(ResourceMgr.GetString("ConeVoltageConversionSummary_Item"), item.Compound, item.OriginalValue, item.ConvertedValue));
            }
            summary = text.ToString();
        }
    }
}
