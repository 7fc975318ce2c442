// Stand-in for the outside library ImporterClassLibrary: the base of the importers, which read
// compounds and their ions from files and write them through ImportWriter.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using CompoundDatabaseClassLibrary;
using ConeVoltageConversionClassLibrary;
using ImporterClassLibrary.Preferences;

namespace ImporterClassLibrary
{
    /// <summary>
    /// Base of the importers: what the last import wrote, or why it failed.
    /// </summary>
    public abstract class FileImporter
    {
        private List<string> errors = new List<string>();

        internal FileImporter(CompoundDatabase db, DBUpdater updater, ImportPreferencesManager preferences, ConversionData conversion)
        {
            Writer = new ImportWriter(db, updater, preferences, conversion);
        }

        /// <summary>
        /// Why the last import failed, a line a fault.
        /// </summary>
        public List<string> Errors
        {
            get
            {
                return errors;
            }
        }

        /// <summary>
        /// What the last import wrote.
        /// </summary>
        public string Summary
        {
            get
            {
                return Writer.Summary;
            }
        }

        internal ImportWriter Writer { get; private set; }

        /// <summary>
        /// The lines of file, or none, with the reason in Errors, when it cannot be read.
        /// </summary>
        internal string[] ReadLines(string file)
        {
            try
            {
                return File.ReadAllLines(file);
            }
            catch (Exception exception)
            {
                errors.Add(exception.Message);
                return new string[0];
            }
        }

        /// <summary>
        /// The number text, read with a decimal point; none for an empty text, and none, with a
        /// fault in Errors that starts with where, for one that is not a number.
        /// </summary>
        internal float? Number(string text, string where)
        {
            float number;
            if (text.Length == 0)
            {
                return null;
            }
            if (!float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                errors.Add(string.Format("{0}: \"{1}\" is not a number.", where, text));
                return null;
            }
            return number;
        }
    }
}
