using System.Windows.Controls;

namespace CMDB.Controls
{
    /// <summary>
    /// The wizard's button that goes back to the previous page.
    /// </summary>
    public class BackButtonControl : Button
    {
        /// <summary>
        /// Creates the button with its arrow caption.
        /// </summary>
        public BackButtonControl()
        {
            Content = "\u25C4";
            ToolTip = "Back";
        }
    }
}
