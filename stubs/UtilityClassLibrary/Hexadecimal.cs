// Stand-in for the outside library UtilityClassLibrary: bytes written as hexadecimal text.
using System.Text;

namespace UtilityClassLibrary
{
    /// <summary>
    /// Conversion of bytes to hexadecimal text.
    /// </summary>
    public static class Hexadecimal
    {
        /// <summary>
        /// The bytes as hexadecimal digits, two a byte.
        /// </summary>
        public static string BinaryToString(byte[] bytes)
        {
            StringBuilder text = new StringBuilder(bytes.Length * 2);
            foreach (byte value in bytes)
            {
                text.Append(value.ToString("X2"));
            }
            return text.ToString();
        }
    }
}
