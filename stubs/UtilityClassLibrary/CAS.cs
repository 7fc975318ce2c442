// Stand-in for the outside library UtilityClassLibrary: a CAS registry number, checked as such
// numbers are: two to seven digits, two digits and a check digit, joined by hyphens, where the
// check digit is the sum of the other digits, each times its place counted from the right, modulo
// ten.
using System;
using System.Text.RegularExpressions;

namespace UtilityClassLibrary
{
    /// <summary>
    /// Thrown when text is not a valid CAS registry number.
    /// </summary>
    public class InvalidCASException : Exception
    {
        /// <summary>
        /// Creates the exception for the text given.
        /// </summary>
        public InvalidCASException(string cas)
            : base("'" + cas + "' is not a valid CAS registry number")
        {
        }
    }

    /// <summary>
    /// A valid CAS registry number.
    /// </summary>
    public class CAS
    {
        private string number;

        /// <summary>
        /// Checks cas and keeps it; throws InvalidCASException when it is not valid.
        /// </summary>
        public CAS(string cas)
        {
            Match match = Regex.Match(cas.Trim(), @"^(\d{2,7})-(\d{2})-(\d)$");
            if (!match.Success)
            {
                throw new InvalidCASException(cas);
            }
            string digits = match.Groups[1].Value + match.Groups[2].Value;
            int sum = 0;
            for (int place = 1; place <= digits.Length; place++)
            {
                sum += place * (digits[digits.Length - place] - '0');
            }
            if (sum % 10 != match.Groups[3].Value[0] - '0')
            {
                throw new InvalidCASException(cas);
            }
            number = match.Value;
        }

        /// <summary>
        /// The number as text.
        /// </summary>
        public override string ToString()
        {
            return number;
        }
    }
}
