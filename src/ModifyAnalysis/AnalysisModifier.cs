/*
 * Turns the edits gathered by a modify-analysis wizard into a batch of database actions and then
 * runs them. DoModify builds the actions in a fixed order: column, then method, then removal of
 * column rows the method no longer uses, then analysis, then the compounds in the analysis, and
 * last the method's quantitation details. It commits them all with one RunActions call on the
 * shared updater. Each step hands the next a reference that is either an existing row's int ID or
 * the insert action for a row not yet written, and later actions store that reference as is.
 * CreateImportActions runs only the column, method and analysis steps, and a summary line is added
 * for each change but published to the wizard data only after the actions have run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

using CompoundDatabaseClassLibrary;
using CompoundDatabaseClassLibrary.Actions;
using InletClassLibrary;
using ColumnData = CompoundDatabaseClassLibrary.CompositeColumnDataRow;

using ResourceClassLibrary;
using UtilityClassLibrary;
using WizardData;

namespace CMDB.ModifyAnalysis
{
    /// <summary>
    /// Every action built here comes from the factory of one DBUpdater held for the object's whole
    /// life, and nothing here writes to the database directly. DoModify commits by calling
    /// RunActions on that updater, and after CreateImportActions a caller can reach it through
    /// Updater.
    /// </summary>
    class AnalysisModifier : IDisposable
    {
        CompoundDatabase db;
        CompoundDatabase.TransMode tMode;
        /// <summary>
        /// Wizard state read by every step, and also changed here:
        /// CreateCompoundsInAnalysisModifications removes entries from IonDetailsIDs, and DoModify
        /// sets Summary.
        /// </summary>
        ModifyAnalysisWizardData data;
        /// <summary>
        /// Collects one line per created, updated, deleted or added item while the actions are
        /// built; DoModify copies it to the wizard's Summary only when RunActions succeeds.
        /// </summary>
        private StringBuilder summaryBuilder = new StringBuilder();

        /// <summary>
        /// Set only by CreateImportActions, from the data of the new method's insert action; it
        /// stays null when that call fails.
        /// </summary>
        MethodData methodData;
        /// <summary>
        /// Set only by CreateImportActions, from the data of the new analysis's insert action.
        /// </summary>
        AnalysisData analysisData;
        /// <summary>
        /// Created in the constructor and set back to null by Dispose, so no method that builds
        /// actions may be called after Dispose.
        /// </summary>
        DBUpdater updater = null;

        public MethodData MethodData
        {
            get { return this.methodData; }
            set { this.methodData = value; }
        }

        public AnalysisData AnalysisData
        {
            get { return this.analysisData; }
            set { this.analysisData = value; }
        }

        /// <summary>
        /// Read-only; after CreateImportActions it gives the caller the updater that holds the
        /// actions just built.
        /// </summary>
        public DBUpdater Updater
        {
            get { return this.updater; }
        }

        /// <summary>
        /// The updater is built from the same CompoundDatabase that is kept in db, together with
        /// GlobalDatabase.RefreshDatasets; the mode and the wizard data are stored as given.
        /// </summary>
        public AnalysisModifier(ModifyAnalysisWizardData wizData, CompoundDatabase cdb, CompoundDatabase.TransMode mode)
        {
            this.updater = new DBUpdater(cdb, GlobalDatabase.RefreshDatasets);

            this.db = cdb;
            this.tMode = mode;
            this.data = wizData;
        }

        /// <summary>
        /// Only drops references: the database, the updater and the wizard data are not closed or
        /// disposed here, and any later call on this object meets null fields.
        /// </summary>
        public void Dispose()
        {
            this.db = null;
            this.data = null;

            this.summaryBuilder = null;

            this.methodData = null;
            this.analysisData = null;
            this.updater = null;
        }

        /// <summary>
        /// Always reports success; no checks are made before DoModify.
        /// </summary>
        public bool DoPreModifyChecks()
        {
            return true;
        }

        /// <summary>
        /// Builds every action in dependency order and, only when the compounds step has been
        /// reached, runs them in one RunActions call. Returns true only when RunActions succeeds;
        /// on failure the summary is not published.
        /// </summary>
        public bool DoModify()
        {
            bool success = false;
            // Filled by CreateCompoundsInAnalysisModifications with the ions newly added to the
            // analysis and those dropped from it; their counts decide whether the quantitation
            // step runs and whether anything counts as modified.
            List<int> ionDetailsAdded = new List<int>();
            List<int> ionDetailsRemoved = new List<int>();
            List<int> ionDetailsChosen = new List<int>();

            // colRef is the existing ColumnID or, for a new column, its insert action, and it is
            // stored as the method's ColumnID.
            object colRef = CreateColumnModifications();

            if (colRef != null)
            {
                // metRef is the existing MethodID or a new method's insert action; the analysis
                // and the quantitation rows store it as their MethodID.
                object metRef = this.CreateMethodModifications(colRef);

                if (metRef != null)
                {
                    // Runs after the method step because it compares the method's current column
                    // with colRef, the column the method will point to.
                    this.RemoveOrphanedColumns(colRef);
                    // The analysis gets metRef as its MethodID, so it may refer to a method that
                    // exists only as an insert action so far.
                    object anaRef = this.CreateAnalysisModifications(metRef);

                    if (anaRef != null)
                    {
                        // This must run before the quantitation step. It fills the added and
                        // removed lists, and it strips already-present IDs out of
                        // data.IonDetailsIDs, which the quantitation step then reads as the new
                        // ions; the ions chosen are kept first, as that step also reads their rows.
                        ionDetailsChosen.AddRange(data.IonDetailsIDs);
                        this.CreateCompoundsInAnalysisModifications(anaRef, ionDetailsAdded, ionDetailsRemoved);
                        success = true;
                    }

                    // Example: in a mode other than Reuse no chosen ion is stripped, so every
                    // chosen ion lands in ionDetailsAdded and this step runs whenever ions were
                    // chosen; in Reuse with no ion change and no retention time update it is
                    // skipped.
                    if (data.RetentionTimesUpdated || ionDetailsAdded.Count > 0 || ionDetailsRemoved.Count > 0)
                    {
                        this.CreateQuantitationDetailsModifications(metRef, ionDetailsChosen, ionDetailsRemoved);
                    }
                }
            }

            if (success)
            {
                // All actions built above, including delete actions that are never referenced
                // again, are run by this call; if it returns false the method reports failure and
                // leaves data.Summary unchanged.
                if (this.updater.RunActions())
                {
                    // Nothing counts as changed when every wizard flag is false and no ion was
                    // added or removed; the resource message, formatted with the analysis name, is
                    // then appended to the summary.
                    if (!data.AnalysisInfoChanged &&
                        !data.AnalysisNameChanged &&
                        !data.AnalysisSummaryChanged &&
                        !data.AnalysisIonExportModeChanged &&
                        !data.MethodDetailsChanged &&
                        !data.BlobChanged &&
                        !data.ColumnDetailsChanged &&
                        !data.RetentionTimesUpdated &&
                        ionDetailsAdded.Count == 0 &&
                        ionDetailsRemoved.Count == 0)
                    {
                        string res = ResourceMgr.StringResourceManager.GetString("AnalysisModifier_AnalysisNotModified");
                        summaryBuilder.AppendFormat(res, data.AnalysisName);
                        summaryBuilder.AppendLine();
                    }

                    // Set only on success, so a failed run leaves the previous summary in the
                    // wizard data.
                    data.Summary = summaryBuilder.ToString();
                }
                else
                {
                    success = false;
                }
            }

            return success;
        }

        /// <summary>
        /// Builds the column, method and analysis actions without running them and without touching
        /// compounds or quantitation details. It succeeds only when both the method and the
        /// analysis are new inserts: an existing method in Reuse mode, or an existing analysis,
        /// yields an int reference that fails the type tests below.
        /// </summary>
        public bool CreateImportActions()
        {
            bool success = false;

            object colRef = this.CreateColumnModifications();

            if (colRef != null)
            {
                object metRef = this.CreateMethodModifications(colRef);

                if (metRef is MethodAction)
                {
                    // Exposes the insert action's Data, cast to MethodData, through the MethodData
                    // property; the cast gives null if Data is of another type.
                    this.methodData = (metRef as MethodAction).Data as MethodData;
                    object analysisRef = this.CreateAnalysisModifications(metRef);

                    if (analysisRef is AnalysisAction)
                    {
                        this.analysisData = (analysisRef as AnalysisAction).Data as AnalysisData;
                        success = true;
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// Returns the column reference for the method: the current ColumnID when nothing changed
        /// or an existing column is updated in place, or the insert action when data.NewColumn is
        /// set. When the column details changed, each lookup value named by a non-empty
        /// ChemistryName, ParticleName, LengthName or DiameterName gets its own insert action
        /// first, and the column action refers to that action instead of an ID.
        /// </summary>
        private object CreateColumnModifications()
        {
            object colRef = data.ColumnDetails.ColumnID;

            if (data.ColumnDetailsChanged)
            {
                // Column and lookup rows are tagged GC when the global options mode has the
                // TM_COLUMN bit set; the flag is written to every column and lookup action built
                // below.
                bool isGC = (GlobalObjects.OptionsMode & CompoundDatabase.TransMode.TM_COLUMN) > 0;

                object chemRef = data.ColumnDetails.ChemistryID;
                object particlRef = data.ColumnDetails.ParticleID;
                object lenRef = data.ColumnDetails.LengthID;
                object diam = data.ColumnDetails.DiameterID;

                // A non-empty name means a new value was typed, so a new lookup row is inserted
                // and its action replaces the selected ID as the reference; an empty name keeps
                // the ID from ColumnDetails.
                if (data.ChemistryName.Length > 0)
                {
                    ColumnChemistryAction chemAct = this.updater.ActionsFactory.CreateColumnChemistryInsertAction();
                    chemAct.Data["Name"] = data.ChemistryName;
                    chemAct.Data["GC"] = isGC;
                    chemRef = chemAct;
                }

                if (data.ParticleName.Length > 0)
                {
                    ColumnParticleAction particleAct = this.updater.ActionsFactory.CreateColumnParticleInsertAction();
                    particleAct.Data["Name"] = data.ParticleName;
                    particleAct.Data["GC"] = isGC;
                    particlRef = particleAct;
                }

                if (data.LengthName.Length > 0)
                {
                    ColumnLengthAction lenAct = this.updater.ActionsFactory.CreateColumnLengthInsertAction();
                    lenAct.Data["Name"] = data.LengthName;
                    lenAct.Data["GC"] = isGC;
                    lenRef = lenAct;
                }

                if (data.DiameterName.Length > 0)
                {
                    ColumnDiameterAction diamAct = this.updater.ActionsFactory.CreateColumnDiameterInsertAction();
                    diamAct.Data["Name"] = data.DiameterName;
                    diamAct.Data["GC"] = isGC;
                    diam = diamAct;
                }

                // Each flag starts true so that, without a cached row to compare with, every field
                // is written.
                bool nameChanged = true;
                bool chemChanged = true;
                bool particlChanged = true;
                bool diamChanged = true;
                bool lenChanged = true;
                bool partNoChanged = true;
                bool infoChanged = true;

                ColumnAction columsAction = null;

                // A new column is inserted even when ColumnID still names the column it was based
                // on, and colRef becomes the insert action; an existing column is updated in place
                // and keeps its ID as the reference.
                if (data.NewColumn)
                {
                    columsAction = this.updater.ActionsFactory.CreateColumnInsertAction();
                    colRef = columsAction;
                }
                else if (data.ColumnDetails.ColumnID > 0)
                {
                    columsAction = this.updater.ActionsFactory.CreateColumnUpdateAction();
                    columsAction.Data["ColumnsID"] = data.ColumnDetails.ColumnID;
                    colRef = data.ColumnDetails.ColumnID;
                }

                // Compares the edited details with the cached row so that an update writes only
                // the fields that differ; strings compare case-insensitively. Example: cached Name
                // "ABC" and edited Name "abc" leave nameChanged false, so Name is not written.
                if (data.ColumnDetails.ColumnID > 0)
                {
                    CompositeColumnDataRow row = GlobalDatabase.Columns[data.ColumnDetails.ColumnID];

                    if (row != null)
                    {
                        if (row.Name.ToLower() == data.ColumnDetails.Name.ToLower())
                            nameChanged = false;
                        if (row.ChemistryID == data.ColumnDetails.ChemistryID)
                            chemChanged = false;
                        if (row.ParticleID == data.ColumnDetails.ParticleID)
                            particlChanged = false;
                        if (row.DiameterID == data.ColumnDetails.DiameterID)
                            diamChanged = false;
                        if (row.LengthID == data.ColumnDetails.LengthID)
                            lenChanged = false;
                        if (row.PartNo.ToLower() == data.ColumnDetails.PartNo.ToLower())
                            partNoChanged = false;
                        if (row.Info.ToLower() == data.ColumnDetails.Info.ToLower())
                            infoChanged = false;
                    }
                }

                // For a new column every field is written, whatever the comparison found.
                if (nameChanged || data.NewColumn)
                {
                    columsAction.Data["Name"] = data.ColumnDetails.Name;
                }

                if (chemChanged || data.NewColumn)
                {
                    // chemRef may be an int ID or the insert action made above; the action stores
                    // either one unchanged.
                    columsAction.Data["ChemistryID"] = chemRef;
                }

                if (particlChanged || data.NewColumn)
                {
                    columsAction.Data["ParticleID"] = particlRef;
                }

                if (diamChanged || data.NewColumn)
                {
                    columsAction.Data["DiameterID"] = diam;
                }

                if (lenChanged || data.NewColumn)
                {
                    columsAction.Data["LengthID"] = lenRef;
                }

                if (partNoChanged || data.NewColumn)
                {
                    columsAction.Data["PartNo"] = data.ColumnDetails.PartNo;
                }

                if (infoChanged || data.NewColumn)
                {
                    columsAction.Data["Info"] = data.ColumnDetails.Info;
                }

                // GC is written on every path, new column or update.
                columsAction.Data["GC"] = isGC;

                // The summary says updated for an existing column even when no field differed from
                // the cached row.
                this.summaryBuilder.AppendFormat("Column {0} was {1}", data.ColumnDetails.Name, data.NewColumn ? "added" : "updated");
                this.summaryBuilder.AppendLine();
            }

            return colRef;
        }

        /// <summary>
        /// Deletes the column the method used before, and its chemistry, particle, diameter and
        /// length entries, when the edit leaves them unused. This applies only to an existing
        /// method changed in place (Reuse) whose column or method details changed; any other mode
        /// inserts a new method and the existing one keeps its column.
        /// </summary>
        private void RemoveOrphanedColumns(object colRef)
        {
            //Check if an existing column that has been used is no longer used
            if (data.MethodDetails.MethodID > 0 && this.data.ModificationType == ModifyAnalysisWizardData.ModifyType.Reuse)
            {
                if (data.ColumnDetailsChanged || data.MethodDetailsChanged)
                {
                    // Any KeyNotFoundException from the cached lookups below ends the whole check
                    // quietly, with no error reported.
                    try
                    {
                        MethodsDataRow thisMethodRow = GlobalDatabase.Methods[data.MethodDetails.MethodID];

                        if (thisMethodRow != null)
                        {
                            int columnID = thisMethodRow.ColumnID;
                            // When colRef is an int, Equals compares the two IDs by value.
                            // Example: method 7 currently uses column 3 and the edit selects
                            // column 5, so colRef is 5, which differs from 3, and column 3 is
                            // checked for other users.
                            if (columnID > 0 && !colRef.Equals(columnID))
                            {
                                bool isColumnIDUsed = false;

                                // Scans every cached method other than this one; a single other
                                // method using the column is enough to keep it.
                                foreach (MethodsDataRow otherMethodRow in GlobalDatabase.Methods.Dic.Values)
                                {
                                    if (otherMethodRow.MethodID != thisMethodRow.MethodID && columnID == otherMethodRow.ColumnID)
                                    {
                                        isColumnIDUsed = true;
                                        break;
                                    }
                                }

                                // Example: if no other method has ColumnID 3, a delete action for
                                // column 3 is made and logged under its cached name.
                                if (!isColumnIDUsed)
                                {
                                    ColumnAction colAction = this.updater.ActionsFactory.CreateColumnDeleteAction();
                                    colAction.Data["ColumnsID"] = columnID;
                                    this.summaryBuilder.AppendFormat("Unused column {0} was deleted", GlobalDatabase.Columns[columnID].Name);
                                    this.summaryBuilder.AppendLine();
                                }

                                // The old column's lookup rows are examined when the column itself
                                // is deleted or when the column details changed.
                                if (!isColumnIDUsed || data.ColumnDetailsChanged)
                                {
                                    //Check if the ColumnData table row referenced by columnID refs any columnchemistry, columnparticle, columndiameter,
                                    //or columnlength, that are no longer used.
                                    CompositeColumnDataRow thisColumnRow =
                                        GlobalDatabase.Columns[columnID];

                                    // Each flag starts as isColumnIDUsed. When another method
                                    // still uses the old column, the column and all its lookups
                                    // stay, so every flag begins true and nothing below deletes
                                    // anything.
                                    bool chemistryIDUsed = isColumnIDUsed;
                                    bool particleIDUsed = isColumnIDUsed;
                                    bool diameterIDUsed = isColumnIDUsed;
                                    bool lengthIDUsed = isColumnIDUsed;

                                    //The column being modified keeps any chemistry, particle, diameter or length
                                    //that the modification still refers to
                                    if (colRef is ColumnAction && !isColumnIDUsed)
                                    {
                                        // Only a new column's insert action can be a ColumnAction
                                        // here. If it stores the same int ID as the old column for
                                        // a lookup, that lookup is kept; a value that is not an
                                        // int, such as a new lookup's insert action, leaves the
                                        // flag false.
                                        ColumnAction colAction = colRef as ColumnAction;

                                        object lengthID = colAction.Data.FindData("LengthID");
                                        object chemistryID = colAction.Data.FindData("ChemistryID");
                                        object diameterID = colAction.Data.FindData("DiameterID");
                                        object particleID = colAction.Data.FindData("ParticleID");

                                        if (lengthID is int)
                                            lengthIDUsed = thisColumnRow.LengthID == (int)lengthID;

                                        if (chemistryID is int)
                                            chemistryIDUsed = thisColumnRow.ChemistryID == (int)chemistryID;

                                        if (diameterID is int)
                                            diameterIDUsed = thisColumnRow.DiameterID == (int)diameterID;

                                        if (particleID is int)
                                            particleIDUsed = thisColumnRow.ParticleID == (int)particleID;
                                    }

                                    //Any other column still referring to the chemistry, particle, diameter
                                    //or length keeps it in use
                                    if (!isColumnIDUsed || data.ColumnDetailsChanged)
                                    {
                                        if (!isColumnIDUsed)
                                        {
                                            // Any other cached column sharing a lookup ID keeps
                                            // that lookup. Example: old column 3 has chemistry 2;
                                            // if column 5 also has chemistry 2, chemistryIDUsed
                                            // turns true and chemistry 2 is kept, otherwise it is
                                            // deleted.
                                            foreach (ColumnData row in GlobalDatabase.Columns.Dic.Values)
                                            {
                                                // The casts to object force a reference comparison,
                                                // so only the old column's own cached row is
                                                // skipped.
                                                if ((object)row != (object)thisColumnRow)
                                                {
                                                    if (row.LengthID == thisColumnRow.LengthID)
                                                        lengthIDUsed = true;
                                                    if (row.ChemistryID == thisColumnRow.ChemistryID)
                                                        chemistryIDUsed = true;
                                                    if (row.ParticleID == thisColumnRow.ParticleID)
                                                        particleIDUsed = true;
                                                    if (row.DiameterID == thisColumnRow.DiameterID)
                                                        diameterIDUsed = true;
                                                }
                                            }
                                        }

                                        // Each unused lookup gets a delete action keyed by the old
                                        // column's ID for it, and a summary line with its cached
                                        // name.
                                        if (!chemistryIDUsed)
                                        {
                                            ColumnChemistryAction chemAction = this.updater.ActionsFactory.CreateColumnChemistryDeleteAction();
                                            chemAction.Data["ColumnChemistryID"] = thisColumnRow.ChemistryID;
                                            this.summaryBuilder.AppendFormat("Column chemistry {0} removed, no longer used", GlobalDatabase.Chemistry[thisColumnRow.ChemistryID].Name);
                                            this.summaryBuilder.AppendLine();
                                        }

                                        if (!particleIDUsed)
                                        {
                                            ColumnParticleAction particleAction = this.updater.ActionsFactory.CreateColumnParticleDeleteAction();
                                            particleAction.Data["ColumnParticleID"] = thisColumnRow.ParticleID;
                                            this.summaryBuilder.AppendFormat("Column particle {0} removed, no longer used", GlobalDatabase.Particle[thisColumnRow.ParticleID].Name);
                                            this.summaryBuilder.AppendLine();
                                        }

                                        if (!diameterIDUsed)
                                        {
                                            ColumnDiameterAction diameterAction = this.updater.ActionsFactory.CreateColumnDiameterDeleteAction();
                                            diameterAction.Data["ColumnDiameterID"] = thisColumnRow.DiameterID;
                                            this.summaryBuilder.AppendFormat("Column diameter {0} removed, no longer used", GlobalDatabase.Diameter[thisColumnRow.DiameterID].Name);
                                            this.summaryBuilder.AppendLine();
                                        }

                                        if (!lengthIDUsed)
                                        {
                                            ColumnLengthAction lengthAction = this.updater.ActionsFactory.CreateColumnLengthDeleteAction();
                                            lengthAction.Data["ColumnLengthID"] = thisColumnRow.LengthID;
                                            this.summaryBuilder.AppendFormat("Column length {0} removed, no longer used", GlobalDatabase.Length[thisColumnRow.LengthID].Name);
                                            this.summaryBuilder.AppendLine();
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (KeyNotFoundException) { }
                }
            }
        }

        /// <summary>
        /// Returns the method reference for the analysis and quantitation steps. In Reuse mode an
        /// existing method keeps its ID and is updated only when its details, stored files or
        /// column choice changed. In any other mode a new method is inserted and its action is
        /// returned. In Reuse mode with no existing method no action is made and the non-positive
        /// ID is returned.
        /// </summary>
        private object CreateMethodModifications(object columnRef)
        {
            object metRef = data.MethodDetails.MethodID;
            MethodAction methodAction = null;

            if (data.MethodDetails.MethodID > 0 &&
                this.data.ModificationType == ModifyAnalysisWizardData.ModifyType.Reuse)
            {
                // data.NewColumn is included because a new column means the method's ColumnID must
                // be set to the new column's insert action.
                if (data.MethodDetailsChanged || data.BlobChanged || data.NewColumn)
                {
                    methodAction = this.updater.ActionsFactory.CreateMethodUpdateAction();
                    methodAction.Data["MethodID"] = data.MethodDetails.MethodID;
                    metRef = data.MethodDetails.MethodID;

                    this.summaryBuilder.AppendFormat("Method {0} updated", data.MethodDetails.Name);
                    this.summaryBuilder.AppendLine();
                }
            }
            else if (data.ModificationType != ModifyAnalysisWizardData.ModifyType.Reuse)
            {
                // Made whatever MethodID holds, so a method based on an existing one becomes a
                // separate row, and this step does not change the existing method.
                methodAction = this.updater.ActionsFactory.CreateMethodInsertAction();
                metRef = methodAction;

                this.summaryBuilder.AppendFormat("Method {0} created", data.MethodDetails.Name);
                this.summaryBuilder.AppendLine();
            }
            else if (data.MethodDetails.MethodID > 0)
            {
                metRef = data.MethodDetails.MethodID;
            }

            if (methodAction != null)
            {
                // Built only to supply instrument defaults and the allowed file extensions used
                // below.
                InletInformation info = new InletInformation();

                if (data.MethodDetails.MethodID > 0)
                {
                    // A method based on an existing one keeps that method's GUID unless its column
                    // or stored files change, in which case a fresh GUID is generated; its
                    // instrument settings are copied from the existing method details. So a copy
                    // made in another mode with neither change shares the source method's GUID.
                    if (data.ColumnDetailsChanged || data.BlobChanged)
                    {
                        Guid guid = Guid.NewGuid();
                        methodAction.Data["GUID"] = guid.ToString();
                    }
                    else
                    {
                        methodAction.Data["GUID"] = data.MethodDetails.GUID.ToString();
                    }

                    methodAction.Data["GC"] = data.MethodDetails.GC;
                    methodAction.Data["InletType"] = data.MethodDetails.InletType;
                    methodAction.Data["AutosamplerType"] = data.MethodDetails.AutosamplerType;
                    methodAction.Data["DetectorType1"] = data.MethodDetails.DetectorType1;
                    methodAction.Data["DetectorType2"] = data.MethodDetails.DetectorType2;
                }
                else
                {
                    // A brand-new method takes a fresh GUID and the instrument settings of a newly
                    // built InletInformation.
                    Guid guid = Guid.NewGuid();
                    methodAction.Data["GUID"] = guid.ToString();
                    methodAction.Data["GC"] = info.IsGC;
                    methodAction.Data["InletType"] = info.InletType;
                    methodAction.Data["AutosamplerType"] = info.AutosamplerType;
                    methodAction.Data["DetectorType1"] = info.DetectorType1;
                    methodAction.Data["DetectorType2"] = info.DetectorType2;
                }

                // Name, column reference, summary and advice are written on every insert and
                // update; columnRef may be the new column's insert action.
                methodAction.Data["Name"] = data.MethodDetails.Name;
                methodAction.Data["ColumnID"] = columnRef;
                methodAction.Data["Summary"] = data.MethodDetails.Summary;
                methodAction.Data["Advice"] = data.MethodDetails.Advice;

                //Blob action
                if (data.BlobChanged)
                {
                    methodAction.Data["Summary"] = data.MethodDetails.Summary;
                    // Only a method updated in place loses its stored files; a new method leaves
                    // those of the method it was made from.
                    if (this.data.ModificationType == ModifyAnalysisWizardData.ModifyType.Reuse && data.BlobsDS != null && data.BlobsDS.Dic.Count > 0)
                    {
                        // Every row in BlobsDS gets a delete action, so the files read from disk
                        // below take the place of the stored ones rather than adding to them.
                        foreach (DataRow thisRow in data.BlobsDS.Dic.Values)
                        {
                            MethodBlobsDataRow methodBlobRow = (MethodBlobsDataRow)thisRow;
                            MethodBlobAction methodBlobAction = this.updater.ActionsFactory.CreateMethodBlobDeleteAction();
                            methodBlobAction.Data["MethodBlobID"] = methodBlobRow.MethodBlobID;
                        }
                    }

                    // An empty BlobPath adds no files, so in Reuse mode a blob change with no path
                    // leaves the method with no stored files.
                    string blobPath = data.BlobPath;

                    if (blobPath.Length > 0)
                    {
                        //test root dir for only files that match data.MethodBlobs and associated extensions
                        try
                        {
                            // Only ArgumentException and PathTooLongException from the folder scan
                            // are swallowed, and they stop the scan; other exceptions, such as a
                            // missing folder or an unreadable file, reach the caller.
                            string rootPath = Path.GetDirectoryName(blobPath);
                            string methodBlobRootName = Path.GetFileNameWithoutExtension(blobPath);
                            DirectoryInfo dirInfo = new DirectoryInfo(rootPath);
                            FileInfo[] fileInfos = dirInfo.GetFiles();

                            foreach (FileInfo fileInfo in fileInfos)
                            {
                                string fileRootName = Path.GetFileNameWithoutExtension(fileInfo.Name);
                                string fileExt = Path.GetExtension(fileInfo.Name);
                                string searchExt = "*" + fileExt;

                                List<string> goodExtensions = new List<string>(info.GetAllowedExtensions());

                                // A file is taken when its name without extension matches that of
                                // BlobPath ignoring case, and "*" plus its extension is in the
                                // allowed list; the extension test is case-sensitive. Example:
                                // with BlobPath ending in run1.abc and an allowed entry "*.xyz", a
                                // file RUN1.xyz in the same folder is added, while run2.xyz is
                                // not.
                                if (fileRootName != null && fileRootName.Length > 0 && fileRootName.ToLower() == methodBlobRootName.ToLower() && goodExtensions.Contains(searchExt))
                                {
                                    FileStream methodBlobStream = File.OpenRead(fileInfo.FullName);
                                    BinaryReader methodBlobReader = new BinaryReader(methodBlobStream);
                                    // The whole file is read into memory in one call and stored as
                                    // the string that Hexadecimal.BinaryToString makes from its
                                    // bytes.
                                    byte[] methodBlob = methodBlobReader.ReadBytes((int)methodBlobStream.Length);
                                    methodBlobReader.Close();
                                    string methodBlobString = Hexadecimal.BinaryToString(methodBlob);

                                    MethodBlobAction methodBlobAction = this.updater.ActionsFactory.CreateMethodBlobInsertAction();
                                    methodBlobAction.Data["Blob"] = methodBlobString;

                                    // The extension is stored without its leading dot, for example
                                    // "xyz" for ".xyz"; a file with no extension gets no Extension
                                    // value.
                                    if (fileExt.Length > 0)
                                    {
                                        methodBlobAction.Data["Extension"] = fileExt.Remove(0, 1);
                                    }

                                    // The new blob refers to the method action itself, whether
                                    // that action inserts or updates, rather than to an ID.
                                    methodBlobAction.Data["MethodID"] = methodAction;

                                    this.summaryBuilder.AppendFormat("File {0} added to method {1}", fileInfo.Name, data.MethodDetails.Name);
                                    this.summaryBuilder.AppendLine();
                                }
                            }
                        }
                        catch (ArgumentException) { }//np
                        catch (PathTooLongException) { } //np
                    }
                }
                else if (data.MethodDetails.MethodID > 0 && this.data.ModificationType != ModifyAnalysisWizardData.ModifyType.Reuse && data.BlobsDS != null && data.BlobsDS.Dic.Count > 0)
                {
                    // In other modes, a method copied from an existing one whose stored files were
                    // not changed receives a copy of each stored file row, with blob text and
                    // extension unchanged.
                    foreach (DataRow thisRow in data.BlobsDS.Dic.Values)
                    {
                        MethodBlobsDataRow methodBlobRow = (MethodBlobsDataRow)thisRow;
                        MethodBlobAction methodBlobAction = this.updater.ActionsFactory.CreateMethodBlobInsertAction();
                        methodBlobAction.Data["Blob"] = methodBlobRow.Blob;
                        methodBlobAction.Data["Extension"] = methodBlobRow.Extension;
                        methodBlobAction.Data["MethodID"] = methodAction;
                    }
                }
            }

            return metRef;
        }

        /// <summary>
        /// Builds the quantitation detail actions for the method referred to by ma. For an existing
        /// method it reads that method's rows for the chosen and removed ions and deletes those of
        /// removed ions. It updates the rest in Reuse mode, or copies them into new rows in other
        /// modes, each with fresh copies of its per-ion rows. It then inserts default rows for any
        /// chosen ion still without one; by now, in Reuse mode with an existing analysis,
        /// data.IonDetailsIDs holds only the ions new to the analysis.
        /// </summary>
        private void CreateQuantitationDetailsModifications(object ma, List<int> ionDetailsChosen, List<int> ionDetailsRemoved)
        {
            if (ma != null)
            {
                // Ions that already have a quantitation row after the loop below; the final loop
                // skips them so that no ion gets two rows.
                List<int> existingIons = new List<int>();

                if (this.data.MethodDetails.MethodID > 0)
                {
                    // All QuanIonDetails rows are loaded, not just this method's, so the copies
                    // below can look up any referenced row by ID.
                    QuantitationDetailsDataSet ds = new QuantitationDetailsDataSet();
                    QuanIonDetailsDataset qids = new QuanIonDetailsDataset();
                    qids.FillFromDB(GlobalDatabase.DB);

                    ds.MethodID = this.data.MethodDetails.MethodID;
                    // The rows of the ions chosen, kept and new, and of those removed, which are
                    // deleted below.
                    ds.IonDetailIDs = ionDetailsChosen.Concat(ionDetailsRemoved).ToList();
                    // Rows are read for the existing MethodID even when ma is the insert action of
                    // a new method, so a copy starts from the source method's values.
                    ds.FillFromDB(GlobalDatabase.DB);

                    foreach (DataRow thisRow in ds.Dic.Values)
                    {
                        QuantitationDetailsDataRow qrow = (QuantitationDetailsDataRow)thisRow;
                        QuantitationDetailsAction quantDetAction = null;

                        // A removed ion loses its quantitation row and each of its up to five
                        // per-ion rows that has a positive ID.
                        if (ionDetailsRemoved.Contains(qrow.QuantitationDetails_IonDetailsID))
                        {
                            quantDetAction = this.updater.ActionsFactory.CreateQuantitationDetailsDeleteAction();
                            quantDetAction.Data["QuantitationDetailsID"] = qrow.QuantitationDetails_ID;

                            if (qrow.QuanIonDetails_ID1 > 0)
                            {
                                QuanIonDetailsAction qactDel = this.updater.ActionsFactory.CreateQuanIonDetailsDeleteAction();
                                qactDel.Data["QuanIonDetailsID"] = qrow.QuanIonDetails_ID1;
                            }

                            if (qrow.QuanIonDetails_ID2 > 0)
                            {
                                QuanIonDetailsAction qactDel = this.updater.ActionsFactory.CreateQuanIonDetailsDeleteAction();
                                qactDel.Data["QuanIonDetailsID"] = qrow.QuanIonDetails_ID2;
                            }

                            if (qrow.QuanIonDetails_ID3 > 0)
                            {
                                QuanIonDetailsAction qactDel = this.updater.ActionsFactory.CreateQuanIonDetailsDeleteAction();
                                qactDel.Data["QuanIonDetailsID"] = qrow.QuanIonDetails_ID3;
                            }

                            if (qrow.QuanIonDetails_ID4 > 0)
                            {
                                QuanIonDetailsAction qactDel = this.updater.ActionsFactory.CreateQuanIonDetailsDeleteAction();
                                qactDel.Data["QuanIonDetailsID"] = qrow.QuanIonDetails_ID4;
                            }

                            if (qrow.QuanIonDetails_ID5 > 0)
                            {
                                QuanIonDetailsAction qactDel = this.updater.ActionsFactory.CreateQuanIonDetailsDeleteAction();
                                qactDel.Data["QuanIonDetailsID"] = qrow.QuanIonDetails_ID5;
                            }
                        }
                        else
                        {
                            // Reuse updates the row in place by its ID; any other mode inserts a
                            // new row for the new method, so the source method's row is left
                            // alone.
                            if (this.data.ModificationType == ModifyAnalysisWizardData.ModifyType.Reuse)
                            {
                                quantDetAction = this.updater.ActionsFactory.CreateQuantitationDetailsUpdateAction();
                                quantDetAction.Data["QuantitationDetailsID"] = qrow.QuantitationDetails_ID;
                            }
                            else
                            {
                                quantDetAction = this.updater.ActionsFactory.CreateQuantitationDetailsInsertAction();
                            }

                            existingIons.Add(qrow.QuantitationDetails_IonDetailsID);
                            quantDetAction.Data["MethodID"] = ma;
                            quantDetAction.Data["IonDetailsID"] = qrow.QuantitationDetails_IonDetailsID;
                            quantDetAction.Data["CompoundTypeID"] = qrow.QuantitationDetails_CompoundTypeID;
                            quantDetAction.Data["UseRRT"] = qrow.QuantitationDetails_UseRRT;

                            bool rtStored = false;

                            // The lookup is keyed by the quantitation row's ID. A new time is used
                            // only when it is non-empty, differs from the old text and parses as a
                            // float in the current culture; otherwise the stored RT is kept.
                            // Example: OldRT "4.2" with NewRT "4.35" stores 4.35 and logs it,
                            // while NewRT "4.2" keeps the stored value.
                            if (data.QuanDetailRTUpdateLookup.ContainsKey(qrow.QuantitationDetails_ID))
                            {
                                WizardData.UpdateRTWizard.CompoundRTContext ctx = data.QuanDetailRTUpdateLookup[qrow.QuantitationDetails_ID];

                                if (ctx.NewRT != null && ctx.NewRT.Length > 0 && ctx.NewRT != ctx.OldRT)
                                {
                                    try
                                    {
                                        float rt = float.Parse(ctx.NewRT);
                                        quantDetAction.Data["RT"] = rt;
                                        rtStored = true;

                                        this.summaryBuilder.AppendFormat("Retention time for compound {0} (method: {1}) set to {2} mins", ctx.CompoundName, this.data.MethodDetails.Name, ctx.NewRT);
                                        this.summaryBuilder.AppendLine();
                                    }
                                    catch (FormatException) {} //np, application should be handling this
                                }
                            }

                            if (!rtStored)
                            {
                                quantDetAction.Data["RT"] = qrow.QuantitationDetails_RT;
                            }
                           
                            quantDetAction.Data["RRT"] = qrow.QuantitationDetails_RRT;
                            quantDetAction.Data["RRTRefID"] = qrow.QuantitationDetails_RRTRefID;
                            quantDetAction.Data["IS1ID"] = qrow.QuantitationDetails_IS1ID;
                            quantDetAction.Data["IS2ID"] = qrow.QuantitationDetails_IS2ID;
                            quantDetAction.Data["IS3ID"] = qrow.QuantitationDetails_IS3ID;
                            quantDetAction.Data["IS4ID"] = qrow.QuantitationDetails_IS4ID;
                            quantDetAction.Data["IS5ID"] = qrow.QuantitationDetails_IS5ID;
                            quantDetAction.Data["IS6ID"] = qrow.QuantitationDetails_IS6ID;
                            quantDetAction.Data["CalRefID"] = qrow.QuantitationDetails_CalRefID;

                            // Each of the five per-ion slots with a positive ID gets a new insert
                            // action copying the acquisition detail, main flag, ratio and response
                            // flag of the existing row, and the quantitation row points at that
                            // action, in Reuse mode as well as for copies.
                            if (qrow.QuanIonDetails_ID1 > 0)
                            {
                                QuanIonDetailsDataRow qrowqid = qids[qrow.QuanIonDetails_ID1];
                                QuanIonDetailsAction qactionqid = this.updater.ActionsFactory.CreateQuanIonDetailsInsertAction();
                                qactionqid.Data["AcquisitionDetailsID"] = qrowqid.AcquisitionDetailsID;
                                qactionqid.Data["Main"] = qrowqid.Main;
                                qactionqid.Data["Ratio"] = qrowqid.Ratio;
                                qactionqid.Data["UseInResponse"] = qrowqid.UseInResponse;
                                quantDetAction.Data["QuanIonDetails1ID"] = qactionqid;
                            }

                            if (qrow.QuanIonDetails_ID2 > 0)
                            {
                                QuanIonDetailsDataRow qrowqid = qids[qrow.QuanIonDetails_ID2];
                                QuanIonDetailsAction qactionqid = this.updater.ActionsFactory.CreateQuanIonDetailsInsertAction();
                                qactionqid.Data["AcquisitionDetailsID"] = qrowqid.AcquisitionDetailsID;
                                qactionqid.Data["Main"] = qrowqid.Main;
                                qactionqid.Data["Ratio"] = qrowqid.Ratio;
                                qactionqid.Data["UseInResponse"] = qrowqid.UseInResponse;
                                quantDetAction.Data["QuanIonDetails2ID"] = qactionqid;
                            }

                            if (qrow.QuanIonDetails_ID3 > 0)
                            {
                                QuanIonDetailsDataRow qrowqid = qids[qrow.QuanIonDetails_ID3];
                                QuanIonDetailsAction qactionqid = this.updater.ActionsFactory.CreateQuanIonDetailsInsertAction();
                                qactionqid.Data["AcquisitionDetailsID"] = qrowqid.AcquisitionDetailsID;
                                qactionqid.Data["Main"] = qrowqid.Main;
                                qactionqid.Data["Ratio"] = qrowqid.Ratio;
                                qactionqid.Data["UseInResponse"] = qrowqid.UseInResponse;
                                quantDetAction.Data["QuanIonDetails3ID"] = qactionqid;
                            }

                            if (qrow.QuanIonDetails_ID4 > 0)
                            {
                                QuanIonDetailsDataRow qrowqid = qids[qrow.QuanIonDetails_ID4];
                                QuanIonDetailsAction qactionqid = this.updater.ActionsFactory.CreateQuanIonDetailsInsertAction();
                                qactionqid.Data["AcquisitionDetailsID"] = qrowqid.AcquisitionDetailsID;
                                qactionqid.Data["Main"] = qrowqid.Main;
                                qactionqid.Data["Ratio"] = qrowqid.Ratio;
                                qactionqid.Data["UseInResponse"] = qrowqid.UseInResponse;
                                quantDetAction.Data["QuanIonDetails4ID"] = qactionqid;
                            }

                            if (qrow.QuanIonDetails_ID5 > 0)
                            {
                                QuanIonDetailsDataRow qrowqid = qids[qrow.QuanIonDetails_ID5];
                                QuanIonDetailsAction qactionqid = this.updater.ActionsFactory.CreateQuanIonDetailsInsertAction();
                                qactionqid.Data["AcquisitionDetailsID"] = qrowqid.AcquisitionDetailsID;
                                qactionqid.Data["Main"] = qrowqid.Main;
                                qactionqid.Data["Ratio"] = qrowqid.Ratio;
                                qactionqid.Data["UseInResponse"] = qrowqid.UseInResponse;
                                quantDetAction.Data["QuanIonDetails5ID"] = qactionqid;
                            }

                            quantDetAction.Data["UsePPM"] = qrow.QuantitationDetails_UsePPM;
                            quantDetAction.Data["MassWindow"] = qrow.QuantitationDetails_MassWindow;
                        }
                    }
                }

                // In Reuse mode with an existing analysis this list now holds only ions new to the
                // analysis; otherwise it holds every chosen ion, and those already handled above
                // are skipped.
                if (this.data.IonDetailsIDs.Count > 0)
                {
                    foreach (int ionDetailsID in this.data.IonDetailsIDs)
                    {
                        if (!existingIons.Contains(ionDetailsID))
                        {
                            QuantitationDetailsAction quantDetAction = this.updater.ActionsFactory.CreateQuantitationDetailsInsertAction();
                            quantDetAction.Data["MethodID"] = ma;
                            quantDetAction.Data["IonDetailsID"] = ionDetailsID;

                            // The ion's compound name is the key for a new retention time. Unlike
                            // the update path, the text is not compared with an old value, and
                            // text that does not parse leaves RT unset.
                            IonDetailsDataRow ionDetailsRow = GlobalDatabase.IonDetails[ionDetailsID];
                            CompoundDataRow compRow = GlobalDatabase.Compound[ionDetailsRow.CompoundID];

                            if (this.data.CompoundNameRTUpdateLookup.ContainsKey(compRow.Name))
                            {
                                WizardData.UpdateRTWizard.CompoundRTContext ctx = this.data.CompoundNameRTUpdateLookup[compRow.Name];
                                if (ctx.NewRT != null && ctx.NewRT.Length > 0)
                                {
                                    try
                                    {
                                        quantDetAction.Data["RT"] = float.Parse(ctx.NewRT);
                                    }
                                    catch (FormatException) {} //np, application should be handling this
                                }
                            }

                            // Each acquisition detail slot with a positive ID becomes a new
                            // per-ion row; only slot 1 is marked Main, every slot is used in the
                            // response, and no Ratio is written.
                            if (ionDetailsRow.AcquisitionDetails1 > 0)
                            {
                                QuanIonDetailsAction qactionqid = this.updater.ActionsFactory.CreateQuanIonDetailsInsertAction();
                                qactionqid.Data["AcquisitionDetailsID"] = ionDetailsRow.AcquisitionDetails1;
                                qactionqid.Data["Main"] = true;
                                qactionqid.Data["UseInResponse"] = true;
                                quantDetAction.Data["QuanIonDetails1ID"] = qactionqid;
                            }

                            if (ionDetailsRow.AcquisitionDetails2 > 0)
                            {
                                QuanIonDetailsAction qactionqid = this.updater.ActionsFactory.CreateQuanIonDetailsInsertAction();
                                qactionqid.Data["AcquisitionDetailsID"] = ionDetailsRow.AcquisitionDetails2;
                                qactionqid.Data["UseInResponse"] = true;
                                quantDetAction.Data["QuanIonDetails2ID"] = qactionqid;
                            }

                            if (ionDetailsRow.AcquisitionDetails3 > 0)
                            {
                                QuanIonDetailsAction qactionqid = this.updater.ActionsFactory.CreateQuanIonDetailsInsertAction();
                                qactionqid.Data["AcquisitionDetailsID"] = ionDetailsRow.AcquisitionDetails3;
                                qactionqid.Data["UseInResponse"] = true;
                                quantDetAction.Data["QuanIonDetails3ID"] = qactionqid;
                            }

                            if (ionDetailsRow.AcquisitionDetails4 > 0)
                            {
                                QuanIonDetailsAction qactionqid = this.updater.ActionsFactory.CreateQuanIonDetailsInsertAction();
                                qactionqid.Data["AcquisitionDetailsID"] = ionDetailsRow.AcquisitionDetails4;
                                qactionqid.Data["UseInResponse"] = true;
                                quantDetAction.Data["QuanIonDetails4ID"] = qactionqid;
                            }

                            if (ionDetailsRow.AcquisitionDetails5 > 0)
                            {
                                QuanIonDetailsAction qactionqid = this.updater.ActionsFactory.CreateQuanIonDetailsInsertAction();
                                qactionqid.Data["AcquisitionDetailsID"] = ionDetailsRow.AcquisitionDetails5;
                                qactionqid.Data["UseInResponse"] = true;
                                quantDetAction.Data["QuanIonDetails5ID"] = qactionqid;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the analysis reference for the compounds step. A new analysis (AnalysisID zero
        /// or less) is always inserted and its action returned; an existing one keeps its ID and is
        /// updated only when its info, name, summary or ion export mode changed. Every action made
        /// here gets all five fields, with methodRef as MethodID.
        /// </summary>
        private object CreateAnalysisModifications(object methodRef)
        {
            object anaRef = data.AnalysisID;

            if (data.AnalysisID <= 0 || (data.AnalysisID > 0 && (this.data.AnalysisInfoChanged || this.data.AnalysisNameChanged || this.data.AnalysisSummaryChanged || this.data.AnalysisIonExportModeChanged)))
            {
                AnalysisAction analysisAction = null;

                if (data.AnalysisID > 0)
                {
                    analysisAction = this.updater.ActionsFactory.CreateAnalysisUpdateAction();
                    analysisAction.Data["AnalysisID"] = data.AnalysisID;

                    anaRef = data.AnalysisID;
                    this.summaryBuilder.AppendFormat("Analysis {0} updated", data.AnalysisName);
                    this.summaryBuilder.AppendLine();
                }
                else
                {
                    analysisAction = this.updater.ActionsFactory.CreateAnalysisInsertAction();
                    anaRef = analysisAction;

                    this.summaryBuilder.AppendFormat("Analysis {0} created", data.AnalysisName);
                    this.summaryBuilder.AppendLine();
                }

                analysisAction.Data["Name"] = data.AnalysisName;
                analysisAction.Data["Info"] = data.AnalysisInfo;
                analysisAction.Data["Summary"] = data.AnalysisSummary;
                analysisAction.Data["MethodID"] = methodRef;
                // The export mode enum is stored as its int value.
                analysisAction.Data["IonExportMode"] = (int)data.AnalysisIonExportMode;
            }

            return anaRef;
        }

        /// <summary>
        /// Fills ionDetailsAdded and ionDetailsRemoved from scratch and makes the
        /// compound-in-analysis inserts and deletes. In Reuse mode with an existing analysis, each
        /// existing row whose ion is no longer chosen is deleted, and each still-chosen ion is
        /// removed from data.IonDetailsIDs, so what remains there is new. Example: existing ions
        /// 10, 11 and 13 with 10, 11 and 12 chosen delete 13 and insert 12, leaving removed {13},
        /// added {12} and IonDetailsIDs {12}.
        /// </summary>
        private void CreateCompoundsInAnalysisModifications(object analysisRef, List<int> ionDetailsAdded, List<int> ionDetailsRemoved)
        {
            ionDetailsAdded.Clear();
            ionDetailsRemoved.Clear();

            // With no chosen ions nothing is added or removed, even if the analysis has compound
            // rows.
            if (this.data.IonDetailsIDs.Count > 0)
            {
                if (this.data.ModificationType == ModifyAnalysisWizardData.ModifyType.Reuse && this.data.AnalysisID > 0)
                {
                    //need to go through existing list to fetch new ions and remove removed ions (this can happen if a compound is removed)
                    foreach (DataRow thisRow in this.data.CompoundsInAnalysesDS.Dic.Values)
                    {
                        CompoundsInAnalysesDataRow compAnaRow = (CompoundsInAnalysesDataRow)thisRow;
                        bool found = false;

                        foreach (int ionDetailID in this.data.IonDetailsIDs)
                        {
                            if (compAnaRow.IonDetailsID == ionDetailID)
                            {
                                found = true;
                                break;
                            }
                        }

                        if (!found)
                        {
                            CompoundsInAnalysisAction caa = this.updater.ActionsFactory.CreateCompoundsInAnalysisDeleteAction();
                            caa.Data["CompoundsInAnalysisID"] = compAnaRow.CompoundsInAnalysisID;
                            // Recorded so that the quantitation step deletes this ion's
                            // quantitation rows as well.
                            ionDetailsRemoved.Add(compAnaRow.IonDetailsID);

                            //log
                            CompoundsRow compRow = GlobalDatabase.CompoundIonDetails.FindFromIonDetailsID(compAnaRow.IonDetailsID);

                            // The log line is skipped when no compound is found for the ion; the
                            // delete action is made either way.
                            if (compRow != null)
                            {
                                this.summaryBuilder.AppendFormat("Compound {0} removed from analysis {1}", compRow.Name, this.data.AnalysisName);
                                this.summaryBuilder.AppendLine();
                            }
                        }
                        else
                        {
                            // Removes the first matching entry from the wizard's own list, which
                            // the insert loop below and the quantitation step both read.
                            this.data.IonDetailsIDs.Remove(compAnaRow.IonDetailsID);
                        }
                    }
                }

                //remaining in data.IonDetailsID are new to the method
                foreach (int ionDetailID in this.data.IonDetailsIDs)
                {
                    // In other modes, or for a new analysis, every chosen ion is inserted here;
                    // analysisRef may be the new analysis's insert action.
                    CompoundsInAnalysisAction caa = this.updater.ActionsFactory.CreateCompoundsInAnalysisInsertAction();
                    caa.Data["AnalysisID"] = analysisRef;
                    caa.Data["IonDetailsID"] = ionDetailID;
                    // Every insert is recorded as added, which alone is enough to make DoModify
                    // run the quantitation step.
                    ionDetailsAdded.Add(ionDetailID);

                    //log
                    CompoundsRow compRow = GlobalDatabase.CompoundIonDetails.FindFromIonDetailsID(ionDetailID);
                    // The compound found for the ion supplies the name for the summary line.
                    this.summaryBuilder.AppendFormat("Compound {0} added to analysis {1}", compRow.Name, this.data.AnalysisName);
                    this.summaryBuilder.AppendLine();
                }
            }
        }
    }
}
