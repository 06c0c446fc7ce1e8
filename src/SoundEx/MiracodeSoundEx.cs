/*
 * Builds a Miracode key: the uppercased first letter, then the ISoundEx digit codes of the later
 * letters, where H and W add no code and a code equal to the last one is collapsed, also across
 * an H or W.
 * The key stops at len characters and is padded with zeros when PadZeros is set. "Robert" with
 * len 4 gives R163.
 */
using System.Text;

namespace VALSANO.FuzzyDupesNet.SoundEx
{
	/// <summary>
	/// This article describes a sound-alike matching procedure known as MiracodeTM.
	/// It is an effective alternative to the familiar Soundex, popular with librarians
	/// for many years. MiracodeTM leads to a better sound value which results in a better
	/// basis for comparison to match names on a sound basis.
	/// </summary>
	internal class MiracodeSoundEx: ISoundEx
	{
		/// <summary>
		/// The first letter is kept as is; each later letter is coded, H and W add no code, and
		/// repeated codes are collapsed, also across an H or W.
		/// </summary>
		public override string GenerateSoundEx(string s, int len, bool PadZeros)
		{
			StringBuilder SoundEx = new StringBuilder();

			// An empty input yields an empty code, or only zeros when PadZeros is set.
			if (s.Length > 0)
			{
				// capture the first characater as the sound code
				SoundEx.Append(char.ToUpper(s[0]));

				// Iterate the work string and assign the numeric values
				for (int i = 1; i < s.Length && SoundEx.Length < len; i++)
				{
					// substitute the numeric value for the character
					string s1 = EncodeChar(s[i]);
					// skip over 'h' and 'w' chars since they are irrelevant
					switch (char.ToLower(s[i - 1]))
					{
						case 'a':
						case 'e':
						case 'i':
						case 'o':
						case 'u':
							SoundEx.Append(s1);
							break;
						case 'f':
						case 'p':
						case 'v':
						case 'b':
						case 'c':
						case 'k':
						case 's':
						case 'g':
						case 'j':
						case 'q':
						case 'x':
						case 'z':
						case 'd':
						case 't':
						case 'l':
						case 'm':
						case 'n':
						case 'r':
						default:
							// The first letter is stored as a letter, not a code, so it is encoded
							// before comparing; this drops a second letter with the same code.
							if (SoundEx.Length == 1)
							{
								if (EncodeChar(SoundEx[SoundEx.Length - 1]) != s1) SoundEx.Append(s1);
							}
							else
							if (SoundEx[SoundEx.Length - 1].ToString() != s1) SoundEx.Append(s1);
							break;
					}
				}
			}

			// if desired, pad the remainder of the value with zeros
			if (PadZeros)
			{
				// Pads up to len; the loop above never produces more than len characters.
				for (int i = SoundEx.Length; i < len; i++)
				{
					SoundEx.Append("0");
				}
			}

			// return the sound code to the caller
			return SoundEx.ToString();
		}
	}
}
