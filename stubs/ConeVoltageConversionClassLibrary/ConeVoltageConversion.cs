// Stand-in for the outside library ConeVoltageConversionClassLibrary: converts stored cone voltages
// with an instrument mapping. The mappings are read from the plain file InstrumentMappings.txt in
// the folder ConeVoltageConversion beside the program, a line a mapping:
//     <mapping name>|<old cone voltage>:<new cone voltage>,<old>:<new>,...
// A cone voltage converts along the straight lines through the points, sorted by old cone
// voltage; beyond the first or last point the nearest line is followed, and one point alone shifts
// every cone voltage by its difference.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace ConeVoltageConversionClassLibrary
{
    /// <summary>
    /// One way of converting cone voltages, such as from one instrument's source to another's.
    /// </summary>
    public class InstrumentMapping
    {
        private string key;
        private List<KeyValuePair<float, float>> points;

        /// <summary>
        /// Creates the mapping called key through the points (old cone voltage, new cone voltage).
        /// </summary>
        public InstrumentMapping(string key, IEnumerable<KeyValuePair<float, float>> points)
        {
            this.key = key;
            this.points = points.OrderBy(point => point.Key).ToList();
        }

        /// <summary>
        /// The mapping's name.
        /// </summary>
        public string Key
        {
            get
            {
                return key;
            }
        }

        /// <summary>
        /// The cone voltage that oldValue converts to.
        /// </summary>
        public float Convert(float oldValue)
        {
            if (points.Count == 1)
            {
                return oldValue + points[0].Value - points[0].Key;
            }
            int segment = 0;
            while (segment < points.Count - 2 && oldValue > points[segment + 1].Key)
            {
                segment++;
            }
            KeyValuePair<float, float> from = points[segment];
            KeyValuePair<float, float> to = points[segment + 1];
            return from.Value + (oldValue - from.Key) * (to.Value - from.Value) / (to.Key - from.Key);
        }

        /// <summary>
        /// The mapping's name.
        /// </summary>
        public override string ToString()
        {
            return key;
        }
    }

    /// <summary>
    /// The mappings read from the configuration file.
    /// </summary>
    public class Configuration
    {
        private List<InstrumentMapping> instrumentMappings = new List<InstrumentMapping>();

        /// <summary>
        /// The mappings, in the order of the file.
        /// </summary>
        public List<InstrumentMapping> InstrumentMappings
        {
            get
            {
                return instrumentMappings;
            }
        }
    }

    /// <summary>
    /// Reads the configuration file.
    /// </summary>
    public static class ConfigurationProvider
    {
        private static Configuration configuration = null;

        /// <summary>
        /// The folder of the configuration file, beside the program.
        /// </summary>
        public static string ConfigDirectory
        {
            get
            {
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ConeVoltageConversion");
            }
        }

        /// <summary>
        /// The configuration file.
        /// </summary>
        public static string ConfigFile
        {
            get
            {
                return Path.Combine(ConfigDirectory, "InstrumentMappings.txt");
            }
        }

        /// <summary>
        /// The configuration, read from the file the first time it is needed.
        /// </summary>
        public static Configuration Configuration
        {
            get
            {
                if (configuration == null)
                {
                    Load();
                }
                return configuration;
            }
        }

        /// <summary>
        /// Reads the configuration file again; throws FormatException for a line it cannot read.
        /// </summary>
        public static void Load()
        {
            Configuration loaded = new Configuration();
            foreach (string line in File.ReadAllLines(ConfigFile).Where(text => text.Trim().Length > 0))
            {
                string[] parts = line.Split('|');
                if (parts.Length != 2)
                {
                    throw new FormatException("The line '" + line + "' of " + ConfigFile + " is not <name>|<old>:<new>,...");
                }
                IEnumerable<KeyValuePair<float, float>> points = parts[1].Split(',').Select(point => point.Split(':'))
                    .Select(pair => new KeyValuePair<float, float>(float.Parse(pair[0], CultureInfo.InvariantCulture), float.Parse(pair[1], CultureInfo.InvariantCulture)));
                loaded.InstrumentMappings.Add(new InstrumentMapping(parts[0].Trim(), points));
            }
            configuration = loaded;
        }
    }

    /// <summary>
    /// A stored cone voltage and the one it converts to.
    /// </summary>
    public class ConeVoltageConversionItem
    {
        /// <summary>
        /// Creates the item of the acquisition row key, of compound, with its cone voltage.
        /// </summary>
        public ConeVoltageConversionItem(int key, string compound, float originalValue)
        {
            Key = key;
            Compound = compound;
            OriginalValue = originalValue;
            ConvertedValue = originalValue;
        }

        /// <summary>
        /// The key of the acquisition row.
        /// </summary>
        public int Key { get; private set; }

        /// <summary>
        /// The name of the compound the row belongs to.
        /// </summary>
        public string Compound { get; private set; }

        /// <summary>
        /// The stored cone voltage.
        /// </summary>
        public float OriginalValue { get; private set; }

        /// <summary>
        /// The cone voltage it converts to.
        /// </summary>
        public float ConvertedValue { get; set; }

        /// <summary>
        /// The item as a line of the conversion log: key, compound, old and new cone voltage.
        /// </summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},\"{1}\",{2},{3}", Key, Compound.Replace("\"", "\"\""), OriginalValue, ConvertedValue);
        }
    }

    /// <summary>
    /// The items a conversion was worked out for.
    /// </summary>
    public class ConversionAnalysisData<T> where T : ConeVoltageConversionItem
    {
        private List<T> allItems;

        /// <summary>
        /// Keeps the items worked out.
        /// </summary>
        public ConversionAnalysisData(List<T> allItems)
        {
            this.allItems = allItems;
        }

        /// <summary>
        /// Every item worked out.
        /// </summary>
        public List<T> AllItems
        {
            get
            {
                return allItems;
            }
        }

        /// <summary>
        /// The items whose cone voltage changes.
        /// </summary>
        public List<T> ReadyForConversionItems
        {
            get
            {
                return allItems.Where(item => item.ConvertedValue != item.OriginalValue).ToList();
            }
        }
    }

    /// <summary>
    /// Works out conversions with its mapping.
    /// </summary>
    public class ConversionProvider<T> where T : ConeVoltageConversionItem
    {
        /// <summary>
        /// The mapping used.
        /// </summary>
        public InstrumentMapping InstrumentMapping { get; set; }

        /// <summary>
        /// Sets the converted cone voltage of each item, rounded to a whole volt.
        /// </summary>
        public ConversionAnalysisData<T> Analyze(List<T> items)
        {
            foreach (T item in items)
            {
                item.ConvertedValue = (float)Math.Round(InstrumentMapping.Convert(item.OriginalValue));
            }
            return new ConversionAnalysisData<T>(items);
        }
    }

    /// <summary>
    /// Whether an import converts the cone voltages it reads, and with which mapping.
    /// </summary>
    public class ConversionData
    {
        /// <summary>
        /// Whether cone voltages are converted.
        /// </summary>
        public bool ConvertConeVoltages { get; set; }

        /// <summary>
        /// The mapping they are converted with.
        /// </summary>
        public InstrumentMapping InstrumentMapping { get; set; }
    }

    /// <summary>
    /// Message text of exceptions.
    /// </summary>
    public static class Common
    {
        /// <summary>
        /// The message of the exception and of each exception inside it.
        /// </summary>
        public static string GetMessage(Exception exception)
        {
            string message = exception.Message;
            for (Exception inner = exception.InnerException; inner != null; inner = inner.InnerException)
            {
                message += Environment.NewLine + inner.Message;
            }
            return message;
        }
    }
}
