// Stand-in for the outside library UtilityClassLibrary: reads a data file acquired by the host.
// The real data format is not rebuilt; a data file here is a folder whose file Acquisition.txt
// holds lines "Instrument=<instrument type>" and "Compound=<compound name>", one a compound.
using System.Collections.Generic;
using System.IO;
using MassSpectrometerClassLibrary;

namespace UtilityClassLibrary
{
    /// <summary>
    /// The contents of one data file.
    /// </summary>
    public class RawFileAccessor
    {
        private InstrumentType instrumentType = InstrumentType.IT_UNKNOWN;
        private List<string> compounds = new List<string>();

        /// <summary>
        /// The instrument the loaded file was acquired on.
        /// </summary>
        public InstrumentType InstrumentType
        {
            get
            {
                return instrumentType;
            }
        }

        /// <summary>
        /// Reads the data file at path; false when path is null or holds no data file.
        /// </summary>
        public bool LoadFile(string path)
        {
            if (path == null || !File.Exists(Path.Combine(path, "Acquisition.txt")))
            {
                return false;
            }
            compounds.Clear();
            foreach (string line in File.ReadAllLines(Path.Combine(path, "Acquisition.txt")))
            {
                int equals = line.IndexOf('=');
                string name = equals < 0 ? "" : line.Substring(0, equals).Trim();
                string value = equals < 0 ? "" : line.Substring(equals + 1).Trim();
                if (name == "Compound" && value.Length > 0)
                {
                    compounds.Add(value);
                }
                else if (name == "Instrument")
                {
                    System.Enum.TryParse(value, out instrumentType);
                }
            }
            return true;
        }

        /// <summary>
        /// The names of the compounds the loaded file holds, trimmed and in lower case when
        /// lowerCase is set.
        /// </summary>
        public List<string> GetCompounds(bool lowerCase)
        {
            return lowerCase ? compounds.ConvertAll(name => name.ToLower()) : new List<string>(compounds);
        }
    }
}
