// Stand-in for the outside library ImporterClassLibrary: writes what an import read into the
// database through its actions, as the import preferences say. A compound is matched by name,
// trimmed and in any case; an ion of a compound by its kind (SIR or MRM) and ion mode; an
// acquisition row of an ion by its masses. Cone voltages are converted on the way in when the
// conversion data asks for it and names a mapping.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CompoundDatabaseClassLibrary;
using CompoundDatabaseClassLibrary.Actions;
using ConeVoltageConversionClassLibrary;
using ImporterClassLibrary.Preferences;

namespace ImporterClassLibrary
{
    /// <summary>
    /// One line of an import: a compound and, when it has a parent mass, one acquisition row of
    /// one of its ions (an MRM transition or a SIR mass).
    /// </summary>
    internal class ImportRecord
    {
        /// <summary>
        /// The parts of the column of an analysis made by an import, in the order of Column.
        /// </summary>
        internal static readonly string[] ColumnParts = { "Chemistry", "Particle", "Length", "Diameter" };

        internal int Line;
        internal string Name = "";
        internal string Formula = "";
        internal string Mass = "";
        internal string CAS = "";
        internal string IonMode = "";
        internal float? ParentMass;
        internal float? ProductMass;
        internal float? ConeVoltage;
        internal float? CollisionEnergy;
        internal float? RT;
        internal string Spectrum = "";
        internal string[] Column = { "", "", "", "" };
    }

    /// <summary>
    /// Writes the records of an import, with its counts for the summary.
    /// </summary>
    internal class ImportWriter
    {
        private const int MaximumAcquisitions = 5;

        private CompoundDatabase db;
        private DBUpdater updater;
        private ImportPreferencesManager preferences;
        private InstrumentMapping mapping;
        private MRMAcquisitionDetailsDataSet mrmRows;
        private SIRAcquisitionDetailsDataSet sirRows;
        private Dictionary<string, int> counts = new Dictionary<string, int>();
        private List<string> summary = new List<string>();

        internal ImportWriter(CompoundDatabase db, DBUpdater updater, ImportPreferencesManager preferences, ConversionData conversion)
        {
            this.db = db;
            this.updater = updater;
            this.preferences = preferences;
            this.mapping = conversion != null && conversion.ConvertConeVoltages ? conversion.InstrumentMapping : null;
        }

        /// <summary>
        /// What the last write did, a line a kind of item.
        /// </summary>
        internal string Summary
        {
            get
            {
                return string.Join(Environment.NewLine, summary);
            }
        }

        /// <summary>
        /// Writes the compounds of records and, when importIons is set, their ions, each of the
        /// kind ionType or, when it is null, MRM when it has a product mass and SIR otherwise.
        /// With analysisName, the ions written or kept also make an analysis of that name, with a
        /// method of that name holding their retention times, on a new column of that name whose
        /// parts the records give, a stored part matched by name; with method and analysis, the
        /// actions or keys of a method and analysis, they join those. The updater's queue runs
        /// with them. Nothing is written, and errors gets the reasons, when a record cannot be
        /// written or the database refuses the change.
        /// </summary>
        internal bool Write(List<ImportRecord> records, bool importIons, CompoundDatabase.TransMode? ionType, List<string> errors, string analysisName = null, object method = null, object analysis = null)
        {
            Dictionary<string, int> ionModes = Filled(new IonModeDataset()).Dic.Values.Cast<IonModeDataRow>()
                .GroupBy(row => row.Name.Trim().ToUpperInvariant()).ToDictionary(group => group.Key, group => group.First().IonModeID);
            if (importIons)
            {
                Check(records, ionType, ionModes, errors);
            }
            string[] column = ImportRecord.ColumnParts.Select((part, index) => First(records, record => record.Column[index])).ToArray();
            if (analysisName != null)
            {
                errors.AddRange(ImportRecord.ColumnParts.Where((part, index) => column[index].Length == 0)
                    .Select(part => string.Format("No line gives the {0} of the analysis's column.", part)));
            }
            if (errors.Count > 0)
            {
                return false;
            }

            counts.Clear();
            Dictionary<string, CompoundDataRow> compounds = Filled(new CompoundDataset()).Dic.Values.Cast<CompoundDataRow>()
                .GroupBy(row => Key(row.Name)).ToDictionary(group => group.Key, group => group.First());
            mrmRows = Filled(new MRMAcquisitionDetailsDataSet());
            sirRows = Filled(new SIRAcquisitionDetailsDataSet());
            List<IonDetailsDataRow> ions = Filled(new IonDetailsDataSet()).Dic.Values.Cast<IonDetailsDataRow>().ToList();
            List<KeyValuePair<object, float>> analysisIons = new List<KeyValuePair<object, float>>();

            foreach (IGrouping<string, ImportRecord> compound in records.GroupBy(record => Key(record.Name)))
            {
                CompoundDataRow existing;
                compounds.TryGetValue(compound.Key, out existing);
                object compoundID = WriteCompound(compound.ToList(), existing);
                if (compoundID == null || !importIons)
                {
                    continue;
                }
                foreach (IGrouping<KeyValuePair<int, CompoundDatabase.TransMode>, ImportRecord> ion in compound.Where(record => record.ParentMass.HasValue)
                    .GroupBy(record => new KeyValuePair<int, CompoundDatabase.TransMode>(ionModes[record.IonMode.Trim().ToUpperInvariant()], TypeOf(record, ionType))))
                {
                    List<IonDetailsDataRow> ofType = existing == null ? new List<IonDetailsDataRow>()
                        : ions.Where(row => row.CompoundID == existing.CompoundID && row.Type == (int)ion.Key.Value).ToList();
                    object ionID = WriteIon(compoundID, ion.Key.Key, ion.Key.Value, ion.ToList(), existing == null, ofType);
                    if (ionID != null)
                    {
                        ImportRecord timed = ion.FirstOrDefault(record => record.RT.HasValue);
                        analysisIons.Add(new KeyValuePair<object, float>(ionID, timed == null ? 0.0f : timed.RT.Value));
                    }
                }
            }
            if (analysisName != null && analysisIons.Count > 0)
            {
                ColumnAction columnAction = updater.ActionsFactory.CreateColumnInsertAction();
                columnAction.Data["Name"] = analysisName;
                columnAction.Data["ChemistryID"] = ColumnPart(new ColumnChemistryDataset(), updater.ActionsFactory.CreateColumnChemistryInsertAction, column[0]);
                columnAction.Data["ParticleID"] = ColumnPart(new ColumnParticleDataset(), updater.ActionsFactory.CreateColumnParticleInsertAction, column[1]);
                columnAction.Data["LengthID"] = ColumnPart(new ColumnLengthDataset(), updater.ActionsFactory.CreateColumnLengthInsertAction, column[2]);
                columnAction.Data["DiameterID"] = ColumnPart(new ColumnDiameterDataset(), updater.ActionsFactory.CreateColumnDiameterInsertAction, column[3]);
                method = updater.ActionsFactory.CreateMethodInsertAction();
                ((MethodAction)method).Data["Name"] = analysisName;
                ((MethodAction)method).Data["GUID"] = Guid.NewGuid().ToString();
                ((MethodAction)method).Data["ColumnID"] = columnAction;
                analysis = updater.ActionsFactory.CreateAnalysisInsertAction();
                ((AnalysisAction)analysis).Data["Name"] = analysisName;
                ((AnalysisAction)analysis).Data["MethodID"] = method;
            }
            if (analysis != null)
            {
                Link(method, analysis, analysisIons);
            }

            summary.Clear();
            summary.Add(Counts("Compounds"));
            if (importIons)
            {
                summary.Add(Counts("Ion details"));
            }
            if (analysisName != null)
            {
                summary.Add(analysisIons.Count > 0 ? string.Format("Analysis {0} created with {1} ion details.", analysisName, analysisIons.Count) : "No analysis was created, as no ion details were imported.");
            }
            else if (analysis != null)
            {
                summary.Add(string.Format("The analysis holds {0} ion details.", analysisIons.Count));
            }
            if (!updater.RunActions())
            {
                errors.Add("The database could not be changed.");
                return false;
            }
            return true;
        }

        private void Check(List<ImportRecord> records, CompoundDatabase.TransMode? ionType, Dictionary<string, int> ionModes, List<string> errors)
        {
            foreach (ImportRecord record in records.Where(r => r.ParentMass.HasValue))
            {
                if (!ionModes.ContainsKey(record.IonMode.Trim().ToUpperInvariant()))
                {
                    errors.Add(string.Format("Line {0}: the ion mode \"{1}\" is not one of the database's.", record.Line, record.IonMode));
                }
                else if (ionType == CompoundDatabase.TransMode.QUALIFIER_ION && !record.ProductMass.HasValue)
                {
                    errors.Add(string.Format("Line {0}: an MRM transition needs a product mass.", record.Line));
                }
            }
            if (errors.Count == 0)
            {
                foreach (IGrouping<string, ImportRecord> ion in records.Where(r => r.ParentMass.HasValue)
                    .GroupBy(r => Key(r.Name) + "|" + r.IonMode.Trim().ToUpperInvariant() + "|" + TypeOf(r, ionType)).Where(group => group.Count() > MaximumAcquisitions))
                {
                    errors.Add(string.Format("Line {0}: an ion holds at most {1} acquisition rows.", ion.ElementAt(MaximumAcquisitions).Line, MaximumAcquisitions));
                }
            }
        }

        /// <summary>
        /// Adds, changes or keeps the compound; its ID or insert action, or null when it is not in
        /// the database and new compounds are ignored.
        /// </summary>
        private object WriteCompound(List<ImportRecord> records, CompoundDataRow existing)
        {
            Dictionary<string, string> values = new Dictionary<string, string>
            {
                { "Name", records[0].Name.Trim() },
                { "Formula", First(records, record => record.Formula) },
                { "Mass", First(records, record => record.Mass) },
                { "CAS", First(records, record => record.CAS) }
            };
            CompoundAction action;
            if (existing == null)
            {
                if (preferences.CompoundImportPrefs.NewItemImportMode == ImportPreferences.IMPORT_MODE_NEW_ITEM.IMPORT_MODE_NEW_IGNORE)
                {
                    Count("Compounds", "ignored");
                    return null;
                }
                action = updater.ActionsFactory.CreateCompoundInsertAction();
                Count("Compounds", "added");
            }
            else
            {
                switch (preferences.CompoundImportPrefs.ExistingItemImportMode)
                {
                    case ImportPreferences.IMPORT_MODE_EXISTING_ITEM.IMPORT_MODE_EXISTING_OVERWRITE:
                        Count("Compounds", "overwritten");
                        break;
                    case ImportPreferences.IMPORT_MODE_EXISTING_ITEM.IMPORT_MODE_EXISTING_UPDATE:
                        values = values.Where(value => value.Value.Length > 0).ToDictionary(value => value.Key, value => value.Value);
                        Count("Compounds", "updated");
                        break;
                    default:
                        Count("Compounds", "kept");
                        return existing.CompoundID;
                }
                action = updater.ActionsFactory.CreateCompoundUpdateAction();
                action.Data["CompoundID"] = existing.CompoundID;
                values.Remove("Name");
            }
            foreach (KeyValuePair<string, string> value in values)
            {
                action.Data[value.Key] = value.Value;
            }
            return existing == null ? (object)action : existing.CompoundID;
        }

        /// <summary>
        /// Adds, changes or keeps the ion; its ID or insert action, or null when the preferences
        /// leave it out.
        /// </summary>
        private object WriteIon(object compoundID, int ionModeID, CompoundDatabase.TransMode type, List<ImportRecord> records, bool newCompound, List<IonDetailsDataRow> ofType)
        {
            IonDetailsDataRow sameMode = ofType.FirstOrDefault(row => row.IonModeID == ionModeID);
            ImportPreferences.IMPORT_MODE_NEW_ITEM addMode = newCompound ? preferences.AcquisitionImportPrefs.NewItemImportModeForNewCompound
                : ofType.Count == 0 ? preferences.AcquisitionImportPrefs.NewItemImportModeForExistingCompound
                : preferences.AcquisitionImportPrefs.NewItemImportModeForExistingCompoundDIM;
            if (sameMode == null && addMode == ImportPreferences.IMPORT_MODE_NEW_ITEM.IMPORT_MODE_NEW_IGNORE)
            {
                Count("Ion details", "ignored");
                return null;
            }
            if (sameMode == null)
            {
                IonDetailsAction insert = updater.ActionsFactory.CreateIonDetailsInsertAction();
                insert.Data["CompoundID"] = compoundID;
                insert.Data["IonModeID"] = ionModeID;
                insert.Data["Type"] = (int)type;
                insert.Data["SpectrumID"] = Spectrum(records);
                for (int slot = 0; slot < records.Count; slot++)
                {
                    insert.Data["AcquisitionDetails" + (slot + 1)] = InsertAcquisition(type, records[slot]);
                }
                Count("Ion details", "added");
                return insert;
            }

            List<int> slots = new List<int> { sameMode.AcquisitionDetails1, sameMode.AcquisitionDetails2, sameMode.AcquisitionDetails3, sameMode.AcquisitionDetails4, sameMode.AcquisitionDetails5 };
            IonDetailsAction update = updater.ActionsFactory.CreateIonDetailsUpdateAction();
            update.Data["IonDetailsID"] = sameMode.IonDetailsID;
            switch (preferences.AcquisitionImportPrefs.ExistingItemImportModeForExistingCompoundMIM)
            {
                case ImportPreferences.IMPORT_MODE_EXISTING_ITEM.IMPORT_MODE_EXISTING_OVERWRITE:
                    foreach (int acquisition in slots.Where(id => id > 0))
                    {
                        DeleteAcquisition(type, acquisition);
                    }
                    update.Data["SpectrumID"] = Spectrum(records);
                    for (int slot = 0; slot < MaximumAcquisitions; slot++)
                    {
                        update.Data["AcquisitionDetails" + (slot + 1)] = slot < records.Count ? InsertAcquisition(type, records[slot]) : (object)0;
                    }
                    Count("Ion details", "overwritten");
                    break;
                case ImportPreferences.IMPORT_MODE_EXISTING_ITEM.IMPORT_MODE_EXISTING_UPDATE:
                    foreach (ImportRecord record in records)
                    {
                        int match = slots.FirstOrDefault(id => id > 0 && SameMasses(type, id, record));
                        if (match > 0)
                        {
                            AcquisitionValues(UpdateAcquisition(type, match), type, record);
                        }
                        else if (slots.Contains(0))
                        {
                            int free = slots.IndexOf(0);
                            slots[free] = -1;
                            update.Data["AcquisitionDetails" + (free + 1)] = InsertAcquisition(type, record);
                        }
                    }
                    Count("Ion details", "updated");
                    break;
                default:
                    Count("Ion details", "kept");
                    break;
            }
            return sameMode.IonDetailsID;
        }

        private void Link(object method, object analysis, List<KeyValuePair<object, float>> ions)
        {
            foreach (KeyValuePair<object, float> ion in ions)
            {
                CompoundsInAnalysisAction link = updater.ActionsFactory.CreateCompoundsInAnalysisInsertAction();
                link.Data["AnalysisID"] = analysis;
                link.Data["IonDetailsID"] = ion.Key;
                QuantitationDetailsAction quantitation = updater.ActionsFactory.CreateQuantitationDetailsInsertAction();
                quantitation.Data["MethodID"] = method;
                quantitation.Data["IonDetailsID"] = ion.Key;
                quantitation.Data["RT"] = ion.Value;
            }
        }

        /// <summary>
        /// The key of the stored column part of parts named name, in any case, or the insert
        /// action of a new one.
        /// </summary>
        private object ColumnPart(Dataset parts, Func<DBAction> insert, string name)
        {
            ColumnBaseDataRow stored = Filled(parts).Dic.Values.Cast<ColumnBaseDataRow>().FirstOrDefault(row => Key(row.Name) == Key(name));
            if (stored != null)
            {
                return stored.ID;
            }
            DBAction action = insert();
            action.Data["Name"] = name;
            return action;
        }

        /// <summary>
        /// The insert action of the first spectrum of records, or 0 when they have none.
        /// </summary>
        private object Spectrum(List<ImportRecord> records)
        {
            ImportRecord record = records.FirstOrDefault(r => r.Spectrum.Length > 0);
            if (record == null)
            {
                return 0;
            }
            SpectrumAction spectrum = updater.ActionsFactory.CreateSpectrumInsertAction();
            spectrum.Data["Spectrum"] = record.Spectrum;
            return spectrum;
        }

        private DBAction InsertAcquisition(CompoundDatabase.TransMode type, ImportRecord record)
        {
            DBAction action = type == CompoundDatabase.TransMode.QUALIFIER_ION ? (DBAction)updater.ActionsFactory.CreateMRMAcquisitionDetailsInsertAction()
                : updater.ActionsFactory.CreateSIRAcquisitionDetailsInsertAction();
            AcquisitionValues(action, type, record);
            return action;
        }

        private DBAction UpdateAcquisition(CompoundDatabase.TransMode type, int id)
        {
            DBAction action = type == CompoundDatabase.TransMode.QUALIFIER_ION ? (DBAction)updater.ActionsFactory.CreateMRMAcquisitionDetailsUpdateAction()
                : updater.ActionsFactory.CreateSIRAcquisitionDetailsUpdateAction();
            action.Data["AcquisitionDetailsID"] = id;
            return action;
        }

        private void DeleteAcquisition(CompoundDatabase.TransMode type, int id)
        {
            DBAction action = type == CompoundDatabase.TransMode.QUALIFIER_ION ? updater.ActionsFactory.CreateMRMAcquisitionDetailsDeleteAction()
                : updater.ActionsFactory.CreateSIRAcquisitionDetailsDeleteAction();
            action.Data["AcquisitionDetailsID"] = id;
        }

        private void AcquisitionValues(DBAction action, CompoundDatabase.TransMode type, ImportRecord record)
        {
            float coneVoltage = record.ConeVoltage ?? 0.0f;
            action.Data["CV"] = mapping == null ? coneVoltage : (float)Math.Round(mapping.Convert(coneVoltage));
            if (type == CompoundDatabase.TransMode.QUALIFIER_ION)
            {
                action.Data["ParentMass"] = record.ParentMass.Value;
                action.Data["ProductMass"] = record.ProductMass.Value;
                action.Data["CE"] = record.CollisionEnergy ?? 0.0f;
            }
            else
            {
                action.Data["Mass"] = record.ParentMass.Value;
            }
        }

        private bool SameMasses(CompoundDatabase.TransMode type, int id, ImportRecord record)
        {
            if (type == CompoundDatabase.TransMode.QUALIFIER_ION)
            {
                MRMAcquisitionDetailsDataRow mrm = mrmRows[id];
                return mrm != null && Math.Abs(mrm.ParentMass - record.ParentMass.Value) < 0.001f && Math.Abs(mrm.ProductMass - record.ProductMass.Value) < 0.001f;
            }
            SIRAcquisitionDetailsDataRow sir = sirRows[id];
            return sir != null && Math.Abs(sir.Mass - record.ParentMass.Value) < 0.001f;
        }

        private static CompoundDatabase.TransMode TypeOf(ImportRecord record, CompoundDatabase.TransMode? ionType)
        {
            return ionType ?? (record.ProductMass.HasValue ? CompoundDatabase.TransMode.QUALIFIER_ION : CompoundDatabase.TransMode.TARGET_ION);
        }

        private static string Key(string name)
        {
            return name.Trim().ToLowerInvariant();
        }

        private static string First(List<ImportRecord> records, Func<ImportRecord, string> field)
        {
            return records.Select(record => field(record).Trim()).FirstOrDefault(value => value.Length > 0) ?? "";
        }

        private T Filled<T>(T dataset) where T : Dataset
        {
            dataset.FillFromDB(db);
            return dataset;
        }

        private void Count(string kind, string what)
        {
            string key = kind + "|" + what;
            counts[key] = (counts.ContainsKey(key) ? counts[key] : 0) + 1;
        }

        private string Counts(string kind)
        {
            return kind + ": " + string.Join(", ", new string[] { "added", "overwritten", "updated", "kept", "ignored" }
                .Select(what => (counts.ContainsKey(kind + "|" + what) ? counts[kind + "|" + what] : 0).ToString(CultureInfo.InvariantCulture) + " " + what)) + ".";
        }
    }
}
