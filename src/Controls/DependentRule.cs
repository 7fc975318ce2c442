using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace CMDB.Controls
{
    /// <summary>
    /// A validation rule that keeps its last result and tells the page after each check, so the
    /// page can update the controls that depend on the value.
    /// </summary>
    public class DependentRule : ValidationRule
    {
        /// <summary>
        /// Told after each check; source is the rule's Owner.
        /// </summary>
        public delegate void UpdateDependenciesHandler(DependentRule callingRule, UIElement source);

        /// <summary>
        /// A check that replaces the rule's own.
        /// </summary>
        public delegate ValidationResult ValidatorHandler(object value);

        /// <summary>
        /// Raised after each check.
        /// </summary>
        public event UpdateDependenciesHandler DependenciesUpdater;

        /// <summary>
        /// When set, checks every value in place of the rule's own check.
        /// </summary>
        public event ValidatorHandler Validator;

        private ValidationResult result = ValidationResult.ValidResult;
        private bool canBeEmpty = true;
        private UIElement owner = null;

        /// <summary>
        /// The result of the last check; ValidationResult.ValidResult itself when it passed.
        /// </summary>
        public ValidationResult Result
        {
            get
            {
                return result;
            }
            set
            {
                result = value;
            }
        }

        /// <summary>
        /// Whether an empty value passes; true unless set otherwise.
        /// </summary>
        public bool CanBeEmpty
        {
            get
            {
                return canBeEmpty;
            }
            set
            {
                canBeEmpty = value;
            }
        }

        /// <summary>
        /// The control whose value the rule checks.
        /// </summary>
        public UIElement Owner
        {
            get
            {
                return owner;
            }
            set
            {
                owner = value;
            }
        }

        /// <summary>
        /// Checks value, keeps the result and raises DependenciesUpdater.
        /// </summary>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string text = Convert.ToString(value, cultureInfo);
            if (Validator != null)
            {
                return Report(Validator(value));
            }
            if (text.Length == 0)
            {
                return Report(canBeEmpty ? ValidationResult.ValidResult : new ValidationResult(false, "A value is required"));
            }
            return Report(Check(text, cultureInfo));
        }

        /// <summary>
        /// The rule's own check of a value that is not empty.
        /// </summary>
        protected virtual ValidationResult Check(string text, CultureInfo cultureInfo)
        {
            return ValidationResult.ValidResult;
        }

        /// <summary>
        /// Keeps result as the last result, raises DependenciesUpdater and returns result.
        /// </summary>
        protected ValidationResult Report(ValidationResult result)
        {
            this.result = result;
            if (DependenciesUpdater != null)
            {
                DependenciesUpdater(this, owner);
            }
            return result;
        }
    }
}
