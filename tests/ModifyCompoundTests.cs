/*
 * Each test builds ModifyCompoundWizardData for the MRM mode and, where a compound must already
 * exist, seeds the database through DBUpdater. It then either runs CompoundModifier.DoModify and
 * reopens the saved file, or calls LoadIonDetails and checks what it loaded into the wizard data.
 * The cases are adding a compound with a new group, editing one so its only group is dropped, and
 * reading back ions and retention times.
 */
using System.Linq;
using CMDB.ModifyCompound;
using CompoundDatabaseClassLibrary;
using CompoundDatabaseClassLibrary.Actions;
using WizardData;
using Xunit;

namespace CMDB.Tests
{
    /// <summary>
    /// The compound wizard's jobs, run through ModifyCompoundWizardData and CompoundModifier as
    /// IonDetailsMRMPage runs them. The ions themselves are written only through a path that
    /// reaches GlobalObjects, which cannot load here.
    /// </summary>
    public class ModifyCompoundTests
    {
        /// <summary>
        /// The same mode goes to both the wizard data and the modifier.
        /// </summary>
        private const CompoundDatabase.TransMode Mode = CompoundDatabase.TransMode.TM_MRM;

        [Fact]
        public void AddingACompoundInsertsItWithItsNewGroup()
        {
            CompoundDatabase db = TestDatabase.Create();
            // The adding test passes true here; the tests that work on a stored compound pass
            // false.
            ModifyCompoundWizardData data = new ModifyCompoundWizardData(true, Mode);
            data.CompoundDetails.Name = "Caffeine";
            data.CompoundDetails.Formula = "C8H10N4O2";
            data.CompoundDetailsChanged = true;
            // The group row has no ID. The asserts expect it to be inserted as a new group and
            // linked to the compound.
            data.Groups.Add(new GroupDataRow() { Name = "Stimulants" });

            // The modifier is disposed right after DoModify, before the file is reopened.
            using (CompoundModifier modifier = new CompoundModifier(data, db, Mode))
            {
                Assert.True(modifier.DoModify(false));
            }

            CompoundDatabase saved = TestDatabase.Saved();
            CompoundDataRow compound = (CompoundDataRow)TestDatabase.Filled(new CompoundDataset(), saved).Dic.Values.Single();
            Assert.Equal("C8H10N4O2", compound.Formula);
            GroupDataRow group = (GroupDataRow)TestDatabase.Filled(new GroupDataset(), saved).Dic.Values.Single();
            Assert.Equal("Stimulants", group.Name);
            CompoundsInGroupDataRow link = (CompoundsInGroupDataRow)TestDatabase.Filled(new CompoundsInGroupDataset(), saved).Dic.Values.Single();
            // The link row must carry the IDs both inserts got.
            Assert.Equal(new[] { compound.CompoundID, group.GroupID }, new[] { link.CompoundID, link.GroupID });
            Assert.Contains("Compound Caffeine added", data.Summary);
        }

        [Fact]
        public void ModifyingACompoundUpdatesItAndDeletesTheGroupItWasTheLastOf()
        {
            CompoundDatabase db = TestDatabase.Create();
            DBUpdater updater = new DBUpdater(db, null);
            CompoundAction compound = updater.ActionsFactory.CreateCompoundInsertAction();
            compound.Data["Name"] = "Caffeine";
            GroupAction group = updater.ActionsFactory.CreateGroupInsertAction();
            group.Data["Name"] = "Stimulants";
            CompoundsInGroupsAction link = updater.ActionsFactory.CreateCompoundInGroupsInsertAction();
            link.Data["CompoundID"] = compound;
            link.Data["GroupID"] = group;
            Assert.True(updater.RunActions());
            // GlobalDatabase.Groups is loaded after RunActions, so it holds the seeded group.
            GlobalDatabase.Groups = TestDatabase.Filled(new GroupDataset(), db);

            ModifyCompoundWizardData data = new ModifyCompoundWizardData(false, Mode);
            // The new details row keeps the stored CompoundID and name and sets Mass, a string
            // field, to "194.19".
            data.CompoundDetails = new CompoundDataRow() { CompoundID = compound.Data.Reference, Name = "Caffeine", Mass = "194.19" };
            data.CompoundDetailsChanged = true;
            data.CompoundGroups.CompoundID = data.CompoundID;
            // CompoundGroups gets the compound's stored link while data.Groups stays empty. The
            // asserts expect the link removed and, as Stimulants had no other compound, the group
            // deleted as well.
            data.CompoundGroups.FillFromDB(db);

            using (CompoundModifier modifier = new CompoundModifier(data, db, Mode))
            {
                Assert.True(modifier.DoModify(false));
            }

            CompoundDatabase saved = TestDatabase.Saved();
            Assert.Equal("194.19", ((CompoundDataRow)TestDatabase.Filled(new CompoundDataset(), saved).Dic.Values.Single()).Mass);
            Assert.Empty(TestDatabase.Filled(new CompoundsInGroupDataset(), saved).Dic);
            Assert.Empty(TestDatabase.Filled(new GroupDataset(), saved).Dic);
            Assert.Contains("Compound Caffeine removed from group Stimulants", data.Summary);
        }

        [Fact]
        public void LoadIonDetailsReadsTheIonsOfTheModeAndTheRetentionTimeOfEachAnalysis()
        {
            CompoundDatabase db = TestDatabase.Create();
            DBUpdater updater = new DBUpdater(db, null);
            CompoundAction compound = updater.ActionsFactory.CreateCompoundInsertAction();
            MRMAcquisitionDetailsAction transition = updater.ActionsFactory.CreateMRMAcquisitionDetailsInsertAction();
            transition.Data["ParentMass"] = 195.1;
            transition.Data["ProductMass"] = 138.0;
            IonDetailsAction mrmIon = updater.ActionsFactory.CreateIonDetailsInsertAction();
            mrmIon.Data["CompoundID"] = compound;
            // The MRM ion has IonModeID 1 and its only transition in AcquisitionDetails2, leaving
            // slot 1 empty.
            mrmIon.Data["IonModeID"] = 1;
            mrmIon.Data["AcquisitionDetails2"] = transition;
            mrmIon.Data["Type"] = (int)CompoundDatabase.TransMode.QUALIFIER_ION;
            IonDetailsAction sirIon = updater.ActionsFactory.CreateIonDetailsInsertAction();
            sirIon.Data["CompoundID"] = compound;
            sirIon.Data["IonModeID"] = 2;
            // The second ion is a target ion with IonModeID 2 and is expected not to be loaded in
            // MRM mode.
            sirIon.Data["Type"] = (int)CompoundDatabase.TransMode.TARGET_ION;
            AnalysisAction analysis = updater.ActionsFactory.CreateAnalysisInsertAction();
            // MethodID 7 is a bare number with no method row. Only the quantitation row with the
            // same MethodID gives this analysis its RT.
            analysis.Data["MethodID"] = 7;
            CompoundsInAnalysisAction inAnalysis = updater.ActionsFactory.CreateCompoundsInAnalysisInsertAction();
            inAnalysis.Data["AnalysisID"] = analysis;
            inAnalysis.Data["IonDetailsID"] = mrmIon;
            QuantitationDetailsAction otherMethod = updater.ActionsFactory.CreateQuantitationDetailsInsertAction();
            // The same ion under method 8, which no analysis uses, so its 9.5 must not appear.
            otherMethod.Data["MethodID"] = 8;
            otherMethod.Data["IonDetailsID"] = mrmIon;
            otherMethod.Data["RT"] = 9.5f;
            QuantitationDetailsAction quantitation = updater.ActionsFactory.CreateQuantitationDetailsInsertAction();
            quantitation.Data["MethodID"] = 7;
            quantitation.Data["IonDetailsID"] = mrmIon;
            quantitation.Data["RT"] = 2.25f;
            Assert.True(updater.RunActions());

            ModifyCompoundWizardData data = new ModifyCompoundWizardData(false, Mode);
            // Only CompoundID is set; it is all LoadIonDetails is given to find the compound's
            // rows.
            data.CompoundDetails = new CompoundDataRow() { CompoundID = compound.Data.Reference };
            data.LoadIonDetails(db);

            ModifyCompoundWizardData.IonDetailsData ion = data.IonDetails.Single().Value;
            // IonDetails is keyed 1, the IonModeID given to the MRM ion.
            Assert.Equal(1, data.IonDetails.Single().Key);
            Assert.Equal(mrmIon.Data.Reference, ion.ionDetailsID);
            // row[0] and row[1] follow AcquisitionDetails1 and AcquisitionDetails2: the empty slot
            // reads as null and the transition as the second entry.
            Assert.Null(ion.row[0]);
            Assert.Equal(transition.Data.Reference, ion.row[1].AcquisitionDetails_ID);
            Assert.Equal(138.0f, ion.row[1].AcquisitionDetails_ProductMass);
            // RetentionTimes is keyed by analysis ID. It holds 2.25 from method 7, the analysis's
            // method, and nothing from method 8.
            Assert.Equal(2.25f, data.RetentionTimes[analysis.Data.Reference].rt);
            Assert.Single(data.RetentionTimes);
        }
    }
}
