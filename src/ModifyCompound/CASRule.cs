/*
 * Checks a CAS string by registering Validate on the inherited Validator at construction. Null or
 * empty input passes, and input that the CAS constructor rejects with InvalidCASException fails
 * with a localized warning.
 */
using System;
using System.Windows.Controls;

using UtilityClassLibrary;
using ResourceClassLibrary;

using CMDB.Controls;

namespace CMDB.ModifyCompound
{
    public class CASRule : DependentRule
    {
        public CASRule()
        {
            // Register the CAS validator
            Validator += Validate;
        }

        public ValidationResult Validate(object value)
        {
            // Retrieve the string
            String s = (String)value;

            // Assume success
            ValidationResult v = ValidationResult.ValidResult;

            // Only check non-zero strings
            if (s != null && s.Length > 0)
            {
                // Constructing a CAS is the check itself; the object is thrown away. Only
                // InvalidCASException is caught, so any other exception type propagates.
                try
                {
                    // Check the CAS
                    new CAS(s);
                }
                catch (InvalidCASException)
                {
                    // Failed
                    v = new ValidationResult(false, ResourceMgr.StringResourceManager.GetString ("InvalidCasWarning"));
                }
            }

            return v;
        }
    }
}
