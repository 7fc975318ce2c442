// Stand-in for the outside library ImporterClassLibrary: imports the compounds of another
// compound database file, with their ions of the open database's mode, their acquisition rows and
// spectra, through ImportWriter as the import preferences say: with existing compounds updated
// and new ones ignored, it updates; with new ones added and existing ones ignored, it appends.
using System;
using System.Collections.Generic;
using System.Linq;
using CompoundDatabaseClassLibrary;
using ImporterClassLibrary.Preferences;

namespace ImporterClassLibrary
{
    /// <summary>
    /// Imports another database file.
    /// </summary>
    public class DatabaseImporter : FileImporter, IDisposable
    {
        private CompoundDatabase source;
        private CompoundDatabase.TransMode mode;

        internal DatabaseImporter(CompoundDatabase db, CompoundDatabase.TransMode mode, CompoundDatabase source)
            : base(db, new DBUpdater(db, null), ImportPreferencesManager.Instance, null)
        {
            this.source = source;
            this.mode = mode;
        }

        /// <summary>
        /// Imports the compounds of the other database; false, with the faults in Errors, when
        /// nothing was written.
        /// </summary>
        internal bool Import()
        {
            Errors.Clear();
            Dictionary<int, string> ionModes = Filled(new IonModeDataset()).Dic.Values.Cast<IonModeDataRow>().ToDictionary(row => row.IonModeID, row => row.Name);
            Dictionary<int, DataRow> mrm = Filled(new MRMAcquisitionDetailsDataSet()).Dic;
            Dictionary<int, DataRow> sir = Filled(new SIRAcquisitionDetailsDataSet()).Dic;
            Dictionary<int, DataRow> spectra = Filled(new SpectrumDataset()).Dic;
            List<IonDetailsDataRow> ions = Filled(new IonDetailsDataSet(mode)).Dic.Values.Cast<IonDetailsDataRow>().ToList();
            List<ImportRecord> records = new List<ImportRecord>();
            foreach (CompoundDataRow compound in Filled(new CompoundDataset()).Dic.Values)
            {
                ImportRecord first = new ImportRecord { Line = compound.CompoundID, Name = compound.Name, Formula = compound.Formula, Mass = compound.Mass, CAS = compound.CAS };
                records.Add(first);
                foreach (IonDetailsDataRow ion in ions.Where(row => row.CompoundID == compound.CompoundID))
                {
                    foreach (int acquisition in new int[] { ion.AcquisitionDetails1, ion.AcquisitionDetails2, ion.AcquisitionDetails3, ion.AcquisitionDetails4, ion.AcquisitionDetails5 }.Where(id => id > 0))
                    {
                        ImportRecord record = new ImportRecord { Line = compound.CompoundID, Name = compound.Name, IonMode = ionModes[ion.IonModeID] };
                        record.Spectrum = spectra.ContainsKey(ion.SpectrumID) ? ((SpectrumDataRow)spectra[ion.SpectrumID]).Spectrum : "";
                        if (CompoundDatabase.IsMRM((CompoundDatabase.TransMode)ion.Type) && mrm.ContainsKey(acquisition))
                        {
                            MRMAcquisitionDetailsDataRow row = (MRMAcquisitionDetailsDataRow)mrm[acquisition];
                            record.ParentMass = row.ParentMass;
                            record.ProductMass = row.ProductMass;
                            record.ConeVoltage = row.CV;
                            record.CollisionEnergy = row.CE;
                        }
                        else if (sir.ContainsKey(acquisition))
                        {
                            SIRAcquisitionDetailsDataRow row = (SIRAcquisitionDetailsDataRow)sir[acquisition];
                            record.ParentMass = row.Mass;
                            record.ConeVoltage = row.CV;
                        }
                        records.Add(record);
                    }
                }
            }
            CompoundDatabase.TransMode? ionType = CompoundDatabase.IsMRM(mode) ? CompoundDatabase.TransMode.QUALIFIER_ION : CompoundDatabase.IsSIR(mode) ? CompoundDatabase.TransMode.TARGET_ION : (CompoundDatabase.TransMode?)null;
            return Writer.Write(records, true, ionType, Errors);
        }

        /// <summary>
        /// Nothing is held open, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }

        private T Filled<T>(T dataset) where T : Dataset
        {
            dataset.FillFromDB(source);
            return dataset;
        }
    }

    /// <summary>
    /// Makes importers.
    /// </summary>
    public static class ImportClassFactory
    {
        /// <summary>
        /// The importer of the compounds of source into db, whose mode is mode.
        /// </summary>
        public static DatabaseImporter CreateDatabaseImporter(CompoundDatabase db, CompoundDatabase.TransMode mode, CompoundDatabase source)
        {
            return new DatabaseImporter(db, mode, source);
        }
    }

    /// <summary>
    /// Runs an import of another database and reports it.
    /// </summary>
    public class ImportManager
    {
        private CompoundDatabase.DatabaseUpdateEventHandler refresh;
        private string summary = "";

        /// <summary>
        /// Creates the manager of imports into db, whose mode is mode; refresh, when not null, is
        /// called after the database changes.
        /// </summary>
        public ImportManager(CompoundDatabase db, CompoundDatabase.TransMode mode, CompoundDatabase.DatabaseUpdateEventHandler refresh)
        {
            this.refresh = refresh;
        }

        /// <summary>
        /// Runs the import; false when nothing was written.
        /// </summary>
        public bool StartImport(DatabaseImporter importer)
        {
            bool result = importer.Import();
            summary = result ? importer.Summary : "Nothing was imported:" + Environment.NewLine + string.Join(Environment.NewLine, importer.Errors);
            if (result && refresh != null)
            {
                refresh();
            }
            return result;
        }

        /// <summary>
        /// What the last import did, or why it failed.
        /// </summary>
        public string Summary()
        {
            return summary;
        }
    }
}
