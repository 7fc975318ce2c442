/*
 * Reads the mass, cone voltage and collision energy limits from the current instrument's
 * configuration. Each getter looks them up afresh through MSGlobals.CurrentInstrument, so nothing
 * is cached and the values follow whichever instrument is current when they are read.
 */
using MassSpectrometerClassLibrary;

namespace CMDB.ModifyCompound
{
	/// <summary>
	/// Mass, cone voltage and collision energy limits of the current instrument.
	/// </summary>
	public class RangeValues
	{
		public RangeValues()
		{
		}
    	
		public float MaxMass
        {
     	   get
         	{
                // The mass limit is cast to float on every read.
                return (float) MSGlobals.CurrentInstrument.Config.MassValue.Max;
            }
        }
    	
   	 public float MinMass
        {
     	   get
         	{
                return (float) MSGlobals.CurrentInstrument.Config.MassValue.Min;
            }
        }
        /// <summary>
        /// Cone voltage and collision energy limits are returned as int with no conversion.
        /// </summary>
        public int MaxCV
        {
            get
            {
                return MSGlobals.CurrentInstrument.Config.ConeVoltage.Max;
            }
        }
        public int MinCV
        {
            get
            {
                return MSGlobals.CurrentInstrument.Config.ConeVoltage.Min;
            }
        }
        public int MaxCE
        {
            get
            {
                return MSGlobals.CurrentInstrument.Config.CollisionEnergy.Max;
            }
        }
        public int MinCE
        {
            get
            {
                return MSGlobals.CurrentInstrument.Config.CollisionEnergy.Min;
            }
        }
	}
}
