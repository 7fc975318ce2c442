// Stand-in for the outside library ImporterClassLibrary: imports compounds, and a SIR ion with its
// spectrum, from a spectral library. The real library formats are not read: a library is text
// whose entries are separated by blank lines; an entry is lines "<key>: <value>" (Name, Formula,
// MW, CAS, IonMode, PrecursorMZ, ConeVoltage, and Num Peaks) followed by its peaks, a line
// "<m/z> <intensity>" a peak. The ion's mass is the precursor m/z or, without one, the m/z of the
// most intense peak; numbers use a decimal point.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using CompoundDatabaseClassLibrary;
using ConeVoltageConversionClassLibrary;
using ImporterClassLibrary.Preferences;

namespace ImporterClassLibrary
{
    /// <summary>
    /// Imports a spectral library file.
    /// </summary>
    public class SpectrumLibraryImporter : FileImporter
    {
        /// <summary>
        /// Creates the importer into db, with the preferences and cone voltage conversion given;
        /// refresh, when not null, is called after the database changes.
        /// </summary>
        public SpectrumLibraryImporter(CompoundDatabase db, ImportPreferencesManager preferences, ConversionData conversion, CompoundDatabase.DatabaseUpdateEventHandler refresh)
            : base(db, new DBUpdater(db, refresh), preferences, conversion)
        {
        }

        /// <summary>
        /// Imports the compounds of the library file, with their ions and spectra unless
        /// importIons is false. Nothing is written when any entry is faulty; false then, with the
        /// faults in Errors.
        /// </summary>
        public bool Import(string fileName, bool importIons)
        {
            Errors.Clear();
            List<ImportRecord> records = new List<ImportRecord>();
            string[] lines = ReadLines(fileName);
            if (Errors.Count > 0)
            {
                return false;
            }
            ImportRecord record = null;
            List<KeyValuePair<float, float>> peaks = new List<KeyValuePair<float, float>>();
            for (int i = 0; i <= lines.Length; i++)
            {
                string line = i < lines.Length ? lines[i].Trim() : "";
                if (line.Length == 0)
                {
                    if (record != null)
                    {
                        Finish(record, peaks);
                        records.Add(record);
                    }
                    record = null;
                    peaks.Clear();
                    continue;
                }
                if (record == null)
                {
                    record = new ImportRecord { Line = i + 1 };
                }
                int colon = line.IndexOf(':');
                if (colon > 0)
                {
                    Field(record, line.Substring(0, colon).Trim().ToUpperInvariant(), line.Substring(colon + 1).Trim(), i + 1);
                    continue;
                }
                string[] peak = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                float? mass = peak.Length == 2 ? Number(peak[0], i + 1) : null;
                float? intensity = peak.Length == 2 ? Number(peak[1], i + 1) : null;
                if (mass.HasValue && intensity.HasValue)
                {
                    peaks.Add(new KeyValuePair<float, float>(mass.Value, intensity.Value));
                }
                else if (peak.Length != 2)
                {
                    Errors.Add(string.Format("Line {0}: a peak is an m/z and an intensity.", i + 1));
                }
            }
            if (records.Count == 0 && Errors.Count == 0)
            {
                Errors.Add("The library holds no entries.");
            }
            return Errors.Count == 0 && Writer.Write(records, importIons, CompoundDatabase.TransMode.TARGET_ION, Errors);
        }

        private void Field(ImportRecord record, string key, string value, int line)
        {
            switch (key)
            {
                case "NAME":
                    record.Name = value;
                    break;
                case "FORMULA":
                    record.Formula = value;
                    break;
                case "MW":
                    record.Mass = value;
                    break;
                case "CAS":
                case "CAS#":
                    record.CAS = value;
                    break;
                case "IONMODE":
                    record.IonMode = value;
                    break;
                case "PRECURSORMZ":
                    record.ParentMass = Number(value, line);
                    break;
                case "CONEVOLTAGE":
                    record.ConeVoltage = Number(value, line);
                    break;
            }
        }

        private void Finish(ImportRecord record, List<KeyValuePair<float, float>> peaks)
        {
            if (record.Name.Length == 0)
            {
                Errors.Add(string.Format("Line {0}: the entry has no name.", record.Line));
            }
            if (!record.ParentMass.HasValue && peaks.Count > 0)
            {
                record.ParentMass = peaks.OrderByDescending(peak => peak.Value).First().Key;
            }
            record.Spectrum = string.Join("; ", peaks.Select(peak => peak.Key.ToString(CultureInfo.InvariantCulture) + " " + peak.Value.ToString(CultureInfo.InvariantCulture)));
        }

        private float? Number(string text, int line)
        {
            return Number(text, "Line " + line);
        }
    }
}
