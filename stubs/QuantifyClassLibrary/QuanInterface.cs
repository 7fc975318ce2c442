// Stand-in for the outside library QuantifyClassLibrary: reads the retention times found for each
// compound from quantified data. The real result formats are not rebuilt: a .qld file here is
// text with a line "<compound name><tab><retention time>" a compound, and the XML holds an
// element <Compound name="..." rt="..."/> a compound. Times are numbers with a decimal point.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;

namespace QuantifyClassLibrary
{
    /// <summary>
    /// Retention times from quantified data, by compound name trimmed and in lower case; the first
    /// time found for a name is kept.
    /// </summary>
    public static class QuanInterface
    {
        /// <summary>
        /// Reads the .qld file at path.
        /// </summary>
        public static Dictionary<string, float> GetRTsFromQLD(string path)
        {
            Dictionary<string, float> rts = new Dictionary<string, float>();
            foreach (string line in File.ReadAllLines(path))
            {
                string[] fields = line.Split('\t');
                if (fields.Length == 2)
                {
                    Add(rts, fields[0], fields[1]);
                }
            }
            return rts;
        }

        /// <summary>
        /// Reads the XML text.
        /// </summary>
        public static Dictionary<string, float> GetRTsFromXML(string xmlText)
        {
            Dictionary<string, float> rts = new Dictionary<string, float>();
            foreach (XElement compound in XDocument.Parse(xmlText).Descendants("Compound"))
            {
                Add(rts, (string)compound.Attribute("name") ?? "", (string)compound.Attribute("rt") ?? "");
            }
            return rts;
        }

        private static void Add(Dictionary<string, float> rts, string name, string rt)
        {
            float value;
            string key = name.Trim().ToLower();
            if (key.Length > 0 && !rts.ContainsKey(key) && float.TryParse(rt.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                rts[key] = value;
            }
        }
    }
}
