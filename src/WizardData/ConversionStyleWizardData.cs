using ConeVoltageConversionClassLibrary;

namespace WizardData
{
    /// <summary>
    /// The start of the cone voltage conversion wizard: the mappings it offers.
    /// </summary>
    public class ConversionStyleWizardData : WizardData
    {
        /// <summary>
        /// The cone voltage conversion configuration.
        /// </summary>
        public Configuration Configuration
        {
            get
            {
                return ConfigurationProvider.Configuration;
            }
        }
    }
}
