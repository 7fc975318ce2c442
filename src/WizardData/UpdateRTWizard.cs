using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using MassSpectrometerClassLibrary;
using UtilityClassLibrary;

namespace WizardData
{
    /// <summary>
    /// The choices made in the wizard that updates the retention times of an analysis's compounds,
    /// with the list of changes it builds. The options the user sets are kept in the registry.
    /// </summary>
    public class UpdateRTWizard : WizardData
    {
        /// <summary>
        /// How the retention times typed on the edit page are used: as they are, to fit a line
        /// through every compound, or to place the other compounds between the reference ones,
        /// outside them by the nearest reference's change (LAST) or by the line through the two
        /// nearest references (ALL).
        /// </summary>
        public enum UpdateType
        {
            UT_EDIT_ONLY,
            UT_INTERP_LINEAR,
            UT_INTERP_POINT_LAST,
            UT_INTERP_POINT_ALL
        }

        /// <summary>
        /// One compound's retention time in the analysis's method, and the new one it is to get.
        /// </summary>
        public class CompoundRTContext : INotifyPropertyChanged
        {
            /// <summary>
            /// The format of retention times, in minutes.
            /// </summary>
            public const string RTFormat = "0.000";

            /// <summary>
            /// Told when NewRT changes.
            /// </summary>
            public delegate void RTChanged(CompoundRTContext context);

            private string compoundName;
            private string oldRT;
            private string newRT = "";
            private int quantitationDetailsID;

            /// <summary>
            /// Creates the context of a compound with its current retention time and the
            /// quantitation row that holds it.
            /// </summary>
            public CompoundRTContext(string compoundName, string oldRT, int quantitationDetailsID)
            {
                this.compoundName = compoundName;
                this.oldRT = oldRT;
                this.quantitationDetailsID = quantitationDetailsID;
            }

            /// <summary>
            /// Raised when NewRT changes.
            /// </summary>
            public event RTChanged RTUpdated;

            /// <summary>
            /// Raised when NewRT, and with it DeltaT, changes.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// The compound's name.
            /// </summary>
            public string CompoundName
            {
                get
                {
                    return compoundName;
                }
            }

            /// <summary>
            /// The current retention time.
            /// </summary>
            public string OldRT
            {
                get
                {
                    return oldRT;
                }
            }

            /// <summary>
            /// The new retention time; empty when none is given.
            /// </summary>
            public string NewRT
            {
                get
                {
                    return newRT;
                }
                set
                {
                    newRT = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("NewRT"));
                        PropertyChanged(this, new PropertyChangedEventArgs("DeltaT"));
                    }
                    if (RTUpdated != null)
                    {
                        RTUpdated(this);
                    }
                }
            }

            /// <summary>
            /// The new retention time less the current one; empty when either is not a number.
            /// </summary>
            public string DeltaT
            {
                get
                {
                    float oldValue;
                    float newValue;
                    if (float.TryParse(oldRT, NumberStyles.Float, CultureInfo.CurrentCulture, out oldValue)
                        && float.TryParse(newRT, NumberStyles.Float, CultureInfo.CurrentCulture, out newValue))
                    {
                        return (newValue - oldValue).ToString(RTFormat);
                    }
                    return "";
                }
            }

            /// <summary>
            /// The key of the quantitation row that holds the retention time.
            /// </summary>
            public int QuantitationDetailsID
            {
                get
                {
                    return quantitationDetailsID;
                }
            }
        }

        /// <summary>
        /// The registry key of the wizard's options.
        /// </summary>
        private const string RegistryKey = @"Software\Velrevel\CompoundDatabase\UpdateRT";

        private static float defaultMValue = 1.0f;
        private static float defaultCValue = 0.0f;

        private int analysisID = 0;
        private bool editingRTs = false;
        private string rawFile = "";
        private string quanFilePath = "";
        private Dictionary<string, float> quanCompoundRTs = new Dictionary<string, float>();
        private List<CompoundRTContext> compoundRTs = new List<CompoundRTContext>();
        private bool matchingChromatography = false;
        private List<int> methodsModified = new List<int>();
        private UpdateType type = UpdateType.UT_EDIT_ONLY;
        private float mValue = defaultMValue;
        private float cValue = defaultCValue;
        private float rtThreshold = 0.5f;

        /// <summary>
        /// Creates the wizard's data with the options last kept in the registry.
        /// </summary>
        public UpdateRTWizard()
        {
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(RegistryKey))
            {
                if (key != null)
                {
                    type = (UpdateType)Enum.Parse(typeof(UpdateType), Convert.ToString(key.GetValue("Type", type)));
                    rtThreshold = Convert.ToSingle(key.GetValue("RTThreshold", rtThreshold), CultureInfo.InvariantCulture);
                    matchingChromatography = Convert.ToBoolean(key.GetValue("MatchingChromatography", matchingChromatography));
                    rawFile = Convert.ToString(key.GetValue("RawFile", rawFile));
                    quanFilePath = Convert.ToString(key.GetValue("QuanFilePath", quanFilePath));
                }
            }
        }

        /// <summary>
        /// Keeps the options in the registry for the next time the wizard runs.
        /// </summary>
        public void WriteToRegistry()
        {
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(RegistryKey))
            {
                key.SetValue("Type", type.ToString());
                key.SetValue("RTThreshold", rtThreshold.ToString(CultureInfo.InvariantCulture));
                key.SetValue("MatchingChromatography", matchingChromatography);
                key.SetValue("RawFile", rawFile ?? "");
                key.SetValue("QuanFilePath", quanFilePath ?? "");
            }
        }

        /// <summary>
        /// Reads the chosen data file, so the current instrument is the one that acquired it.
        /// </summary>
        public void ReadRawFile()
        {
            RawFileAccessor rawFileAccessor = new RawFileAccessor();
            if (rawFileAccessor.LoadFile(rawFile))
            {
                MSGlobals.CurrentInstrument = new MSInstrument(rawFileAccessor.InstrumentType);
            }
        }

        /// <summary>
        /// The m of new RT = m * old RT + c before the user changes it.
        /// </summary>
        public static float DefaultMValue
        {
            get
            {
                return defaultMValue;
            }
        }

        /// <summary>
        /// The c of new RT = m * old RT + c before the user changes it.
        /// </summary>
        public static float DefaultCValue
        {
            get
            {
                return defaultCValue;
            }
        }

        /// <summary>
        /// The analysis whose retention times are updated.
        /// </summary>
        public int AnalysisID
        {
            get
            {
                return analysisID;
            }
            set
            {
                analysisID = value;
            }
        }

        /// <summary>
        /// Whether the retention times are edited by hand rather than by a formula.
        /// </summary>
        public bool EditingRTs
        {
            get
            {
                return editingRTs;
            }
            set
            {
                editingRTs = value;
            }
        }

        /// <summary>
        /// The data file whose compounds are edited; null for every compound of the analysis.
        /// </summary>
        public string RawFile
        {
            get
            {
                return rawFile;
            }
            set
            {
                rawFile = value;
            }
        }

        /// <summary>
        /// The quantified data file the new retention times are read from.
        /// </summary>
        public string QuanFilePath
        {
            get
            {
                return quanFilePath;
            }
            set
            {
                quanFilePath = value;
            }
        }

        /// <summary>
        /// The retention times read from the quantified data file, by compound name trimmed and in
        /// lower case.
        /// </summary>
        public Dictionary<string, float> QuanCompoundRTs
        {
            get
            {
                return quanCompoundRTs;
            }
            set
            {
                quanCompoundRTs = value;
            }
        }

        /// <summary>
        /// The compounds whose retention times may change.
        /// </summary>
        public List<CompoundRTContext> CompoundRTs
        {
            get
            {
                return compoundRTs;
            }
            set
            {
                compoundRTs = value;
            }
        }

        /// <summary>
        /// Whether a new retention time is also written to every method with the same
        /// chromatography.
        /// </summary>
        public bool MatchingChromatography
        {
            get
            {
                return matchingChromatography;
            }
            set
            {
                matchingChromatography = value;
            }
        }

        /// <summary>
        /// The methods whose retention times were written.
        /// </summary>
        public List<int> MethodsModified
        {
            get
            {
                return methodsModified;
            }
        }

        /// <summary>
        /// How typed retention times are used.
        /// </summary>
        public UpdateType Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
            }
        }

        /// <summary>
        /// The m of new RT = m * old RT + c.
        /// </summary>
        public float MValue
        {
            get
            {
                return mValue;
            }
            set
            {
                mValue = value;
            }
        }

        /// <summary>
        /// The c of new RT = m * old RT + c.
        /// </summary>
        public float CValue
        {
            get
            {
                return cValue;
            }
            set
            {
                cValue = value;
            }
        }

        /// <summary>
        /// The change of retention time, in minutes, above which a change is shown as suspect.
        /// </summary>
        public float RTThreshold
        {
            get
            {
                return rtThreshold;
            }
            set
            {
                rtThreshold = value;
            }
        }
    }
}
