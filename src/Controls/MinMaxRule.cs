using System.Globalization;
using System.Windows.Controls;

namespace CMDB.Controls
{
    /// <summary>
    /// Passes a number from Min to Max; by default any number that is not negative.
    /// </summary>
    public class MinMaxRule : DependentRule
    {
        private double min = 0;
        private double max = float.MaxValue;
        private string tooltipMessage = "The value is out of range";

        /// <summary>
        /// The smallest value that passes.
        /// </summary>
        public double Min
        {
            get
            {
                return min;
            }
            set
            {
                min = value;
            }
        }

        /// <summary>
        /// The largest value that passes.
        /// </summary>
        public double Max
        {
            get
            {
                return max;
            }
            set
            {
                max = value;
            }
        }

        /// <summary>
        /// The message shown when a value fails.
        /// </summary>
        public string TooltipMessage
        {
            get
            {
                return tooltipMessage;
            }
            set
            {
                tooltipMessage = value;
            }
        }

        /// <summary>
        /// Checks that text is a number within the range.
        /// </summary>
        protected override ValidationResult Check(string text, CultureInfo cultureInfo)
        {
            double number;
            if (double.TryParse(text, NumberStyles.Float, cultureInfo, out number) && number >= min && number <= max)
            {
                return ValidationResult.ValidResult;
            }
            return new ValidationResult(false, tooltipMessage);
        }
    }
}
