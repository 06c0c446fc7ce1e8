using System.Globalization;
using System.Text;

namespace VALSANO.FuzzyDupesNet
{
    internal static class Strings
    {
        /// <summary>
        /// FormKD splits accented letters into base letter plus combining mark, and also maps
        /// compatibility forms such as ligatures to plain letters.
        /// </summary>
        public static string RemoveAccents(string input)
        {
            // Normalize the string into its decomposite normal form
            string s = input.Normalize(NormalizationForm.FormKD);

            // Build the string manually
            StringBuilder sb = new StringBuilder();
            foreach (char c in s)
            {
                // ß has no decomposition, so it is expanded by hand; the result stays lowercase.
                if (c == 'ß')
                {
                    sb.Append("ss");
                    continue;
                }
                // Dropping nonspacing marks after decomposition leaves only the base letters, so
                // "é" becomes "e".
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Strips accents first so accented letters keep their base letter instead of being
        /// dropped; spaces and punctuation are removed, for example "Café-Bar 1" becomes
        /// "CafeBar1".
        /// </summary>
        public static string String2AlphaNumeric(string input)
        {
            string s = RemoveAccents(input);

            // Build the string manually, removing all characters that are not letters or digits
            StringBuilder sb = new StringBuilder();
            foreach (char c in s)
            {
                if (char.IsLetterOrDigit(c))
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();

        }

    }
}
