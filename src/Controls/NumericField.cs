using System.Windows.Controls;
using System.Windows.Input;

namespace CMDB.Controls
{
    /// <summary>
    /// A text box that takes only the characters of a number.
    /// </summary>
    public class NumericField : TextBox
    {
        /// <summary>
        /// Drops typed text that holds anything other than digits, signs, exponents and decimal
        /// separators.
        /// </summary>
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            foreach (char c in e.Text)
            {
                if (!char.IsDigit(c) && "+-eE.,".IndexOf(c) < 0)
                {
                    e.Handled = true;
                }
            }
            base.OnPreviewTextInput(e);
        }
    }
}
