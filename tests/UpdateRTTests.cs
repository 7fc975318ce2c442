/*
 * Tests for the retention time wizard's jobs, driven through RTUpdater's static methods. The
 * database tests insert rows with DBUpdater, load them into GlobalDatabase, run DoRTUpdates and
 * read the saved copy back. The calculation tests build a wizard from pairs of old and new RT
 * strings, run one calculation, and compare the new RT strings it writes into each context.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using CMDB.UpdateRT;
using CompoundDatabaseClassLibrary;
using CompoundDatabaseClassLibrary.Actions;
using WizardData;
using Xunit;

namespace CMDB.Tests
{
    /// <summary>
    /// The retention time wizard's jobs and the calculations they rest on, run through RTUpdater
    /// as its pages run it.
    /// </summary>
    public class UpdateRTTests
    {
        public UpdateRTTests()
        {
            // Expected RTs are compared as formatted strings such as "5.300", so the culture is
            // fixed to keep the decimal separator a period.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        /// <summary>
        /// Takes RTs two at a time, old then new, so the array needs an even length; an empty new
        /// RT marks a compound the calculation is to fill in.
        /// </summary>
        private static UpdateRTWizard Wizard(UpdateRTWizard.UpdateType type, params string[] oldAndNewRTs)
        {
            UpdateRTWizard data = new UpdateRTWizard();
            data.Type = type;
            for (int i = 0; i < oldAndNewRTs.Length; i += 2)
            {
                // References are i + 1, so the pairs get 1, 3, 5 and so on, and names carry the
                // same even index.
                UpdateRTWizard.CompoundRTContext context = new UpdateRTWizard.CompoundRTContext("Compound " + i, oldAndNewRTs[i], i + 1);
                context.NewRT = oldAndNewRTs[i + 1];
                data.CompoundRTs.Add(context);
            }
            return data;
        }

        private static string[] NewRTs(UpdateRTWizard data)
        {
            return data.CompoundRTs.Select(context => context.NewRT).ToArray();
        }

        [Fact]
        public void EditedRetentionTimesAreWrittenToTheirQuantitationRows()
        {
            CompoundDatabase db = TestDatabase.Create();
            DBUpdater updater = new DBUpdater(db, null);
            QuantitationDetailsAction edited = updater.ActionsFactory.CreateQuantitationDetailsInsertAction();
            edited.Data["RT"] = 2.0f;
            QuantitationDetailsAction unchanged = updater.ActionsFactory.CreateQuantitationDetailsInsertAction();
            unchanged.Data["RT"] = 3.0f;
            Assert.True(updater.RunActions());
            // The inserted rows are loaded into the global dataset before DoRTUpdates runs, so the
            // update finds them by reference.
            GlobalDatabase.QuanDS = TestDatabase.Filled(new QuantitationDetailsDataSet(), db);

            UpdateRTWizard data = new UpdateRTWizard();
            // Only the first context gets a new RT; the second keeps its old value and its saved
            // row should keep 3.0.
            data.CompoundRTs.Add(new UpdateRTWizard.CompoundRTContext("A", "2.000", edited.Data.Reference) { NewRT = "2.500" });
            data.CompoundRTs.Add(new UpdateRTWizard.CompoundRTContext("B", "3.000", unchanged.Data.Reference));
            Assert.True(RTUpdater.DoRTUpdates(data));

            QuantitationDetailsDataSet saved = TestDatabase.Filled(new QuantitationDetailsDataSet(), TestDatabase.Saved());
            Assert.Equal(2.5f, saved[edited.Data.Reference].QuantitationDetails_RT);
            Assert.Equal(3.0f, saved[unchanged.Data.Reference].QuantitationDetails_RT);
        }

        [Fact]
        public void MatchingChromatographyCarriesAnRTToMethodsOfTheSameGUIDAndSkipsAnUnreadableOne()
        {
            CompoundDatabase db = TestDatabase.Create();
            DBUpdater updater = new DBUpdater(db, null);
            MethodAction method = updater.ActionsFactory.CreateMethodInsertAction();
            method.Data["GUID"] = "same";
            MethodAction sibling = updater.ActionsFactory.CreateMethodInsertAction();
            sibling.Data["GUID"] = "same";
            AnalysisAction analysis = updater.ActionsFactory.CreateAnalysisInsertAction();
            analysis.Data["MethodID"] = method;
            // Rows 0 and 1 belong to the analysed method and rows 2 and 3 to its sibling; i % 2 +
            // 1 pairs row 0 with row 2 on ion 1 and row 1 with row 3 on ion 2.
            QuantitationDetailsAction[] rows = new QuantitationDetailsAction[4];
            for (int i = 0; i < rows.Length; i++)
            {
                rows[i] = updater.ActionsFactory.CreateQuantitationDetailsInsertAction();
                rows[i].Data["MethodID"] = i < 2 ? method : sibling;
                rows[i].Data["IonDetailsID"] = i % 2 + 1;
                rows[i].Data["RT"] = 2.0f;
            }
            Assert.True(updater.RunActions());
            GlobalDatabase.QuanDS = TestDatabase.Filled(new QuantitationDetailsDataSet(), db);
            GlobalDatabase.Methods = TestDatabase.Filled(new MethodsDataset(), db);
            // The analyses dataset is a private static field, so reflection sets it.
            typeof(GlobalDatabase).GetField("analyses", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, TestDatabase.Filled(new AnalysesDataset(), db));

            UpdateRTWizard data = new UpdateRTWizard();
            data.MatchingChromatography = true;
            data.AnalysisID = analysis.Data.Reference;
            data.CompoundRTs.Add(new UpdateRTWizard.CompoundRTContext("A", "2.000", rows[0].Data.Reference) { NewRT = "2.500" });
            // "x" cannot be read as a number, so rows 1 and 3 should keep 2.0.
            data.CompoundRTs.Add(new UpdateRTWizard.CompoundRTContext("B", "2.000", rows[1].Data.Reference) { NewRT = "x" });
            Assert.True(RTUpdater.DoRTUpdates(data));

            QuantitationDetailsDataSet saved = TestDatabase.Filled(new QuantitationDetailsDataSet(), TestDatabase.Saved());
            // Row 0's change reaches row 2, which has the same ion on the method sharing the GUID.
            Assert.Equal(new[] { 2.5f, 2.0f, 2.5f, 2.0f }, rows.Select(row => saved[row.Data.Reference].QuantitationDetails_RT));
            Assert.Equal(new[] { method.Data.Reference, sibling.Data.Reference }, data.MethodsModified);

            // Leaves only the unreadable context: the call still succeeds but modifies no method.
            data.CompoundRTs.RemoveAll(context => context.NewRT != "x");
            data.MethodsModified.Clear();
            Assert.True(RTUpdater.DoRTUpdates(data));
            Assert.Empty(data.MethodsModified);
        }

        [Fact]
        public void NothingToUpdateIsRefused()
        {
            // A wizard with no compounds makes DoRTUpdates return false.
            Assert.False(RTUpdater.DoRTUpdates(new UpdateRTWizard()));
        }

        [Fact]
        public void TheFormulaGivesMTimesTheOldRTPlusCNotBelowZeroAndAPositiveMOnly()
        {
            UpdateRTWizard data = Wizard(UpdateRTWizard.UpdateType.UT_EDIT_ONLY, "5.000", "", "0.100", "");
            // 1.1 × 5.000 − 0.2 gives 5.300; 1.1 × 0.100 − 0.2 gives −0.09, which is clamped to
            // 0.000.
            RTUpdater.ApplyMXPlusC(data, 1.1f, -0.2f);
            Assert.Equal(new[] { "5.300", "0.000" }, NewRTs(data));

            // A zero slope is refused, and each new RT goes back to its old value.
            RTUpdater.ApplyMXPlusC(data, 0.0f, 1.0f);
            Assert.Equal(new[] { "5.000", "0.100" }, NewRTs(data));
        }

        [Fact]
        public void LinearInterpolationFitsTheLineThroughTheChangedRTs()
        {
            // Only the changed pairs (2.0, 2.1) and (4.0, 4.3) are fitted: m = 2.2 / 2.0 = 1.1 and
            // c = 2.1 − 2.2 = −0.1. The row with no new RT is left out.
            UpdateRTWizard data = Wizard(UpdateRTWizard.UpdateType.UT_INTERP_LINEAR, "2.000", "2.100", "4.000", "4.300", "6.000", "");
            float m;
            float c;
            RTUpdater.CalculateRegressionLine(data, out m, out c);
            Assert.Equal(1.1f, m, 4);
            Assert.Equal(-0.1f, c, 4);
        }

        [Fact]
        public void PointInterpolationPlacesCompoundsBetweenAndOutsideTheReferences()
        {
            // The references are 2.0 → 2.1 (delta 0.1) and 4.0 → 4.3 (delta 0.3); 3.0 lies between
            // them and gets 3.2 in both modes.
            string[] rts = { "1.000", "", "2.000", "2.100", "3.000", "", "4.000", "4.300", "5.000", "" };

            UpdateRTWizard last = Wizard(UpdateRTWizard.UpdateType.UT_INTERP_POINT_LAST, rts);
            RTUpdater.CalculatePointInterpolation(last);
            // In LAST mode a compound outside the references takes the delta of the nearest one:
            // 1.0 + 0.1 and 5.0 + 0.3.
            Assert.Equal(new[] { "1.100", "2.100", "3.200", "4.300", "5.300" }, NewRTs(last));

            UpdateRTWizard all = Wizard(UpdateRTWizard.UpdateType.UT_INTERP_POINT_ALL, rts);
            RTUpdater.CalculatePointInterpolation(all);
            // In ALL mode outside compounds follow the line through the references, 1.1x − 0.1:
            // 1.0 stays 1.000 and 5.0 becomes 5.400.
            Assert.Equal(new[] { "1.000", "2.100", "3.200", "4.300", "5.400" }, NewRTs(all));
        }

        [Fact]
        public void PointInterpolationWithOneReferenceOnASideLeavesTheLineRuleUnchanged()
        {
            // With a single reference there is no line to extend, so the unchanged compound keeps
            // 1.000.
            UpdateRTWizard data = Wizard(UpdateRTWizard.UpdateType.UT_INTERP_POINT_ALL, "1.000", "", "2.000", "2.500");
            RTUpdater.CalculatePointInterpolation(data);
            Assert.Equal(new[] { "1.000", "2.500" }, NewRTs(data));
        }

        [Fact]
        public void AContextReportsItsChangeAndItsDelta()
        {
            UpdateRTWizard.CompoundRTContext context = new UpdateRTWizard.CompoundRTContext("A", "2.000", 1);
            List<UpdateRTWizard.CompoundRTContext> updated = new List<UpdateRTWizard.CompoundRTContext>();
            context.RTUpdated += updated.Add;
            // DeltaT is empty until a new RT is set.
            Assert.Equal("", context.DeltaT);
            context.NewRT = "1.750";
            // DeltaT is the new RT minus the old one, 1.750 − 2.000 = −0.250, written to three
            // decimals.
            Assert.Equal("-0.250", context.DeltaT);
            // Setting NewRT raised RTUpdated once, passing the context itself.
            Assert.Equal(new[] { context }, updated);
        }
    }
}
