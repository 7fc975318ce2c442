// Stand-in for the outside library InletClassLibrary. The inlet (the chromatography system in
// front of the instrument) is a device and is not rebuilt: its configuration is read from the
// settings under HKEY_LOCAL_MACHINE\Software\AcquisitionHost\Inlet (InletType, AutosamplerType,
// DetectorType1, DetectorType2, IsGC, and MethodExtensions, a list such as "*.lcm;*.aut" of the
// files that make up an inlet method). With no InletType set, no inlet is configured.
using System.Collections.Generic;
using System.IO;
using System.Resources;
using UtilityClassLibrary;

namespace InletClassLibrary
{
    /// <summary>
    /// The configuration of the inlet.
    /// </summary>
    public class InletInformation
    {
        /// <summary>
        /// The inlet type when no inlet is configured.
        /// </summary>
        public static string NO_INLET = "None";

        private string inletType;
        private string autosamplerType;
        private string detectorType1;
        private string detectorType2;
        private bool isGC;
        private string[] extensions;

        /// <summary>
        /// Reads the configuration.
        /// </summary>
        public InletInformation()
        {
            UpdateConfiguration();
        }

        /// <summary>
        /// The configured inlet, or NO_INLET.
        /// </summary>
        public string InletType
        {
            get
            {
                return inletType;
            }
        }

        /// <summary>
        /// The configured autosampler.
        /// </summary>
        public string AutosamplerType
        {
            get
            {
                return autosamplerType;
            }
        }

        /// <summary>
        /// The first configured detector.
        /// </summary>
        public string DetectorType1
        {
            get
            {
                return detectorType1;
            }
        }

        /// <summary>
        /// The second configured detector.
        /// </summary>
        public string DetectorType2
        {
            get
            {
                return detectorType2;
            }
        }

        /// <summary>
        /// Whether the inlet is a gas chromatograph.
        /// </summary>
        public bool IsGC
        {
            get
            {
                return isGC;
            }
        }

        /// <summary>
        /// Reads the configuration again, as it may have been changed.
        /// </summary>
        public void UpdateConfiguration()
        {
            RegistryMgr registry = new RegistryMgr();
            Microsoft.Win32.RegistryKey key = registry.GetRegKey("Inlet");
            inletType = registry.GetString(key, "InletType", NO_INLET);
            autosamplerType = registry.GetString(key, "AutosamplerType", "");
            detectorType1 = registry.GetString(key, "DetectorType1", "");
            detectorType2 = registry.GetString(key, "DetectorType2", "");
            isGC = registry.GetString(key, "IsGC", "False").ToLower() == "true";
            extensions = registry.GetString(key, "MethodExtensions", "").Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// The patterns, such as "*.lcm", of the files that make up an inlet method.
        /// </summary>
        public IEnumerable<string> GetAllowedExtensions()
        {
            return extensions;
        }

        /// <summary>
        /// A line describing the inlet method whose file is at path: the inlet and the method's
        /// files; strings is not needed by this stand-in.
        /// </summary>
        public string BuildSummary(string path, ResourceManager strings)
        {
            List<string> files = new List<string>();
            foreach (string extension in extensions)
            {
                string file = Path.ChangeExtension(path, extension.TrimStart('*'));
                if (File.Exists(file))
                {
                    files.Add(Path.GetFileName(file));
                }
            }
            return inletType + " method " + Path.GetFileNameWithoutExtension(path) + ": " + string.Join(", ", files);
        }
    }
}
