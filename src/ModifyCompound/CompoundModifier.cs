/*
 * Turns the edits held in a ModifyCompoundWizardData into queued database actions on a DBUpdater,
 * runs them, and writes a readable account of the changes back into the wizard data's Summary.
 * DoModify is the entry point. It queues the compound insert or update, then ion and quantitation
 * detail changes (SIR or MRM modes only), then group assignment changes, and runs that batch. When
 * chromatography details are included, it then queues and runs retention-time updates as a second
 * batch. Where a row is new, the pending action object is stored in a Data field in place of a
 * numeric id. Every method appends to the one shared summaryBuilder.
 */
using CMDB.Delete;
using CompoundDatabaseClassLibrary;
using CompoundDatabaseClassLibrary.Actions;
using ResourceClassLibrary;
using System;
using System.Collections.Generic;
using System.Text;
using WizardData;


namespace CMDB.ModifyCompound
{
    /// <summary>
    /// Actions are created through updater.ActionsFactory and are not added anywhere else in this
    /// class, yet the later updater.RunActions calls run them. Creating an action is therefore what
    /// queues it, so an action must not be created unless it is meant to run.
    /// </summary>
    public class CompoundModifier : IDisposable
    {
        /// <summary>
        /// Collects summary lines from every method during one DoModify call and is copied into
        /// data.Summary at the end of DoModify; it is never cleared.
        /// </summary>
        StringBuilder summaryBuilder = new StringBuilder();

        /// <summary>
        /// Owns the queue of pending actions; disposed in Dispose.
        /// </summary>
        DBUpdater updater;
        CompoundDatabaseClassLibrary.CompoundDatabase db;
        /// <summary>
        /// Transfer-mode flags that choose SIR or MRM handling and the ion Type written to
        /// ion-details rows.
        /// </summary>
        CompoundDatabaseClassLibrary.CompoundDatabase.TransMode tMode;
        /// <summary>
        /// Wizard state that supplies every value written and receives the summary text.
        /// </summary>
        ModifyCompoundWizardData data;

        /// <summary>
        /// Initializes a new instance of the CompoundModifier class.
        /// </summary>
        public CompoundModifier(ModifyCompoundWizardData wizData, CompoundDatabase cdb, CompoundDatabase.TransMode mode)
        {
            // The updater is built here with the same database the class keeps in db, so queued
            // actions and the datasets filled from db work on one database.
            this.updater = new DBUpdater(cdb, GlobalDatabase.RefreshDatasets);

            this.db = cdb;
            this.tMode = mode;
            this.data = wizData;
        }

        /// <summary>
        /// Disposes of the CompoundModifier.
        /// </summary>
        public void Dispose()
        {
            // After this the fields are null, so the instance cannot be used again; any later
            // DoModify call would dereference null.
            updater.Dispose();
            updater = null;
            if (this.data != null)
            {
                this.data = null;
            }
            if (this.db != null)
            {
                this.db = null;
            }
            if (this.summaryBuilder != null)
            {
                this.summaryBuilder = null;
            }
        }

        /// <summary>
        /// Performs the checks before modifying; currently always succeeds.
        /// </summary>
        public bool DoPreModifyChecks()
        {
            // DoModify does not call this, so a caller that gates DoModify on this result always
            // proceeds.
            return true;
        }

        /// <summary>
        /// Modifies the compound information in the database.
        /// </summary>
        public bool DoModify(bool includeChromatographyDetails)
        {
            // Starts as the boxed existing id; replaced by the pending insert action when the
            // compound is new, so every later action that sets CompoundID to compoundRef follows
            // that choice.
            object compoundRef = data.CompoundID;

            // The compound row itself is only written for a new compound (id 0) or when its
            // details changed; otherwise only the dependent rows below are touched.
            if (data.CompoundID == 0 || data.CompoundDetailsChanged)
            {
                CompoundAction ca;
                // An id of 0 or below takes the insert action; a positive id updates the existing
                // row.
                if (data.CompoundID <= 0)
                {
                    ca = updater.ActionsFactory.CreateCompoundInsertAction();
                }
                else
                {
                    ca = updater.ActionsFactory.CreateCompoundUpdateAction();
                }
                // The key is set whenever the id is not 0, and its value is taken from
                // CompoundDetails.CompoundID rather than from data.CompoundID.
                if (data.CompoundID != 0)
                {
                    ca.Data["CompoundID"] = data.CompoundDetails.CompoundID;
                }
                ca.Data["CAS"] = data.CompoundDetails.CAS;
                ca.Data["Formula"] = data.CompoundDetails.Formula;
                ca.Data["Mass"] = data.CompoundDetails.Mass;
                ca.Data["Name"] = data.CompoundDetails.Name;
                ca.Data["Structure"] = data.CompoundDetails.Structure;
                ca.Data["Info"] = data.CompoundDetails.Info;

                string operation;

                // For a new compound the insert action itself becomes compoundRef, so the
                // ion-details and group-assignment actions queued next carry that pending action
                // as their CompoundID.
                if (data.CompoundID == 0)
                {
                    compoundRef = ca;
                    // The resource text is used as a composite format string whose first argument
                    // is the compound name.
                    operation = ResourceMgr.StringResourceManager.GetString("CompoundModifier_CompoundAdded");
                }
                else
                {
                    operation = ResourceMgr.StringResourceManager.GetString("CompoundModifier_CompoundModified");
                }

                summaryBuilder.AppendFormat(operation, data.CompoundDetails.Name);
                summaryBuilder.AppendLine();
            }

            bool changedIonDetails = false;
            // Ion and quantitation details are handled only when tMode is SIR or MRM; the second
            // argument picks SIR or MRM action kinds. In any other mode changedIonDetails stays
            // false.
            if (CompoundDatabase.IsSIR(tMode))
            {
                changedIonDetails = this.CreateIonAndQuanDetailsModifications(compoundRef, true, includeChromatographyDetails);
            }
            else if (CompoundDatabase.IsMRM(tMode))
            {
                changedIonDetails = this.CreateIonAndQuanDetailsModifications(compoundRef, false, includeChromatographyDetails);
            }

            // Group changes are queued after the ion changes and run in the same batch.
            this.CreateGroupsModifications(compoundRef);

            // Should we have to break up our transaction?
            // Don't break if we are updating chromatography details.  This prevents
            // an update bug between compound detail and group changes and
            // chromatography modifications.
            bool complete = updater.RunActions(!includeChromatographyDetails);

            // Stays false unless the retention-time step runs and queues at least one update.
            bool changedRetentionTimes = false;

            // Retention times are written only when the first batch succeeded and chromatography
            // details were requested.
            if (complete)
            {             
                if (includeChromatographyDetails)
                {
                    // The retention-time step needs an integer id because it reloads compound rows
                    // from the database. For a new compound the insert action has run by now, and
                    // its Data.Reference is read as the id. Otherwise compoundRef still holds the
                    // boxed existing id, for example 42, which is unboxed to 42.
                    int cRef = compoundRef is CompoundAction ? ((compoundRef as CompoundAction).Data.Reference) : (int)compoundRef;
                    // This replaces complete, so DoModify returns the result of the second batch
                    // whenever that batch runs.
                    complete = CreateRTModifications(cRef, out changedRetentionTimes);
                }
            }

            // Group changes are not part of this test, so an edit that only changes groups still
            // adds this not-modified line.
            if (!data.CompoundDetailsChanged && !changedRetentionTimes && !changedIonDetails)
            {
                string operation = ResourceMgr.StringResourceManager.GetString("CompoundModifier_CompoundNotModified");
                summaryBuilder.AppendFormat(operation, data.CompoundDetails.Name);
                summaryBuilder.AppendLine();

            }

            // The summary is written back even when complete is false.
            data.Summary = summaryBuilder.ToString();
            return complete;
        }

        /// <summary>
        /// Creates the group modifications for extant constellation of groupDetails.
        /// </summary>
        /// <param name="compoundRef">The compound reference to which the groups should refer.</param>
        void CreateGroupsModifications(object compoundRef)
        {
            //try to find any new group assignments
            foreach (GroupDataRow group in data.Groups)
            {
                // Starts true and is cleared when the compound already has an assignment row for
                // this group, so true here means the group is newly assigned.
                bool foundGroup = true;
                int groupID = group.GroupID;
                // first try to find this group in the existing assignments
                foreach (CompoundsInGroupDataRow row in data.CompoundGroups.Dic.Values)
                {
                    CompoundsInGroupDataRow dataRow = (CompoundsInGroupDataRow)row;
                    if (dataRow.GroupID == groupID)
                    {
                        foundGroup = false;
                        break;
                    }
                }

                //if we couldn't find it, then this must be a group we need to assign it to
                if (foundGroup)
                {
                    // Holds either the existing group id or, for a group not yet in the database,
                    // the pending group insert action.
                    object groupRef = groupID;

                    // if its a brand new group, we'll need to create a group first
                    if (groupID <= 0)
                    {
                        GroupAction ca = updater.ActionsFactory.CreateGroupInsertAction();
                        ca.Data["Name"] = group.Name;
                        groupRef = ca;
                        summaryBuilder.AppendFormat(ResourceMgr.StringResourceManager.GetString("CompoundModifier_GroupCreated"), group.Name);
                        summaryBuilder.AppendLine();
                    }

                    //assign the compound to the group
                    CompoundsInGroupsAction gca = updater.ActionsFactory.CreateCompoundInGroupsInsertAction();
                    // Either reference may be a pending insert action, for example a new group
                    // assigned to a new compound.
                    gca.Data["GroupID"] = groupRef;
                    gca.Data["CompoundID"] = compoundRef;

                    summaryBuilder.AppendFormat(ResourceMgr.StringResourceManager.GetString("CompoundModifier_AddToGroup"), data.CompoundDetails.Name, group.Name);
                    summaryBuilder.AppendLine();

                }
            }

            //try to find any removed group assignments
            {
                // Distinct group ids whose assignment was removed, passed to the orphan check.
                List<int> removedGroups = new List<int>();

                foreach (CompoundsInGroupDataRow dataRow in data.CompoundGroups.Dic.Values)
                {
                    // This is the assignment row's own id, not the group id; it is reset to 0 as a
                    // found marker, so an assignment row whose id is 0 or below is never deleted.
                    int groupID = dataRow.CompoundsInGroupID;
                    // first try to find this group in the existing assignments
                    foreach (GroupDataRow group in data.Groups)
                    {
                        //if its found, then its not a removed group
                        if (dataRow.GroupID == group.GroupID)
                        {
                            groupID = 0;
                            break;
                        }
                    }

                    //if we couldn't find it, then this must be a group we need to remove from
                    if (groupID > 0)
                    {
                        CompoundsInGroupsAction tca = updater.ActionsFactory.CreateCompoundInGroupsDeleteAction();
                        // The delete is keyed by the assignment row id, so only this compound's
                        // link to the group is removed.
                        tca.Data["CompoundsInGroupID"] = groupID;

                        if (!removedGroups.Contains(dataRow.GroupID))
                        {
                            removedGroups.Add(dataRow.GroupID);
                        }

                        // The group name comes from the global group cache indexed by the group
                        // id.
                        summaryBuilder.AppendFormat(ResourceMgr.StringResourceManager.GetString("CompoundModifier_RemovedFromGroup"), data.CompoundDetails.Name, GlobalDatabase.Groups[dataRow.GroupID].Name);
                        summaryBuilder.AppendLine();
                    }
                }

                // Runs even when nothing was removed; for an existing compound it still reads
                // every assignment row.
                RemoveOrphanedGroups(removedGroups);
            }
        }

        /// <summary>
        /// Removes any groups that are orphaned by the edit.
        /// </summary>
        private void RemoveOrphanedGroups(List<int> removedGroups)
        {
            // Skipped for a compound whose id is 0 or below.
            if (data.CompoundID > 0)
            {
                CompoundsInGroupDataset cids = new CompoundsInGroupDataset();
                // Filled from GlobalDatabase.DB before the queued deletes run, so this compound's
                // own assignment rows are still present; the loop below therefore ignores rows for
                // this compound.
                cids.FillFromDB(GlobalDatabase.DB);

                foreach (int groupID in removedGroups)
                {
                    bool notFound = true;
                    foreach (CompoundsInGroupDataRow dataRow in cids.Dic.Values)
                    {
                        // A group survives if any other compound still uses it. With removed group
                        // 7 and this compound 3, rows (7, 3) and (7, 9) keep the group; with only
                        // (7, 3) the group is deleted.
                        if (groupID == dataRow.GroupID && dataRow.CompoundID != data.CompoundID)
                        {
                            notFound = false;
                            break;
                        }
                    }

                    if (notFound)
                    {
                        GroupAction ca = updater.ActionsFactory.CreateGroupDeleteAction();
                        // The delete action's key is named GroupsID, unlike the GroupID used for
                        // assignments.
                        ca.Data["GroupsID"] = groupID;
                        // This line uses a literal English format string rather than a resource
                        // string.
                        summaryBuilder.AppendFormat("Deleted group {0}, no-longer used", GlobalDatabase.Groups[groupID].Name);
                        summaryBuilder.AppendLine();
                    }
                }
            }
        }

        /// <summary>
        /// Creates an actions object implementing all the retention time modifications.
        /// </summary>
        /// <param name="compoundRef"></param>
        private bool CreateRTModifications(int compoundRef, out bool modificationsMade)
        {
            // Set first because an out parameter must be assigned on every path.
            modificationsMade = false;
            // Distinct analysis ids that the summary lists as having new retention times.
            List<int> modifiedAnalyses = new List<int>();

            foreach (int analysisID in data.RetentionTimes.Keys)
            {
                ModifyCompoundWizardData.AnalysisRT rtValue;
                // Only entries flagged dirty are written; TryGetValue runs on keys taken from the
                // same dictionary.
                if (data.RetentionTimes.TryGetValue(analysisID, out rtValue) && rtValue.dirty)
                {
                    AnalysesDataRow analysisDataRow = GlobalDatabase.Analyses[analysisID];
                    int methodID = analysisDataRow.MethodID;

                    // The method of the edited analysis; its id and GUID decide which quantitation
                    // rows take the new RT.
                    MethodsDataRow mdrow1 = GlobalDatabase.Methods[methodID];

                    CompoundDatabaseClassLibrary.CompoundsDataset compoundDataset = new CompoundDatabaseClassLibrary.CompoundsDataset(compoundRef);
                    // Reloads the compound's rows from db, which is why DoModify runs this only
                    // after the compound insert has completed.
                    compoundDataset.FillFromDB(db);

                    foreach (CompoundDatabaseClassLibrary.DataRow compoundsDataRow in compoundDataset.Dic.Values)
                    {
                        CompoundDatabaseClassLibrary.CompoundsRow cdr = (CompoundDatabaseClassLibrary.CompoundsRow)compoundsDataRow;
                        int ionDetailsID = cdr.IonDetailsID;

                        // Scans every cached quantitation row for each compound row and matches
                        // rows on the ion-details id.
                        foreach (CompoundDatabaseClassLibrary.DataRow quantitationDetailsRow in GlobalDatabase.QuanDS.Dic.Values)
                        {
                            QuantitationDetailsDataRow qdr = (QuantitationDetailsDataRow)quantitationDetailsRow;
                            if (ionDetailsID == qdr.QuantitationDetails_IonDetailsID)
                            {
                                bool matchingChromatography = false;
                                //if we are modifying matching chromatography and the analysis is ion source specific, use this one...
                                if (data.UpdateMatchingChromatography && mdrow1 != null)
                                {
                                    MethodsDataRow mdrow2 = GlobalDatabase.Methods[qdr.QuantitationDetails_MethodID];
                                    if (mdrow2 != null && mdrow2.GUID == mdrow1.GUID)
                                    {
                                        matchingChromatography = true;

                                        //record the first analysis using this method
                                        foreach (AnalysesDataRow row in GlobalDatabase.Analyses.Dic.Values)
                                        {
                                            if (row.MethodID == mdrow2.MethodID)
                                            {
                                                if (!modifiedAnalyses.Contains(row.AnalysisID))
                                                {
                                                    modifiedAnalyses.Add(row.AnalysisID);
                                                }
                                                break;
                                            }
                                        }
                                    }
                                }
                                //otherwise just use the standard update type                                           
                                else
                                {
                                    // Without matching chromatography, only a quantitation row on
                                    // the analysis's own method qualifies. The edited analysis is
                                    // added to the summary list even when no row qualifies.
                                    matchingChromatography = qdr.QuantitationDetails_MethodID == methodID;
                                    if (!modifiedAnalyses.Contains(analysisDataRow.AnalysisID))
                                    {
                                        modifiedAnalyses.Add(analysisDataRow.AnalysisID);
                                    }
                                }

                                if (matchingChromatography)
                                {
                                    // One RT update per qualifying quantitation row; the same RT
                                    // value can be written to several rows.
                                    QuantitationDetailsAction qda = updater.ActionsFactory.CreateQuantitationDetailsUpdateAction();
                                    qda.Data["QuantitationDetailsID"] = qdr.QuantitationDetails_ID;
                                    qda.Data["RT"] = rtValue.rt;

                                    modificationsMade = true;
                                }
                            }
                        }
                    }
                }
            }

            // One summary line per distinct analysis in the list.
            foreach (int id in modifiedAnalyses)
            {
                AnalysesDataRow analysejm = GlobalDatabase.Analyses[id];

                summaryBuilder.AppendFormat(ResourceMgr.StringResourceManager.GetString("CompoundModifier_RTModified"), analysejm.Name);
                summaryBuilder.AppendLine();
            }

           // Runs the second batch even when no update was queued; its result becomes DoModify's
           // return value.
           return updater.RunActions();
        }


        /// <summary>
        /// Creates an actions object implementing all the ion modifications.
        /// </summary>
        /// <param name="compoundRef">The compound's database reference.</param>
        private bool CreateIonAndQuanDetailsModifications(object compoundRef, bool sirMode, bool updateQuan)
        {
            // Becomes true when any acquisition or spectrum change is queued; DoModify treats it
            // as whether ion details changed, not as success.
            bool complete = false;
            // Set by the quantitation-ion link code and never reset between ion modes, so once set
            // it also holds for later modes.
            bool updateQuanMethods = false;

            if (data.IonDetails.Count > 0)
            {
                // The code assumes five slots per ion mode: labels is indexed by slot, and both
                // ref arrays are read at indices 0 to 4 further down.
                string[] labels =
                {
                    ResourceMgr.StringResourceManager.GetString("StringPage43_labelFirstIon"),
                    ResourceMgr.StringResourceManager.GetString("StringPage43_labelSecondIon"),
                    ResourceMgr.StringResourceManager.GetString("StringPage43_labelThird"),
                    ResourceMgr.StringResourceManager.GetString("StringPage43_labelFourthIon"),
                    ResourceMgr.StringResourceManager.GetString("StringPage43_labelFifthIon"),
                };

                // Ion-details ids whose slots are all being deleted, handed to DeleteAnalysis once
                // every ion mode is processed.
                List<int> ionsToBeDeleted = new List<int>();

                foreach (int ionModeID in data.IonDetails.Keys)
                {
                    ModifyCompoundWizardData.IonDetailsData ionDetails;
                    if (data.IonDetails.TryGetValue(ionModeID, out ionDetails))
                    {
                        // For each slot, the two ref arrays hold a pending insert action, an
                        // existing id, 0 for a deletion, or null for a slot left out of the
                        // action. dirty decides whether the ion-details row itself is written.
                        bool dirty = false;
                        object spectrumRef = null;
                        object[] acquisitionDetailsRefs = new object[ionDetails.row.Length];
                        object[] quanIonDetailsRefs = new object[ionDetails.row.Length];

                        for (int i = 0; i < ionDetails.row.Length; ++i)
                        {
                            // Empty slots produce no action and keep null refs.
                            if (ionDetails.row[i] != null)
                            {
                                DBAction acquisitionDetailsDBAction = null;
                                DBAction quanIonDetailsDBAction = null;

                                //We operate on most of the concurrent data from the wizard here - but 
                                //feel free to add further data sources.
                                if (ionDetails.row[i].AcquisitionDetails_ID <= 0)
                                {
                                    //These were inserts
                                    if (sirMode)
                                    {
                                        acquisitionDetailsDBAction = updater.ActionsFactory.CreateSIRAcquisitionDetailsInsertAction();
                                    }
                                    else
                                    {
                                        acquisitionDetailsDBAction = updater.ActionsFactory.CreateMRMAcquisitionDetailsInsertAction();
                                    }
                                    acquisitionDetailsRefs[i] = acquisitionDetailsDBAction;

                                    dirty = true;
                                    complete = true;

                                    // With chromatography included, each new acquisition also gets
                                    // a quantitation-ion link that points at the acquisition
                                    // insert action. The quantitation block further down reuses
                                    // that link.
                                    if (updateQuan)
                                    {
                                        quanIonDetailsDBAction = updater.ActionsFactory.CreateQuanIonDetailsInsertAction();
                                        quanIonDetailsRefs[i] = quanIonDetailsDBAction;
                                        quanIonDetailsDBAction.Data["Main"] = false;
                                        quanIonDetailsDBAction.Data["UseInResponse"] = true;
                                        quanIonDetailsDBAction.Data["AcquisitionDetailsID"] = acquisitionDetailsDBAction;
                                    }

                                    summaryBuilder.AppendFormat(ResourceMgr.StringResourceManager.GetString("CompoundModifier_IonDetailsAdded"), labels[i], GlobalDatabase.IonModes[ionModeID].Name);
                                    summaryBuilder.AppendLine();
                                }
                                else if (ionDetails.toDelete[i])
                                {
                                    // Delete sets dirty so the ion-details row is rewritten with
                                    // this slot's reference cleared to 0.
                                    dirty = true;
                                    if (sirMode)
                                    {
                                        acquisitionDetailsDBAction = updater.ActionsFactory.CreateSIRAcquisitionDetailsDeleteAction();
                                    }
                                    else
                                    {
                                        acquisitionDetailsDBAction = updater.ActionsFactory.CreateMRMAcquisitionDetailsDeleteAction();
                                    }
                                    complete = true;
                                    acquisitionDetailsRefs[i] = 0;

                                    if (updateQuan)
                                    {
                                        quanIonDetailsRefs[i] = 0;
                                    }

                                    summaryBuilder.AppendFormat(ResourceMgr.StringResourceManager.GetString("CompoundModifier_IonDetailsDeleted"), labels[i], GlobalDatabase.IonModes[ionModeID].Name);
                                    summaryBuilder.AppendLine();
                                }
                                else if (ionDetails.isDirty[i])
                                {
                                    // A plain update does not set dirty, so an acquisition change
                                    // alone does not rewrite the ion-details row; complete is
                                    // still set.
                                    if (sirMode)
                                    {
                                        acquisitionDetailsDBAction = updater.ActionsFactory.CreateSIRAcquisitionDetailsUpdateAction();
                                    }
                                    else
                                    {
                                        acquisitionDetailsDBAction = updater.ActionsFactory.CreateMRMAcquisitionDetailsUpdateAction();
                                    }
                                    complete = true;
                                    acquisitionDetailsRefs[i] = ionDetails.row[i].AcquisitionDetails_ID;

                                    summaryBuilder.AppendFormat(ResourceMgr.StringResourceManager.GetString("CompoundModifier_IonDetailsModified"), labels[i], GlobalDatabase.IonModes[ionModeID].Name);
                                    summaryBuilder.AppendLine();
                                }

                                if (acquisitionDetailsDBAction != null)
                                {
                                    // Existing rows are keyed by their id; inserts have none.
                                    if (ionDetails.row[i].AcquisitionDetails_ID > 0)
                                    {
                                        acquisitionDetailsDBAction.Data["AcquisitionDetailsID"] = ionDetails.row[i].AcquisitionDetails_ID;
                                    }

                                    // Deletes carry only the key. SIR rows store the parent mass
                                    // under Mass with CV; MRM rows also store product mass and CE.
                                    if (!ionDetails.toDelete[i])
                                    {
                                        if (sirMode)
                                        {
                                            acquisitionDetailsDBAction.Data["Mass"] = ionDetails.row[i].AcquisitionDetails_ParentMass;
                                            acquisitionDetailsDBAction.Data["CV"] = ionDetails.row[i].AcquisitionDetails_CV;
                                        }
                                        else
                                        {
                                            acquisitionDetailsDBAction.Data["ParentMass"] = ionDetails.row[i].AcquisitionDetails_ParentMass;
                                            acquisitionDetailsDBAction.Data["ProductMass"] = ionDetails.row[i].AcquisitionDetails_ProductMass;
                                            acquisitionDetailsDBAction.Data["CV"] = ionDetails.row[i].AcquisitionDetails_CV;
                                            acquisitionDetailsDBAction.Data["CE"] = ionDetails.row[i].AcquisitionDetails_CE;
                                        }
                                    }
                                }
                            }
                        }

                        // A changed spectrum takes precedence over a deletion flag. An id of 0 or
                        // below inserts, and the insert action becomes the ion details'
                        // SpectrumID; otherwise the existing id is kept and updated.
                        if (ionDetails.dirtySpectrum)
                        {
                            SpectrumAction spectrumDBAction;
                            if (ionDetails.spectra.SpectrumID <= 0)
                            {
                                spectrumDBAction = updater.ActionsFactory.CreateSpectrumInsertAction();
                                spectrumRef = spectrumDBAction;
                                summaryBuilder.AppendFormat(ResourceMgr.StringResourceManager.GetString("CompoundModifier_SpectrumAdded"), GlobalDatabase.IonModes[ionModeID].Name);
                                summaryBuilder.AppendLine();
                            }
                            else
                            {
                                spectrumDBAction = updater.ActionsFactory.CreateSpectrumUpdateAction();
                                spectrumRef = ionDetails.spectra.SpectrumID;
                                spectrumDBAction.Data["SpectrumID"] = ionDetails.spectra.SpectrumID;
                                summaryBuilder.AppendFormat(ResourceMgr.StringResourceManager.GetString("CompoundModifier_SpectrumModified"), GlobalDatabase.IonModes[ionModeID].Name);
                                summaryBuilder.AppendLine();
                            }
                            dirty = true;
                            complete = true;
                            spectrumDBAction.Data["Spectrum"] = ionDetails.spectra.SpectrumString;
                        }
                        else if (ionDetails.deleteSpectrum)
                        {
                            // Deletes by the spectrum's id; the ion-details row's SpectrumID is
                            // set to 0 further down.
                            SpectrumAction spectrumDBAction = updater.ActionsFactory.CreateSpectrumDeleteAction();
                            spectrumDBAction.Data["SpectrumID"] = ionDetails.spectra.SpectrumID;

                            summaryBuilder.AppendFormat(ResourceMgr.StringResourceManager.GetString("CompoundModifier_SpectrumDeleted"), GlobalDatabase.IonModes[ionModeID].Name);
                            complete = true;
                            dirty = true;
                            summaryBuilder.AppendLine();
                        }

                        if (dirty)
                        {
                            // True when every non-empty slot is marked for deletion, and also when
                            // every slot is empty. With slots A and B both flagged it is true; if
                            // only A is flagged it is false.
                            bool allToDelete = true;

                            for (int i = 0; i < ionDetails.row.Length; ++i)
                            {
                                if (ionDetails.row[i] != null && !ionDetails.toDelete[i])
                                {
                                    allToDelete = false;
                                    break;
                                }
                            }

                            IonDetailsAction ionDetailsDBAction = null;
                            // A new ion-details row is inserted even if all its slots are flagged;
                            // an existing one is deleted when all are flagged, otherwise updated.
                            if (ionDetails.ionDetailsID <= 0)
                            {
                                ionDetailsDBAction = updater.ActionsFactory.CreateIonDetailsInsertAction();
                            }
                            else if (allToDelete)
                            {
                                ionDetailsDBAction = updater.ActionsFactory.CreateIonDetailsDeleteAction();
                            }
                            else
                            {
                                ionDetailsDBAction = updater.ActionsFactory.CreateIonDetailsUpdateAction();
                            }

                            QuantitationDetailsAction quanDetailsDBAction = null;
                            DBAction quanDBAction = null;

                            // get the quanDetails
                            if (ionDetails.ionDetailsID > 0)
                            {
                                ionDetailsDBAction.Data["IonDetailsID"] = ionDetails.ionDetailsID;

                                // Loads from db only the quantitation rows for this ion-details
                                // id.
                                QuantitationDetailsDataSet qds = new QuantitationDetailsDataSet();
                                qds.IonDetailIDs.Add(ionDetails.ionDetailsID);
                                qds.FillFromDB(db);

                                if (qds.Dic.Count > 0)
                                {
                                    if (allToDelete)
                                    {
                                        quanDetailsDBAction = updater.ActionsFactory.CreateQuantitationDetailsDeleteAction();
                                    }
                                    else
                                    {
                                        quanDetailsDBAction = updater.ActionsFactory.CreateQuantitationDetailsUpdateAction();
                                    }

                                    // Only the first row the enumeration yields supplies the key;
                                    // the loop exits after it.
                                    foreach (CompoundDatabaseClassLibrary.DataRow dr in qds.Dic.Values)
                                    {
                                        QuantitationDetailsDataRow drow = dr as QuantitationDetailsDataRow;
                                        quanDetailsDBAction.Data["QuantitationDetailsID"] = drow.QuantitationDetails_ID;
                                        break;
                                    }

                                    for (int i = 0; i < ionDetails.row.Length; ++i)
                                    {
                                        if (ionDetails.row[i] != null)
                                        {
                                            // New acquisition rows get a quantitation-ion link
                                            // whose AcquisitionDetailsID is the acquisition insert
                                            // action; the one already created above with
                                            // updateQuan is reused, so no second one is inserted.
                                            if (0 >= ionDetails.row[i].AcquisitionDetails_ID)
                                            {
                                                updateQuanMethods = true;
                                                quanDBAction = quanIonDetailsRefs[i] as DBAction ?? updater.ActionsFactory.CreateQuanIonDetailsInsertAction();
                                                quanIonDetailsRefs[i] = quanDBAction;
                                                quanDBAction.Data["AcquisitionDetailsID"] = acquisitionDetailsRefs[i];
                                                quanDBAction.Data["Main"] = false;
                                                quanDBAction.Data["UseInResponse"] = true;
                                            }
                                            else if (ionDetails.toDelete[i])
                                            {
                                                // A removed slot's link is deleted by its
                                                // acquisition id, and its slot ref becomes 0.
                                                updateQuanMethods = true;
                                                quanDBAction = updater.ActionsFactory.CreateQuanIonDetailsDeleteAction();
                                                quanIonDetailsRefs[i] = 0;
                                                quanDBAction.Data["AcquisitionDetailsID"] = ionDetails.row[i].AcquisitionDetails_ID;
                                            }
                                        }
                                   }
                                }

                                // When the whole ion entry goes, the refs are nulled so the delete
                                // action carries no slot fields. Its compounds-in-analysis rows
                                // are deleted, and its id is recorded for the analysis check.
                                if (allToDelete)
                                {
                                    for (int i = 0; i < ionDetails.row.Length; ++i)
                                    {
                                        if (ionDetails.row[i] != null)
                                        {
                                            acquisitionDetailsRefs[i] = null;
                                            quanIonDetailsRefs[i] = null;
                                        }
                                    }

                                    CompoundsInAnalysisAction ciaca = updater.ActionsFactory.CreateCompoundsInAnalysisDeleteAction();
                                    ciaca.Data["IonDetailsID"] = ionDetails.ionDetailsID;
                                    ionsToBeDeleted.Add(ionDetails.ionDetailsID);
                                }
                            }

                            // Points the row at the new or updated spectrum, or clears it to 0
                            // after a spectrum delete.
                            if (ionDetails.dirtySpectrum)
                            {
                                ionDetailsDBAction.Data["SpectrumID"] = spectrumRef;
                            }
                            else if (ionDetails.deleteSpectrum)
                            {
                                ionDetailsDBAction.Data["SpectrumID"] = 0;
                            }

                            // May be the pending compound insert action when the compound is new.
                            ionDetailsDBAction.Data["CompoundID"] = compoundRef;
                            ionDetailsDBAction.Data["IonModeID"] = ionModeID;

                            // Slots with a null ref are left out of the action.
                            if (acquisitionDetailsRefs[0] != null)
                            {
                                ionDetailsDBAction.Data["AcquisitionDetails1"] = acquisitionDetailsRefs[0];
                            }
                            if (acquisitionDetailsRefs[1] != null)
                            {
                                ionDetailsDBAction.Data["AcquisitionDetails2"] = acquisitionDetailsRefs[1];
                            }

                            if (acquisitionDetailsRefs[2] != null)
                            {
                                ionDetailsDBAction.Data["AcquisitionDetails3"] = acquisitionDetailsRefs[2];
                            }

                            if (acquisitionDetailsRefs[3] != null)
                            {
                                ionDetailsDBAction.Data["AcquisitionDetails4"] = acquisitionDetailsRefs[3];
                            }
                            if (acquisitionDetailsRefs[4] != null)
                            {
                                ionDetailsDBAction.Data["AcquisitionDetails5"] = acquisitionDetailsRefs[4];
                            }

                            // Quantitation slots are written only when a link was added or removed
                            // and a quantitation action exists; slots with a null ref are left
                            // out.
                            if (updateQuanMethods && quanDetailsDBAction != null)
                            {
                                if (quanIonDetailsRefs[0] != null)
                                {
                                    quanDetailsDBAction.Data["QuanIonDetails1ID"] = quanIonDetailsRefs[0];
                                }
                                if (quanIonDetailsRefs[1] != null)
                                {
                                    quanDetailsDBAction.Data["QuanIonDetails2ID"] = quanIonDetailsRefs[1];
                                }

                                if (quanIonDetailsRefs[2] != null)
                                {
                                    quanDetailsDBAction.Data["QuanIonDetails3ID"] = quanIonDetailsRefs[2];
                                }

                                if (quanIonDetailsRefs[3] != null)
                                {
                                    quanDetailsDBAction.Data["QuanIonDetails4ID"] = quanIonDetailsRefs[3];
                                }

                                if (quanIonDetailsRefs[4] != null)
                                {
                                    quanDetailsDBAction.Data["QuanIonDetails5ID"] = quanIonDetailsRefs[4];
                                }
                            }

                            // The flags are tested in order and the first one set wins. A tMode
                            // with both TARGET_ION and REJECT_ION stores the TARGET_ION value;
                            // with none of the four set, Type is left out.
                            if (((tMode & CompoundDatabase.TransMode.TARGET_ION) > 0))
                            {
                                ionDetailsDBAction.Data["Type"] = ((int)CompoundDatabase.TransMode.TARGET_ION);
                            }
                            else if (((tMode & CompoundDatabase.TransMode.QUALIFIER_ION) > 0))
                            {
                                ionDetailsDBAction.Data["Type"] = ((int)CompoundDatabase.TransMode.QUALIFIER_ION);
                            }
                            else if (((tMode & CompoundDatabase.TransMode.RECONSTRUCTED) > 0))
                            {
                                ionDetailsDBAction.Data["Type"] = ((int)CompoundDatabase.TransMode.RECONSTRUCTED);
                            }
                            else if (((tMode & CompoundDatabase.TransMode.REJECT_ION) > 0))
                            {
                                ionDetailsDBAction.Data["Type"] = ((int)CompoundDatabase.TransMode.REJECT_ION);
                            }
                        }
                    }
                }

                // Called once after all ion modes, including when the list is empty, and before
                // DoModify runs the queued batch.
                DeleteAnalysis(ionsToBeDeleted);
            }

            return complete;
        }

        /// <summary>
        /// Deletes the analyses of the compound whose compounds all use ion details being deleted.
        /// </summary>
        /// <param name="ionsToBeDeleted">The database references of the ion details being deleted.</param>
        public void DeleteAnalysis(List<int> ionsToBeDeleted)
        {
            // Lists the analyses linked to the compound, reading from GlobalDatabase.DB before any
            // queued action has run.
            AnalysesForCompoundDataset set = new AnalysesForCompoundDataset(GlobalObjects.OptionsMode);
            set.CompoundID = data.CompoundID;
            set.FillFromDB(GlobalDatabase.DB);

            List<int> toBeDeleted = new List<int>();
            foreach (CompoundDatabaseClassLibrary.DataRow dr in set.Dic.Values)
            {
                AnalysesForCompoundDataRow row = (AnalysesForCompoundDataRow)dr;
                int analysisID = row.AnalysisID;
                CompoundsInAnalysesDataSet ret = new CompoundsInAnalysesDataSet(analysisID);
                ret.FillFromDB(GlobalDatabase.DB);

                // An analysis is marked only when every compound row in it uses an ion-details id
                // from the list. With rows for ids 5 and 8, the list {5, 8} marks it and {5} keeps
                // it. An analysis with no rows stays marked.
                bool shouldDelete = true;
                //Check each compound in our analysis                   
                foreach (CompoundDatabaseClassLibrary.DataRow dr2 in ret.Dic.Values)
                {
                    CompoundsInAnalysesDataRow cacRow = (CompoundsInAnalysesDataRow)dr2;
                    if (!ionsToBeDeleted.Contains(cacRow.IonDetailsID))
                    {
                        shouldDelete = false;
                        break;
                    }
                }
                if (shouldDelete && !toBeDeleted.Contains(analysisID))
                {
                    toBeDeleted.Add(analysisID);
                }
            }

            // The deleter is separate from updater; it is called here, before updater.RunActions
            // runs the queued ion deletions.
            CompoundAnalysisDeleter cad = new CompoundAnalysisDeleter();

            List<AnalysesDataRow> analysesList = new List<AnalysesDataRow>();
            foreach (int id in toBeDeleted)
            {
                try
                {
                    AnalysesDataRow analysejm = GlobalDatabase.Analyses[id];
                    // Analyses that return null from the cache are skipped as well.
                    if (analysejm != null)
                    {
                        analysesList.Add(analysejm);
                    }
                }
                catch (KeyNotFoundException)
                {
                    // trying to find a missing analysis - this can happen - just skip it!
                }
            }
            // Guarded by the count of marked ids, so if every lookup failed, DeleteAnalyses
            // receives an empty list.
            if (toBeDeleted.Count > 0)
            {
                cad.DeleteAnalyses(analysesList);
            }
            // The deleter's summary is appended even when no deletion was requested.
            summaryBuilder.Append(cad.Summary);
           
        }
    }
}
