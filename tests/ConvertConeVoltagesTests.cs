/*
 * Seeds a new database with three acquisition rows, then analyzes them under a two-point mapping:
 * an MRM row at 30 V tied to Caffeine's ion, an MRM row at 10 V tied to no ion, and an SIR row at
 * 30 V. The asserts fix which rows become items, which of them need converting, the values they
 * get and the text of the summary and its header.
 */
using System.Collections.Generic;
using System.Linq;
using CMDB.ConvertConeVoltages;
using CompoundDatabaseClassLibrary;
using CompoundDatabaseClassLibrary.Actions;
using ConeVoltageConversionClassLibrary;
using WizardData;
using Xunit;

namespace CMDB.Tests
{
    /// <summary>
    /// The cone voltage conversion job's analysis, run through ConeVoltageConversionAnalyzer as
    /// ConvertStylePage runs it; the converter itself reads the mode from GlobalObjects, which
    /// cannot load here.
    /// </summary>
    public class ConvertConeVoltagesTests
    {
        [Fact]
        public void TheAnalyzerListsTheConeVoltagesOfTheModeThatTheMappingChanges()
        {
            CompoundDatabase db = TestDatabase.Create();
            DBUpdater updater = new DBUpdater(db, null);
            CompoundAction compound = updater.ActionsFactory.CreateCompoundInsertAction();
            compound.Data["Name"] = "Caffeine";
            MRMAcquisitionDetailsAction changes = updater.ActionsFactory.CreateMRMAcquisitionDetailsInsertAction();
            changes.Data["CV"] = 30;
            MRMAcquisitionDetailsAction stays = updater.ActionsFactory.CreateMRMAcquisitionDetailsInsertAction();
            stays.Data["CV"] = 10;
            // The SIR row shares the 30 V of the changing MRM row. AllItems is expected to hold 2,
            // the two MRM rows, so this row is left out.
            updater.ActionsFactory.CreateSIRAcquisitionDetailsInsertAction().Data["CV"] = 30;
            IonDetailsAction ion = updater.ActionsFactory.CreateIonDetailsInsertAction();
            ion.Data["CompoundID"] = compound;
            ion.Data["AcquisitionDetails1"] = changes;
            ion.Data["Type"] = (int)CompoundDatabase.TransMode.QUALIFIER_ION;
            Assert.True(updater.RunActions());

            PreConversionWizardData data = new PreConversionWizardData();
            data.ConversionProvider = new ConversionProvider<ConeVoltageConversionItem>();
            // The points (10, 10) and (20, 30) give a slope of 2. 10 V maps to itself and is not
            // ready for conversion. The expected 50 V for 30 V is the line carried past the last
            // point: 30 + (30 − 20) × 2.
            data.ConversionProvider.InstrumentMapping = new InstrumentMapping("Doubled above 10",
                new[] { new KeyValuePair<float, float>(10, 10), new KeyValuePair<float, float>(20, 30) });
            ConeVoltageConversionAnalyzer analyzer = new ConeVoltageConversionAnalyzer(data);
            analyzer.Analyze(db, false);

            Assert.True(analyzer.IsConversionRequired);
            ConeVoltageConversionItem item = analyzer.ConversionAnalysisData.ReadyForConversionItems.Single();
            // Key is the row ID the insert got. The voltages are floats, so 30f and 50f must be
            // written as floats for the boxed values to compare equal.
            Assert.Equal(new object[] { changes.Data.Reference, "Caffeine", 30f, 50f }, new object[] { item.Key, item.Compound, item.OriginalValue, item.ConvertedValue });
            Assert.Equal(2, analyzer.ConversionAnalysisData.AllItems.Count);
            Assert.Contains("Caffeine: 30 V to 50 V", analyzer.Summary);
            Assert.Contains("Doubled above 10", data.SummaryHeader);
        }
    }
}
