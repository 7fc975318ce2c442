namespace WizardData
{
    /// <summary>
    /// The choices made in the wizard that writes an acquisition method and a sample list from
    /// stored compounds.
    /// </summary>
    public class SelectCompoundsWizardData : WizardData
    {
    }
}
