/*
 * Queues database delete actions for a selection of compounds or analyses, plus the related rows
 * the deletion leaves unused: groups, ion and acquisition details, quantitation details, compound
 * types, methods, method blobs, columns and column parts. Each public delete call starts a fresh
 * summary. It creates actions from the shared updater's factory, fills in their keys and ends with
 * one RunActions call whose result it returns. DeleteCompounds first collects the ion IDs. It then
 * passes orphaned analyses to the private DeleteAnalyses path, which creates more actions from the
 * same updater and leaves running them to DeleteCompounds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;

using CompoundDatabaseClassLibrary;
using CompoundDatabaseClassLibrary.Actions;

using WizardData;

using CMDB.WizardFramework;


namespace CMDB.Delete
{
    public class CompoundAnalysisDeleter : IDisposable
    {

        /// <summary>
        /// Null until the first delete call, which is why Summary falls back to an empty string.
        /// Each public delete call replaces it, while the orphaned-analysis path appends to the one
        /// already started.
        /// </summary>
        StringBuilder summaryBuilder;

        /// <summary>
        /// Every action in this class comes from this updater's ActionsFactory. Calling RunActions
        /// on it is the only step that does more than fill in action keys. It is built once per
        /// instance from the global database and its dataset refresh callback.
        /// </summary>
        DBUpdater updater = new DBUpdater(GlobalDatabase.DB, GlobalDatabase.RefreshDatasets);

        //keep a record of any compounds/iondetails_id that will be deleted
        List<int> compoundsToBeDeleted = new List<int>(), ionDetailsToBeDeleted = new List<int>();
        /// <summary>
        /// Unlike the two lists above, this one is never cleared. A group queued in one
        /// DeleteCompounds call is therefore skipped by RemoveOrphanedGroups in every later call on
        /// the same instance.
        /// </summary>
        List<int> groupsDeleted = new List<int>();

        public string Summary
        {
            get
            {
                return summaryBuilder != null ? summaryBuilder.ToString() : "";
            }
        }

        /// <summary>
        /// Only drops the updater reference. The delete methods dereference it, so an instance
        /// can't be used for deleting after Dispose.
        /// </summary>
        public void Dispose()
        {
            updater = null;
        }


        #region Compounds

        /// <summary>
        /// Returns false for a null list without touching the summary; otherwise it returns the
        /// result of RunActions. An empty list still resets the summary and calls RunActions.
        /// </summary>
        public bool DeleteCompounds(List<CompoundDataRow> selectedItems)
        {
            if (selectedItems == null)
            {
                return false;
            }

            summaryBuilder = new StringBuilder();

            // Both lists are cleared on each call. compoundsToBeDeleted feeds the group orphan
            // check and ionDetailsToBeDeleted feeds the analysis orphan check, so neither may
            // carry IDs from an earlier selection.
            compoundsToBeDeleted.Clear();
            ionDetailsToBeDeleted.Clear();

            // Every selected ID is listed before the main loop. When RemoveOrphanedGroups checks
            // the first compound, it already treats group members later in the selection as going
            // away.
            foreach (var compound in selectedItems)
            {
                compoundsToBeDeleted.Add(compound.CompoundID);
            }

            // A single dataset collects the ion IDs of every compound handled in the loop below,
            // through DeleteIonAndAcquisitionDetails.
            QuantitationDetailsDataSet quanDetailsDS = new QuantitationDetailsDataSet();

            foreach (CompoundDatabaseClassLibrary.CompoundDataRow compound in selectedItems)
            {
                int id = compound.CompoundID;

                IonDetailsDataSet ionDetailsDS = new IonDetailsDataSet() { CompoundID = id };
                ionDetailsDS.FillFromDB(GlobalDatabase.DB);

                // The compound delete is queued only when every ion matches the current mode. For
                // example, in SIR mode a compound with one SIR ion and one non-SIR ion keeps its
                // compound row, but the group link, orphaned group and ion detail steps below
                // still run for it.
                bool allSameMode = true;
                foreach (IonDetailsDataRow ionDetail in ionDetailsDS.Dic.Values)
                {
                    //if the whole database in SIR and some of the ions in a compound are SIR but some are not,
                    //then we cannot delete this compound
                    if (GlobalObjects.OptionsMode.IsSIR() &&
                        !((CompoundDatabase.TransMode)ionDetail.Type).IsSIR())
                    {
                        allSameMode = false;
                        break;
                    }

                    if (GlobalObjects.OptionsMode.IsMRM() &&
                       !((CompoundDatabase.TransMode)ionDetail.Type).IsMRM())
                    {
                        allSameMode = false;
                        break;
                    }
                }

                //no-longer want it to delete if it will be empty!
                compoundsToBeDeleted.Remove(id);

                //if all ions are in the same mode, the compound can be deleted
                if (allSameMode)
                {
                    CompoundAction compAction = updater.ActionsFactory.CreateCompoundDeleteAction();
                    compAction.Data["CompoundID"] = id;

                    summaryBuilder.AppendFormat("Compound {0} deleted", compound.Name);
                    summaryBuilder.AppendLine();
                }

                // Created for every selected compound, whether or not allSameMode held, and keyed
                // by compound ID.
                CompoundsInGroupsAction cigAction = updater.ActionsFactory.CreateCompoundInGroupsDeleteAction();
                cigAction.Data["CompoundID"] = id;

                // Runs after the compound's own ID has been taken out of compoundsToBeDeleted.
                // RemoveOrphanedGroups handles the current compound by comparing against its
                // parameter, so the list only matters here for the other selected compounds.
                RemoveOrphanedGroups(id);

                //well, if the ions/drugtypes/quanDetails are entirely new to one
                //of these compounds, we can delete them as well
                DeleteIonAndAcquisitionDetails(quanDetailsDS, id);

                // Re-adding the ID restores the full selection for the next compound's group
                // check.
                compoundsToBeDeleted.Add(id);
            }
            // The quantitation details are filled only after the loop, once IonDetailIDs holds
            // every ion of every selected compound, so one query covers the whole selection. With
            // no ion to delete there is nothing to query: an empty list would read every row.
            if (quanDetailsDS.IonDetailIDs.Count > 0)
            {
                quanDetailsDS.FillFromDB(GlobalDatabase.DB);
                DeleteQuantitationDetails(quanDetailsDS);
            }

            //now check analyses for orphans


            List<int> analysesToBeDeleted = new List<int>();
            // This pass needs ionDetailsToBeDeleted to be complete, so it runs only after every
            // selected compound has been processed.
            foreach (CompoundDatabaseClassLibrary.CompoundDataRow compound in selectedItems)
            {
                AnalysesForCompoundDataset analysesForCompoundDS = new AnalysesForCompoundDataset(GlobalObjects.OptionsMode) { CompoundID = compound.CompoundID };
                analysesForCompoundDS.FillFromDB(GlobalDatabase.DB);

                foreach (AnalysesForCompoundDataRow analysesForCompound in analysesForCompoundDS.Dic.Values)
                {

                    int id = analysesForCompound.AnalysisID;
                    
                    CompoundsInAnalysesDataSet cia = new CompoundsInAnalysesDataSet(id);
                    cia.FillFromDB(GlobalDatabase.DB);

                    // An analysis is orphaned when every one of its compound-in-analysis rows uses
                    // an ion detail queued above. For example, analysis 7 with ion rows 10 and 11
                    // is deleted when both are listed, but kept if it also has row 12. An analysis
                    // with no rows keeps deleteAnalysis true and is deleted.
                    bool deleteAnalysis = true;
                    foreach (CompoundsInAnalysesDataRow ciaRow in cia.Dic.Values)
                    {
                        //if an iondetails in this analysis is not being 
                        //deleted, we cannot delete the analysis
                        if (!ionDetailsToBeDeleted.Contains(ciaRow.IonDetailsID))
                        {
                            //the analysis must still contain this compound
                            deleteAnalysis = false;
                            break;
                        }
                    }

                    if (deleteAnalysis)
                    {
                        // Several selected compounds can share one analysis, so each ID is added
                        // once.
                        if (!analysesToBeDeleted.Contains(id))
                            analysesToBeDeleted.Add(id);
                    }
                }
            }

            // The int overload appends to the current summary and does not run the actions, so the
            // single RunActions below covers the compound and analysis deletes together.
            if (analysesToBeDeleted.Count > 0)
                DeleteAnalyses(analysesToBeDeleted);

            return updater.RunActions();
        }


        /// <summary>
        /// Remove orphaned groups:
        /// Get the list of groups this compound is in.
        /// Check the groups for compounds.
        /// Delete if a compound is not in this group, or one of the compounds
        /// to be deleted in this process.
        /// </summary>
        /// <param name="compoundID"></param>
        private void RemoveOrphanedGroups(int compoundID)
        {
            //get the groups of this compound
            CompoundsInGroupDataset cigDataset = new CompoundsInGroupDataset() { CompoundID = compoundID };
            cigDataset.FillFromDB(GlobalDatabase.DB);

            List<int> groupsContainingThisCompound = new List<int>();

            // Groups already queued, by this call or an earlier one, are skipped so no group gets
            // a second delete action or summary line.
            foreach (CompoundsInGroupDataRow cigrow in cigDataset.Dic.Values)
            {
                if (!groupsDeleted.Contains(cigrow.GroupID))
                {
                    //keep track of the groups containing this compound
                    groupsContainingThisCompound.Add(cigrow.GroupID);
                }
            }

            //get all compounds in groups now
            cigDataset.CompoundID = -1;
            cigDataset.FillFromDB(GlobalDatabase.DB);

            // A candidate group survives as soon as one row links it to a compound that is neither
            // this one nor in compoundsToBeDeleted. For example, group 3 holding compounds 1 and
            // 2, both selected, is deleted while processing 1 and skipped for 2 through
            // groupsDeleted. If it also held unselected compound 5, it would be kept.
            foreach (CompoundsInGroupDataRow cigrow in cigDataset.Dic.Values)
            {
                if (groupsContainingThisCompound.Contains(cigrow.GroupID))
                {
                    //if there is an entry with this group that is NOT in the group of this compound
                    //or in the group of compounds to be deleted, it is NOT orphaned & shouldn't be deleted
                    if (cigrow.CompoundID != compoundID)
                    {
                        if (!compoundsToBeDeleted.Contains(cigrow.CompoundID))
                            groupsContainingThisCompound.Remove(cigrow.GroupID);
                    }
                }
            }

            // The groups left are those whose every member is being deleted. The name for the
            // summary line is read from the cached GlobalDatabase.Groups.
            foreach (int groupID in groupsContainingThisCompound)
            {
                GroupAction groupAction = updater.ActionsFactory.CreateGroupDeleteAction();

                groupAction.Data["GroupsID"] = groupID;

                summaryBuilder.AppendFormat("Group {0} deleted, no-longer used", GlobalDatabase.Groups[groupID].Name);
                summaryBuilder.AppendLine();

                groupsDeleted.Add(groupID);
            }
        }

        /// <summary>
        /// Queues deletes for the compound's ion details, their acquisition details and their
        /// compound-in-analysis links. Each ion ID is recorded in two places: in
        /// quanDetailsDS.IonDetailIDs, so the later quantitation fill selects its rows, and in
        /// ionDetailsToBeDeleted, for the analysis orphan check.
        /// </summary>
        private void DeleteIonAndAcquisitionDetails(QuantitationDetailsDataSet quanDetailsDS, int compoundID)
        {
            // Unlike the dataset used for the mode check in DeleteCompounds, this one is built
            // with the current options mode.
            IonDetailsDataSet ionDetailsDS = new IonDetailsDataSet(GlobalObjects.OptionsMode) { CompoundID = compoundID };
            ionDetailsDS.FillFromDB(GlobalDatabase.DB);

            foreach (IonDetailsDataRow ionDetail in ionDetailsDS.Dic.Values)
            {
                IonDetailsAction idAction = updater.ActionsFactory.CreateIonDetailsDeleteAction();
                idAction.Data["IonDetailsID"] = ionDetail.IonDetailsID;

                quanDetailsDS.IonDetailIDs.Add(ionDetail.IonDetailsID);
                ionDetailsToBeDeleted.Add(ionDetail.IonDetailsID);

                // Tests the bit with value 2 of the options mode. When it is set, every slot gets
                // an MRM acquisition delete action; otherwise every slot gets a SIR one. The
                // result is the same for every ion.
                bool isMRM = ((int)GlobalObjects.OptionsMode & 2) > 0;
                // Each ion has up to five acquisition detail slots; a slot holding zero or a
                // negative ID is skipped.
                if (ionDetail.AcquisitionDetails1 > 0)
                {
                    AcquisitionDetailsAction adAction = !isMRM ? updater.ActionsFactory.CreateSIRAcquisitionDetailsDeleteAction() : updater.ActionsFactory.CreateMRMAcquisitionDetailsDeleteAction();
                    adAction.Data["AcquisitionDetailsID"] = ionDetail.AcquisitionDetails1;
                }
                if (ionDetail.AcquisitionDetails2 > 0)
                {
                    AcquisitionDetailsAction adAction = !isMRM ? updater.ActionsFactory.CreateSIRAcquisitionDetailsDeleteAction() : updater.ActionsFactory.CreateMRMAcquisitionDetailsDeleteAction();
                    adAction.Data["AcquisitionDetailsID"] = ionDetail.AcquisitionDetails2;
                }
                if (ionDetail.AcquisitionDetails3 > 0)
                {
                    AcquisitionDetailsAction adAction = !isMRM ? updater.ActionsFactory.CreateSIRAcquisitionDetailsDeleteAction() : updater.ActionsFactory.CreateMRMAcquisitionDetailsDeleteAction();
                    adAction.Data["AcquisitionDetailsID"] = ionDetail.AcquisitionDetails3;
                }
                if (ionDetail.AcquisitionDetails4 > 0)
                {
                    AcquisitionDetailsAction adAction = !isMRM ? updater.ActionsFactory.CreateSIRAcquisitionDetailsDeleteAction() : updater.ActionsFactory.CreateMRMAcquisitionDetailsDeleteAction();
                    adAction.Data["AcquisitionDetailsID"] = ionDetail.AcquisitionDetails4;
                }
                if (ionDetail.AcquisitionDetails5 > 0)
                {
                    AcquisitionDetailsAction adAction = !isMRM ? updater.ActionsFactory.CreateSIRAcquisitionDetailsDeleteAction() : updater.ActionsFactory.CreateMRMAcquisitionDetailsDeleteAction();
                    adAction.Data["AcquisitionDetailsID"] = ionDetail.AcquisitionDetails5;
                }

                // Keyed by ion ID. This is why the orphaned-analysis path of DeleteAnalyses does
                // not queue its own link delete keyed by analysis.
                CompoundsInAnalysisAction cinAction = updater.ActionsFactory.CreateCompoundsInAnalysisDeleteAction();
                cinAction.Data["IonDetailsID"] = ionDetail.IonDetailsID;
            }
        }

        /// <summary>
        /// The dataset must already be filled, either by ion IDs from DeleteCompounds or by method
        /// ID from DeleteAnalyses. For each row it queues the row, its quan ion details with
        /// positive IDs, and its compound type when no other row uses that type.
        /// </summary>
        private void DeleteQuantitationDetails(QuantitationDetailsDataSet quanDetailsDS)
        {
            foreach (QuantitationDetailsDataRow qdOld in quanDetailsDS.Dic.Values)
            {
                QuantitationDetailsAction quanDetailsAction = updater.ActionsFactory.CreateQuantitationDetailsDeleteAction();
                quanDetailsAction.Data["QuantitationDetailsID"] = qdOld.QuantitationDetails_ID;

                if (qdOld.QuanIonDetails_ID1 > 0)
                {
                    QuanIonDetailsAction qdAction = updater.ActionsFactory.CreateQuanIonDetailsDeleteAction();
                    qdAction.Data["QuanIonDetailsID"] = qdOld.QuanIonDetails_ID1;
                }
                if (qdOld.QuanIonDetails_ID2 > 0)
                {
                    QuanIonDetailsAction qdAction = updater.ActionsFactory.CreateQuanIonDetailsDeleteAction();
                    qdAction.Data["QuanIonDetailsID"] = qdOld.QuanIonDetails_ID2;
                }
                if (qdOld.QuanIonDetails_ID3 > 0)
                {
                    QuanIonDetailsAction qdAction = updater.ActionsFactory.CreateQuanIonDetailsDeleteAction();
                    qdAction.Data["QuanIonDetailsID"] = qdOld.QuanIonDetails_ID3;
                }
                if (qdOld.QuanIonDetails_ID4 > 0)
                {
                    QuanIonDetailsAction qdAction = updater.ActionsFactory.CreateQuanIonDetailsDeleteAction();
                    qdAction.Data["QuanIonDetailsID"] = qdOld.QuanIonDetails_ID4;
                }
                if (qdOld.QuanIonDetails_ID5 > 0)
                {
                    QuanIonDetailsAction qdAction = updater.ActionsFactory.CreateQuanIonDetailsDeleteAction();
                    qdAction.Data["QuanIonDetailsID"] = qdOld.QuanIonDetails_ID5;
                }


                bool noMoreOfThisCompoundType = true;
                // Scans the cached GlobalDatabase.QuanDS, where rows that are themselves in
                // quanDetailsDS don't count as users. For example, type 4 used only by rows 20 and
                // 21, both in the set, is deleted, with one delete action created by each of the
                // two rows. If row 22, outside the set, also uses type 4, it is kept.
                foreach (QuantitationDetailsDataRow qdNew in GlobalDatabase.QuanDS.Dic.Values)
                {
                    if (qdNew.QuantitationDetails_ID != qdOld.QuantitationDetails_ID &&
                        qdNew.QuantitationDetails_CompoundTypeID == qdOld.QuantitationDetails_CompoundTypeID)
                    {
                        QuantitationDetailsDataRow row = null;
                        if (quanDetailsDS.Dic.ContainsKey(qdNew.QuantitationDetails_ID))
                            row = quanDetailsDS[qdNew.QuantitationDetails_ID];

                        //if another Q details row with this compound type is NOT
                        //among the rows being deleted, the compound type is still used
                        if (row == null)
                        {
                            noMoreOfThisCompoundType = false;
                            break;

                        }
                    }
                }

                if (noMoreOfThisCompoundType)
                {
                    //no quan details with this compound type exist anymore, remove it
                    CompoundTypeAction ctAction = updater.ActionsFactory.CreateCompoundTypeDeleteAction();
                    ctAction.Data["CompoundTypeID"] = qdOld.QuantitationDetails_CompoundTypeID;
                }
            }
        }
        #endregion

        #region Analyses

        /// <summary>
        /// Returns false for a null list; otherwise starts a fresh summary, queues the deletes and
        /// returns the result of RunActions.
        /// </summary>
        public bool DeleteAnalyses(List<AnalysesDataRow> analyses)
        {
            if (analyses == null)
            {
                return false;
            }

            return DeleteAnalyses(analyses, false);
        }

        /// <summary>
        /// Use when deleting an analysis because all compounds ont he analysis have also been
        /// deleted
        /// </summary>
        /// <param name="analyses"></param>
        private void DeleteAnalyses(List<int> analyses)
        {
            List<AnalysesDataRow> analysesDR = new List<AnalysesDataRow>();

            // IDs missing from GlobalDatabase.Analyses are dropped without a summary line, whether
            // the lookup throws KeyNotFoundException or returns null.
            foreach (int analysesID in analyses)
            {
                try
                {
                    AnalysesDataRow theAnalysis = GlobalDatabase.Analyses[analysesID];
                    if (theAnalysis != null)
                    {
                        analysesDR.Add(theAnalysis);
                    }
                }
                catch (KeyNotFoundException)
                {
                }
            }

            // Passing true keeps the summary started by DeleteCompounds and leaves RunActions to
            // it.
            DeleteAnalyses(analysesDR, true);
        }

        /// <summary>
        /// With the flag false, this is a standalone deletion: it resets the summary, removes
        /// compound-in-analysis links by analysis and quantitation details by method, and runs the
        /// actions. With the flag true, it serves the orphan path from DeleteCompounds, where those
        /// rows were queued per ion and running is left to the caller.
        /// </summary>
        private bool DeleteAnalyses(List<AnalysesDataRow> analyses, bool orphanedFromCompoundsDeletion)
        {
            if (!orphanedFromCompoundsDeletion)
                summaryBuilder = new StringBuilder();

            foreach (AnalysesDataRow analysis in analyses)
            {
                AnalysisAction aAction = updater.ActionsFactory.CreateAnalysisDeleteAction();
                aAction.Data["AnalysisID"] = analysis.AnalysisID;

                summaryBuilder.AppendFormat("Analysis {0} deleted", analysis.Name);
                summaryBuilder.AppendLine();

                if (!orphanedFromCompoundsDeletion)
                {
                    CompoundsInAnalysisAction caAction = updater.ActionsFactory.CreateCompoundsInAnalysisDeleteAction();
                    caAction.Data["AnalysisID"] = analysis.AnalysisID;
                }

                // The analysis's method goes with it, along with each of that method's blobs read
                // from the database below.
                MethodAction mAction = updater.ActionsFactory.CreateMethodDeleteAction();
                mAction.Data["MethodID"] = analysis.MethodID;

                summaryBuilder.AppendFormat("Method {0} deleted", GlobalDatabase.Methods[analysis.MethodID].Name);
                summaryBuilder.AppendLine();

                MethodBlobsDataset mbDataset = new MethodBlobsDataset(analysis.MethodID);
                mbDataset.FillFromDB(GlobalDatabase.DB);

                foreach (MethodBlobsDataRow mb in mbDataset.Dic.Values)
                {
                    MethodBlobAction mbAction = updater.ActionsFactory.CreateMethodBlobDeleteAction();
                    mbAction.Data["MethodBlobID"] = mb.MethodBlobID;
                }

                MethodsDataRow methodRow = GlobalDatabase.Methods[analysis.MethodID];

                //remove the column IF it is not used anymore
                bool remove = true;
                // The column is deleted only if no other method in the cached
                // GlobalDatabase.Methods uses it. The scan does not skip the methods of other
                // analyses in the same list.
                foreach (MethodsDataRow row in GlobalDatabase.Methods.Dic.Values)
                {
                    if (row.MethodID != methodRow.MethodID &&
                        row.ColumnID == methodRow.ColumnID)
                    {
                        //column is still used
                        remove = false;
                        break;
                    }
                }

                if (remove)
                {
                    ColumnAction colAction = updater.ActionsFactory.CreateColumnDeleteAction();
                    colAction.Data["ColumnsID"] = methodRow.ColumnID;

                    summaryBuilder.AppendFormat("Column {0} deleted, no-longer used", GlobalDatabase.Columns[methodRow.ColumnID].Name);
                    summaryBuilder.AppendLine();

                    //it has been removed, check to see if the length, diameter, chemistry and particle are
                    //used anyway (yes I know there is a lot of code here)

                    CompositeColumnDataRow columnRow = GlobalDatabase.Columns[methodRow.ColumnID];

                    bool length = true, diameter = true, particle = true, chemistry = true;

                    // Each part flag starts true and is cleared when any other column shares that
                    // part's ID; the loop stops early once all four flags are cleared. For
                    // example, column 9 with length 2 and diameter 5, next to column 11 with
                    // length 2 and diameter 6, keeps length 2. Diameter 5 is deleted if no other
                    // column uses it.
                    foreach (CompositeColumnDataRow row in GlobalDatabase.Columns.Dic.Values)
                    {
                        if (!particle && !diameter && !chemistry && !length)
                            break; //no point in continuing

                        //if we have the method, column can't be the same one, skip it!

                        if (row.ColumnID != columnRow.ColumnID)
                        {
                            //check if remains unchanged
                            if ((row.ParticleID == columnRow.ParticleID))
                            {
                                particle = false;
                            }

                            if ((row.LengthID == columnRow.LengthID))
                            {
                                length = false;
                            }

                            if ((row.DiameterID == columnRow.DiameterID))
                            {
                                diameter = false;
                            }

                            if ((row.ChemistryID == columnRow.ChemistryID))
                            {
                                chemistry = false;
                            }
                        }
                    }

                    // Each part whose flag stayed true is queued with a summary line, and its name
                    // is read from the matching cached lookup.
                    if (length)
                    {
                        ColumnLengthAction action = updater.ActionsFactory.CreateColumnLengthDeleteAction();
                        action.Data["ColumnLengthID"] = columnRow.LengthID;

                        summaryBuilder.AppendFormat("Column length {0} deleted, no-longer used", ((ColumnBaseDataRow)GlobalDatabase.Length[columnRow.LengthID]).Name);
                        summaryBuilder.AppendLine();
                    }

                    if (diameter)
                    {
                        ColumnDiameterAction action = updater.ActionsFactory.CreateColumnDiameterDeleteAction();
                        action.Data["ColumnDiameterID"] = columnRow.DiameterID;

                        summaryBuilder.AppendFormat("Column diameter {0} deleted, no-longer used", ((ColumnBaseDataRow)GlobalDatabase.Diameter[columnRow.DiameterID]).Name);
                        summaryBuilder.AppendLine();
                    }

                    if (chemistry)
                    {
                        ColumnChemistryAction action = updater.ActionsFactory.CreateColumnChemistryDeleteAction();
                        action.Data["ColumnChemistryID"] = columnRow.ChemistryID;

                        summaryBuilder.AppendFormat("Column chemistry {0} deleted, no-longer used", ((ColumnBaseDataRow)GlobalDatabase.Chemistry[columnRow.ChemistryID]).Name);
                        summaryBuilder.AppendLine();
                    }

                    if (particle)
                    {
                        ColumnParticleAction action = updater.ActionsFactory.CreateColumnParticleDeleteAction();
                        action.Data["ColumnParticleID"] = columnRow.ParticleID;

                        summaryBuilder.AppendFormat("Column particle {0} deleted, no-longer used", ((ColumnBaseDataRow)GlobalDatabase.Particle[columnRow.ParticleID]).Name);
                        summaryBuilder.AppendLine();
                    }
                }

                // On the orphan path the quantitation details were already queued by ion ID. They
                // are fetched here by method only for a standalone deletion.
                if (!orphanedFromCompoundsDeletion)
                {
                    //remove quanDetails only if we are not calling this from the compounds deletion section
                    QuantitationDetailsDataSet quanDetailsDS = new QuantitationDetailsDataSet() { MethodID = analysis.MethodID };
                    quanDetailsDS.FillFromDB(GlobalDatabase.DB);
                    DeleteQuantitationDetails(quanDetailsDS);
                }
            }

            if (orphanedFromCompoundsDeletion)
                return true;
            else
                return updater.RunActions();
        }


        #endregion
    }
}
