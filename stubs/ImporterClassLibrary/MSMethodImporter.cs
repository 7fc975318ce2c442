// Stand-in for the outside library ImporterClassLibrary: imports the compounds and ions of MS
// method files. The real method format is not read: an MS method is read in the layout that the
// MSMethodGenerator stand-in writes, a line a function,
// "Function=<n>;Compound=<name>;IonMode=<mode>;" followed by ParentMass, ProductMass, CV and CE
// for MRM or Mass and CV for SIR, and RT when known; other lines are skipped. A quantify method
// is read in the layout that the QuanMethodGenerator stand-in writes, a line an ion,
// "Compound=<name>;Function=<n>;Masses=...;" and RT when known.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using CompoundDatabaseClassLibrary;
using CompoundDatabaseClassLibrary.Actions;
using ConeVoltageConversionClassLibrary;
using ImporterClassLibrary.Preferences;

namespace ImporterClassLibrary
{
    /// <summary>
    /// Imports MS method files.
    /// </summary>
    public class MSMethodImporter : FileImporter
    {
        /// <summary>
        /// Creates the importer into db that queues its actions on updater, with the preferences
        /// and cone voltage conversion given.
        /// </summary>
        public MSMethodImporter(CompoundDatabase db, DBUpdater updater, ImportPreferencesManager preferences, ConversionData conversion)
            : base(db, updater, preferences, conversion)
        {
        }

        /// <summary>
        /// Imports the compounds of the functions of files, with their ions unless importIons is
        /// false. Nothing is written when any line is faulty; false then, with the faults in
        /// Errors.
        /// </summary>
        public bool Import(IEnumerable<string> files, bool importIons)
        {
            Errors.Clear();
            List<ImportRecord> records = files.SelectMany(Read).ToList();
            return Errors.Count == 0 && Writer.Write(records, importIons, null, Errors);
        }

        /// <summary>
        /// Imports the compounds and ions of the MS method msFile into the method and analysis
        /// whose values are given, with the retention times the quantify method quanFile holds for
        /// them, running what is queued on the updater with them.
        /// </summary>
        public bool Import(string msFile, string quanFile, MethodData method, AnalysisData analysis)
        {
            Errors.Clear();
            List<ImportRecord> records = Read(msFile);
            Dictionary<string, float?> times = new Dictionary<string, float?>();
            foreach (Dictionary<string, string> line in Lines(quanFile, "Compound"))
            {
                times[line["Compound"].Trim().ToLowerInvariant()] = Number(line, "RT", quanFile);
            }
            foreach (ImportRecord record in records.Where(r => times.ContainsKey(r.Name.Trim().ToLowerInvariant())))
            {
                record.RT = times[record.Name.Trim().ToLowerInvariant()] ?? record.RT;
            }
            return Errors.Count == 0 && Writer.Write(records, true, null, Errors, null, method, analysis);
        }

        private List<ImportRecord> Read(string file)
        {
            List<ImportRecord> records = Lines(file, "Function").Select(line => new ImportRecord
            {
                Line = int.Parse(line["#"], CultureInfo.InvariantCulture),
                Name = line.ContainsKey("Compound") ? line["Compound"] : "",
                IonMode = line.ContainsKey("IonMode") ? line["IonMode"] : "",
                ParentMass = Number(line, "ParentMass", file) ?? Number(line, "Mass", file),
                ProductMass = Number(line, "ProductMass", file),
                ConeVoltage = Number(line, "CV", file),
                CollisionEnergy = Number(line, "CE", file),
                RT = Number(line, "RT", file)
            }).ToList();
            foreach (ImportRecord record in records.Where(r => r.Name.Trim().Length == 0 || !r.ParentMass.HasValue))
            {
                Errors.Add(string.Format("{0}, line {1}: a function needs a compound and a mass.", Path.GetFileName(file), record.Line));
            }
            if (records.Count == 0 && Errors.Count == 0)
            {
                Errors.Add(Path.GetFileName(file) + " holds no functions.");
            }
            return records;
        }

        /// <summary>
        /// The lines of file that start with "first=", as their fields by name, with the line
        /// number under "#".
        /// </summary>
        private IEnumerable<Dictionary<string, string>> Lines(string file, string first)
        {
            string[] lines = ReadLines(file);
            for (int i = 0; i < lines.Length; i++)
            {
                if (!lines[i].StartsWith(first + "=", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                Dictionary<string, string> fields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) { { "#", (i + 1).ToString(CultureInfo.InvariantCulture) } };
                foreach (string[] field in lines[i].Split(';').Select(f => f.Split(new char[] { '=' }, 2)).Where(f => f.Length == 2))
                {
                    fields[field[0].Trim()] = field[1].Trim();
                }
                yield return fields;
            }
        }

        private float? Number(Dictionary<string, string> line, string field, string file)
        {
            return line.ContainsKey(field) ? Number(line[field], string.Format("{0}, line {1}: {2}", Path.GetFileName(file), line["#"], field)) : null;
        }
    }
}
