// Stand-in for the outside library MassSpectrometerClassLibrary. The instrument is a device and is
// not rebuilt: its type is read from the setting Instrument (an InstrumentType name) under
// HKEY_LOCAL_MACHINE\Software\AcquisitionHost, and is IT_UNKNOWN when that is missing.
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
        IT_ACQ
    }

    /// <summary>
    /// The instrument the host is set up for.
    /// </summary>
    public class Instrument
    {
        private InstrumentType instrumentType;

        /// <summary>
        /// Creates an instrument of the given type.
        /// </summary>
        public Instrument(InstrumentType instrumentType)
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
    }

    /// <summary>
    /// The host's global instrument settings.
    /// </summary>
    public static class MSGlobals
    {
        /// <summary>
        /// The instrument named in the host's settings.
        /// </summary>
        public static Instrument CurrentInstrument
        {
            get
            {
                RegistryMgr registry = new RegistryMgr();
                string name = registry.GetString(registry.GetRegKey(""), "Instrument", InstrumentType.IT_UNKNOWN.ToString());
                InstrumentType type;
                return new Instrument(Enum.TryParse(name, out type) ? type : InstrumentType.IT_UNKNOWN);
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
