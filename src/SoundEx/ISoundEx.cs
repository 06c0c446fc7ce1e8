/*
 * Abstract base, despite its interface-style name, for the SoundEx variants: each subclass
 * implements GenerateSoundEx and shares the letter-to-digit table of EncodeChar.
 */
using System;
using System.Text;

namespace VALSANO.FuzzyDupesNet.SoundEx
{
	/// <summary>
	/// Base interface for SoundEx algorithms
	/// </summary>
	public abstract class ISoundEx
	{
		#region ISoundexMembers
		public abstract string	GenerateSoundEx(string s, int len, bool PadZeros);
		#endregion

		#region Encoding

        /// <summary>
        /// The lookup is case-insensitive, so 'T' and 't' both give 3. Vowels along with h, w and y
        /// return an empty string, so appending them adds nothing, while digits, punctuation and
        /// letters outside a to z return "0".
        /// </summary>
        protected virtual string EncodeChar(char c)
        {
            switch (char.ToLower(c))
            {
                case 'b':
                case 'f':
                case 'p':
                case 'v':
                    return ("1");
                case 'c':
                case 'g':
                case 'j':
                case 'k':
                case 'q':
                case 's':
                case 'x':
                case 'z':
                    return ("2");
                case 'd':
                case 't':
                    return ("3");
                case 'l':
                    return ("4");
                case 'm':
                case 'n':
                    return ("5");
                case 'r':
                    return ("6");
                case 'a':
                case 'e':
                case 'h':
                case 'i':
                case 'o':
                case 'u':
                case 'w':
                case 'y':
                    return (string.Empty);
                default:
                    return ("0");
            }
        }
			
		#endregion

	}
}
