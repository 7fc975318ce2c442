namespace WizardData
{
    /// <summary>
    /// Base of the data that a wizard's pages hand on from page to page.
    /// </summary>
    public class WizardData
    {
        /// <summary>
        /// Lets go of the data once its wizard is done; nothing it holds needs releasing.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
