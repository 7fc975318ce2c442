/*
 * Builds an analysis on Method A and hangs several rows off it: a compound link, a method blob,
 * and a quantitation row with its quan ion. It also adds a second method on the same column. The
 * test then deletes the analysis and reopens the file. The asserts expect the analysis, its link,
 * its method and that method's blob, quantitation and quan ion rows to be gone. The other method,
 * the column, the compound and its ion must remain.
 */
using System.Collections.Generic;
using CMDB;
using CMDB.Delete;
using CompoundDatabaseClassLibrary;
using CompoundDatabaseClassLibrary.Actions;
using Xunit;

namespace CMDB.Tests
{
    /// <summary>
    /// The Delete wizard's analysis job, run through CompoundAnalysisDeleter as
    /// Delete.SelectAnalysesPage runs it.
    /// </summary>
    public class DeleteTests
    {
        [Fact]
        public void DeleteAnalysesRemovesTheAnalysisWithItsMethodAndKeepsItsCompounds()
        {
            // The deleter is given no database, and the test writes through GlobalDatabase.DB,
            // which Create has just pointed at the new file.
            TestDatabase.Create();
            DBUpdater updater = new DBUpdater(GlobalDatabase.DB, null);
            ColumnAction column = updater.ActionsFactory.CreateColumnInsertAction();
            MethodAction method = updater.ActionsFactory.CreateMethodInsertAction();
            method.Data["Name"] = "Method A";
            method.Data["ColumnID"] = column;
            // This method is used by no analysis but sits on the same column; it must be the one
            // method left afterwards.
            MethodAction otherMethod = updater.ActionsFactory.CreateMethodInsertAction();
            otherMethod.Data["ColumnID"] = column;
            AnalysisAction analysis = updater.ActionsFactory.CreateAnalysisInsertAction();
            analysis.Data["Name"] = "Analysis A";
            analysis.Data["MethodID"] = method;
            CompoundAction compound = updater.ActionsFactory.CreateCompoundInsertAction();
            IonDetailsAction ion = updater.ActionsFactory.CreateIonDetailsInsertAction();
            ion.Data["CompoundID"] = compound;
            CompoundsInAnalysisAction link = updater.ActionsFactory.CreateCompoundsInAnalysisInsertAction();
            link.Data["AnalysisID"] = analysis;
            link.Data["IonDetailsID"] = ion;
            updater.ActionsFactory.CreateMethodBlobInsertAction().Data["MethodID"] = method;
            QuanIonDetailsAction quanIon = updater.ActionsFactory.CreateQuanIonDetailsInsertAction();
            QuantitationDetailsAction quan = updater.ActionsFactory.CreateQuantitationDetailsInsertAction();
            quan.Data["MethodID"] = method;
            quan.Data["IonDetailsID"] = ion;
            quan.Data["QuanIonDetails1ID"] = quanIon;
            Assert.True(updater.RunActions());

            // Methods and QuanDS are loaded into GlobalDatabase after RunActions, so they hold the
            // rows just written. The deleter itself is handed only analysis rows.
            GlobalDatabase.Methods = new MethodsDataset();
            GlobalDatabase.Methods.FillFromDB(GlobalDatabase.DB);
            GlobalDatabase.QuanDS = new QuantitationDetailsDataSet();
            GlobalDatabase.QuanDS.FillFromDB(GlobalDatabase.DB);
            AnalysesDataset analyses = new AnalysesDataset();
            analyses.FillFromDB(GlobalDatabase.DB);

            using (CompoundAnalysisDeleter deleter = new CompoundAnalysisDeleter())
            {
                // The dataset is indexed by row ID, and analysis.Data.Reference holds the ID the
                // insert got.
                Assert.True(deleter.DeleteAnalyses(new List<AnalysesDataRow> { analyses[analysis.Data.Reference] }));
                Assert.Contains("Analysis Analysis A deleted", deleter.Summary);
                Assert.Contains("Method Method A deleted", deleter.Summary);
            }

            // A fresh CompoundDatabase on the same file checks what was saved, not what the
            // deleter holds in memory.
            CompoundDatabase saved = TestDatabase.Saved();
            Assert.Empty(TestDatabase.Filled(new AnalysesDataset(), saved).Dic);
            Assert.Empty(TestDatabase.Filled(new CompoundsInAnalysesDataSet(), saved).Dic);
            Assert.Empty(TestDatabase.Filled(new MethodBlobsDataset(), saved).Dic);
            Assert.Empty(TestDatabase.Filled(new QuantitationDetailsDataSet(), saved).Dic);
            Assert.Empty(TestDatabase.Filled(new QuanIonDetailsDataset(), saved).Dic);
            Assert.Equal(new[] { otherMethod.Data.Reference }, TestDatabase.Filled(new MethodsDataset(), saved).Dic.Keys);
            Assert.Single(TestDatabase.Filled(new ColumnDataset(), saved).Dic);
            Assert.Single(TestDatabase.Filled(new CompoundDataset(), saved).Dic);
            Assert.Single(TestDatabase.Filled(new IonDetailsDataSet(), saved).Dic);
        }
    }
}
