using System.Globalization;
using System.IO;
using System.Windows.Controls;

namespace CMDB.Controls
{
    /// <summary>
    /// Passes a name that may be used as a file name.
    /// </summary>
    public class ValidCharactersRule : DependentRule
    {
        /// <summary>
        /// Checks that text holds no character that a file name may not hold.
        /// </summary>
        protected override ValidationResult Check(string text, CultureInfo cultureInfo)
        {
            if (text.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                return new ValidationResult(false, "The name holds a character that a file name may not hold");
            }
            return ValidationResult.ValidResult;
        }
    }
}
