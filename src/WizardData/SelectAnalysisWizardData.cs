namespace WizardData
{
    /// <summary>
    /// The choices made in the wizard that writes instrument methods and a sample list from a
    /// stored analysis.
    /// </summary>
    public class SelectAnalysisWizardData : SelectWizardData
    {
    }
}
