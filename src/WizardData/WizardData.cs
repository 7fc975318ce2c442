namespace WizardData
{
    /// <summary>
    /// Base of the data that a wizard's pages hand on from page to page.
    /// </summary>
    public class WizardData
    {
    }
}
