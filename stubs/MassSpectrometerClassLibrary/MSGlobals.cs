// Stand-in for the outside library MassSpectrometerClassLibrary. The instrument is a device and is
// not rebuilt: its type is read from the setting Instrument (an InstrumentType name) under
// HKEY_LOCAL_MACHINE\Software\AcquisitionHost, and is IT_UNKNOWN when that is missing, until the
// program sets the instrument of a data file it reads; its limits are fixed ones that suit a
// typical instrument.
using System;
using UtilityClassLibrary;

namespace MassSpectrometerClassLibrary
{
    /// <summary>
    /// Kinds of instrument the host may drive.
    /// </summary>
    public enum InstrumentType
    {
        IT_UNKNOWN,
        IT_ACQ,
        LCMalachite,
        Unvalidated
    }

    /// <summary>
    /// The instrument models, named as the instrument types.
    /// </summary>
    public static class MS_Model
    {
        /// <summary>
        /// An instrument of unknown type.
        /// </summary>
        public const InstrumentType Unknown = InstrumentType.IT_UNKNOWN;
    }

    /// <summary>
    /// The lowest and highest value a setting of the instrument takes.
    /// </summary>
    public class Range<T>
    {
        /// <summary>
        /// Creates the range from min to max.
        /// </summary>
        public Range(T min, T max)
        {
            Min = min;
            Max = max;
        }

        /// <summary>
        /// The lowest value.
        /// </summary>
        public T Min { get; private set; }

        /// <summary>
        /// The highest value.
        /// </summary>
        public T Max { get; private set; }
    }

    /// <summary>
    /// The limits of the instrument.
    /// </summary>
    public class InstrumentConfig
    {
        /// <summary>
        /// The masses the instrument can acquire.
        /// </summary>
        public Range<double> MassValue { get; } = new Range<double>(2, 4000);

        /// <summary>
        /// The cone voltages it can apply.
        /// </summary>
        public Range<int> ConeVoltage { get; } = new Range<int>(0, 200);

        /// <summary>
        /// The collision energies it can apply.
        /// </summary>
        public Range<int> CollisionEnergy { get; } = new Range<int>(0, 200);

        /// <summary>
        /// The most functions an acquisition method may hold.
        /// </summary>
        public int MaximumAllowedFunctions { get; } = 32;
    }

    /// <summary>
    /// The instrument the host is set up for.
    /// </summary>
    public class MSInstrument
    {
        private InstrumentType instrumentType;
        private InstrumentConfig config = new InstrumentConfig();

        /// <summary>
        /// Creates an instrument of the given type.
        /// </summary>
        public MSInstrument(InstrumentType instrumentType)
        {
            this.instrumentType = instrumentType;
        }

        /// <summary>
        /// The kind of instrument.
        /// </summary>
        public InstrumentType InstrumentType
        {
            get
            {
                return instrumentType;
            }
        }

        /// <summary>
        /// The limits of the instrument.
        /// </summary>
        public InstrumentConfig Config
        {
            get
            {
                return config;
            }
        }
    }

    /// <summary>
    /// The host's global instrument settings.
    /// </summary>
    public static class MSGlobals
    {
        private static MSInstrument currentInstrument = null;

        /// <summary>
        /// The instrument named in the host's settings, until another is set.
        /// </summary>
        public static MSInstrument CurrentInstrument
        {
            get
            {
                if (currentInstrument != null)
                {
                    return currentInstrument;
                }
                RegistryMgr registry = new RegistryMgr();
                string name = registry.GetString(registry.GetRegKey(""), "Instrument", InstrumentType.IT_UNKNOWN.ToString());
                InstrumentType type;
                return new MSInstrument(Enum.TryParse(name, out type) ? type : InstrumentType.IT_UNKNOWN);
            }
            set
            {
                currentInstrument = value;
            }
        }
    }

    /// <summary>
    /// Base of the instrument classes.
    /// </summary>
    public class MassSpectrometerBaseClass
    {
        /// <summary>
        /// Instrument identities, numbered as InstrumentType.
        /// </summary>
        public enum InstrumentIdentity
        {
            UNKNOWN
        }
    }
}
