// Stand-in for the outside library UtilityClassLibrary: bytes written as hexadecimal text, and
// read back from it.
using System.Text;

namespace UtilityClassLibrary
{
    /// <summary>
    /// Conversion of bytes to and from hexadecimal text.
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

        /// <summary>
        /// The bytes that text, two hexadecimal digits a byte, holds.
        /// </summary>
        public static byte[] StringToBinary(string text)
        {
            byte[] bytes = new byte[text.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = System.Convert.ToByte(text.Substring(i * 2, 2), 16);
            }
            return bytes;
        }
    }
}
