using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Controls;

namespace CMDB.Controls
{
    /// <summary>
    /// Passes the path of an existing file, or of an existing folder when DirectoryOnly is set.
    /// </summary>
    public class ValidPathRule : DependentRule
    {
        private bool enabled = true;
        private bool directoryOnly = false;
        private List<string> extensions = new List<string>();

        /// <summary>
        /// When false, every value passes.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                enabled = value;
            }
        }

        /// <summary>
        /// When true, the path must name a folder rather than a file.
        /// </summary>
        public bool DirectoryOnly
        {
            get
            {
                return directoryOnly;
            }
            set
            {
                directoryOnly = value;
            }
        }

        /// <summary>
        /// The file types allowed, as "*.ext" or ".ext"; any type when empty.
        /// </summary>
        public List<string> Extensions
        {
            get
            {
                return extensions;
            }
            set
            {
                extensions = value;
            }
        }

        /// <summary>
        /// Passes every value when the rule is not enabled; checks it otherwise.
        /// </summary>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            return enabled ? base.Validate(value, cultureInfo) : Report(ValidationResult.ValidResult);
        }

        /// <summary>
        /// Checks that the file or folder exists and that a file is of an allowed type.
        /// </summary>
        protected override ValidationResult Check(string text, CultureInfo cultureInfo)
        {
            if (directoryOnly)
            {
                return Directory.Exists(text) ? ValidationResult.ValidResult : new ValidationResult(false, "The folder does not exist");
            }
            if (!File.Exists(text))
            {
                return new ValidationResult(false, "The file does not exist");
            }
            if (extensions.Count > 0 && !extensions.Exists(extension => text.EndsWith(extension.TrimStart('*'), StringComparison.OrdinalIgnoreCase)))
            {
                return new ValidationResult(false, "The file is not of an allowed type");
            }
            return ValidationResult.ValidResult;
        }
    }
}
