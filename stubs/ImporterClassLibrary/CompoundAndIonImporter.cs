// Stand-in for the outside library ImporterClassLibrary: imports compounds, and their ion and
// acquisition details, from a spreadsheet saved as text or a list. The real spreadsheet formats
// are not read: the file is text whose first line names the columns, separated by tabs or, when
// the first line has no tab, by commas (a field may then be quoted with "). The columns read,
// in any order and case, are Name, Formula, Mass, CAS, IonMode, ParentMass, ProductMass,
// ConeVoltage, CollisionEnergy and RT, and for an analysis the parts of its column, Chemistry,
// Particle, Length and Diameter, each given on one line at least; numbers use a decimal point.
// Each line is a compound and, when it has a parent mass, one acquisition row of its ion in that
// ion mode: an MRM transition (parent and product mass, cone voltage, collision energy) or a SIR
// mass (the parent mass, cone voltage). Lines of the same compound and ion mode make one ion of up
// to five rows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using CompoundDatabaseClassLibrary;
using ConeVoltageConversionClassLibrary;
using ImporterClassLibrary.Preferences;

namespace ImporterClassLibrary
{
    /// <summary>
    /// Imports a spreadsheet or list file.
    /// </summary>
    public class CompoundAndIonImporter : FileImporter
    {
        /// <summary>
        /// What an import reads and writes: compounds only; SIR or MRM ions, for one inlet or
        /// making an analysis with the retention times read; or, in a database that is neither,
        /// each line's ion as its columns show (MRM with a product mass, SIR without). The
        /// compound-only mode has two names, which mean the same value.
        /// </summary>
        public enum IMPORT_MODE
        {
            COMPOUNDS,
            HORIZONTAL,
            MRM_WITH_MULTI_INLET,
            MRM_WITH_SINGLE_INLET,
            SIR_LC,
            SIR_1INLET,
            MRM_TRACE,
            MRM_COMPOUND,
            SIR_TRACE,
            SIR_COMPOUND,
            NDS_CMDB,
            RETENTION_TIME,
            DB_CMDB,
            COMPOUND = COMPOUNDS
        }

        private static readonly string[] Columns = { "NAME", "FORMULA", "MASS", "CAS", "IONMODE", "PARENTMASS", "PRODUCTMASS", "CONEVOLTAGE", "COLLISIONENERGY", "RT", "CHEMISTRY", "PARTICLE", "LENGTH", "DIAMETER" };

        private IMPORT_MODE mode;

        /// <summary>
        /// Creates the importer into db in mode, with the preferences and cone voltage conversion
        /// given; refresh, when not null, is called after the database changes.
        /// </summary>
        public CompoundAndIonImporter(CompoundDatabase db, IMPORT_MODE mode, ImportPreferencesManager preferences, ConversionData conversion, CompoundDatabase.DatabaseUpdateEventHandler refresh)
            : base(db, new DBUpdater(db, refresh), preferences, conversion)
        {
            this.mode = mode;
        }

        /// <summary>
        /// Imports the file, with the ions of its lines unless importIons is false or the mode
        /// takes compounds only; in the modes with retention times the ions also make an analysis
        /// named as the file, on the column the lines give. Nothing is written when any line is faulty; false then, with the
        /// faults in Errors.
        /// </summary>
        public bool Import(string fileName, bool importIons)
        {
            Errors.Clear();
            List<ImportRecord> records = Read(fileName);
            if (Errors.Count > 0)
            {
                return false;
            }
            CompoundDatabase.TransMode? ionType = null;
            if (mode == IMPORT_MODE.MRM_WITH_MULTI_INLET || mode == IMPORT_MODE.MRM_WITH_SINGLE_INLET || mode == IMPORT_MODE.MRM_TRACE || mode == IMPORT_MODE.MRM_COMPOUND)
            {
                ionType = CompoundDatabase.TransMode.QUALIFIER_ION;
            }
            else if (mode == IMPORT_MODE.SIR_LC || mode == IMPORT_MODE.SIR_1INLET || mode == IMPORT_MODE.SIR_TRACE || mode == IMPORT_MODE.SIR_COMPOUND)
            {
                ionType = CompoundDatabase.TransMode.TARGET_ION;
            }
            string analysisName = mode == IMPORT_MODE.MRM_WITH_MULTI_INLET || mode == IMPORT_MODE.SIR_LC ? Path.GetFileNameWithoutExtension(fileName) : null;
            return Writer.Write(records, importIons && mode != IMPORT_MODE.COMPOUNDS, ionType, Errors, analysisName);
        }

        private List<ImportRecord> Read(string fileName)
        {
            List<ImportRecord> records = new List<ImportRecord>();
            string[] lines = ReadLines(fileName);
            if (Errors.Count > 0)
            {
                return records;
            }
            if (lines.Length == 0 || lines[0].Trim().Length == 0)
            {
                Errors.Add("The file is empty: its first line must name the columns.");
                return records;
            }
            char separator = lines[0].Contains('\t') ? '\t' : ',';
            List<string> header = Split(lines[0], separator).Select(name => name.Replace(" ", "").ToUpperInvariant()).ToList();
            if (!header.Contains("NAME"))
            {
                Errors.Add("The first line names no Name column.");
                return records;
            }
            for (int line = 1; line < lines.Length; line++)
            {
                if (lines[line].Trim().Length == 0)
                {
                    continue;
                }
                List<string> fields = Split(lines[line], separator);
                Dictionary<string, string> values = Columns.ToDictionary(column => column,
                    column => header.IndexOf(column) >= 0 && header.IndexOf(column) < fields.Count ? fields[header.IndexOf(column)].Trim() : "");
                ImportRecord record = new ImportRecord
                {
                    Line = line + 1,
                    Name = values["NAME"],
                    Formula = values["FORMULA"],
                    Mass = values["MASS"],
                    CAS = values["CAS"],
                    IonMode = values["IONMODE"],
                    ParentMass = Number(values, "PARENTMASS", line + 1),
                    ProductMass = Number(values, "PRODUCTMASS", line + 1),
                    ConeVoltage = Number(values, "CONEVOLTAGE", line + 1),
                    CollisionEnergy = Number(values, "COLLISIONENERGY", line + 1),
                    RT = Number(values, "RT", line + 1),
                    Column = ImportRecord.ColumnParts.Select(part => values[part.ToUpperInvariant()]).ToArray()
                };
                if (record.Name.Length == 0)
                {
                    Errors.Add(string.Format("Line {0}: the compound has no name.", line + 1));
                }
                records.Add(record);
            }
            return records;
        }

        private float? Number(Dictionary<string, string> values, string column, int line)
        {
            return Number(values[column], string.Format("Line {0}: {1}", line, column));
        }

        private static List<string> Split(string line, char separator)
        {
            List<string> fields = new List<string>();
            StringBuilder field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                if (line[i] == '"' && separator == ',')
                {
                    if (quoted && i + 1 < line.Length && line[i + 1] == '"')
                    {
                        field.Append('"');
                        i++;
                    }
                    else
                    {
                        quoted = !quoted;
                    }
                }
                else if (line[i] == separator && !quoted)
                {
                    fields.Add(field.ToString());
                    field.Clear();
                }
                else
                {
                    field.Append(line[i]);
                }
            }
            fields.Add(field.ToString());
            return fields;
        }
    }
}
