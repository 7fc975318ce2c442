// Stand-in for the outside library UtilityClassLibrary: the string helpers that CMDB's filter and
// text fields call, written from their callers.
namespace UtilityClassLibrary
{
    /// <summary>
    /// Helpers for text that may hold double-quoted blocks.
    /// </summary>
    public static class StringUtils
    {
        /// <summary>
        /// Returns true when index lies within a closed pair of double quotes, the quotes included.
        /// </summary>
        public static bool IsInQuotePair(string text, int index)
        {
            int open = text.IndexOf('"');
            while (open >= 0 && open <= index)
            {
                int close = text.IndexOf('"', open + 1);
                if (close < 0)
                {
                    return false;
                }
                if (index <= close)
                {
                    return true;
                }
                open = text.IndexOf('"', close + 1);
            }
            return false;
        }

        /// <summary>
        /// Returns true when value occurs in text outside every closed pair of double quotes.
        /// </summary>
        public static bool ContainsUnquoted(string text, string value)
        {
            for (int index = text.IndexOf(value); index >= 0; index = text.IndexOf(value, index + 1))
            {
                if (!IsInQuotePair(text, index))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
