/*
 * Builds a SoundEx key that starts with the uppercased first character, or '0' when that character
 * is a digit, and then appends digit codes from its own EncodeChar override, whose table matches
 * the one in ISoundEx. Scanning stops at the first non-alphanumeric character, after any appended
 * "0" code, or once the key reaches len characters. The key is then optionally padded with zeros.
 */
using System;
using System.Text;
namespace VALSANO.FuzzyDupesNet.SoundEx
{
	/// <summary>
	/// Summary description for SQLServerSoundEx.
	/// </summary>
	internal class SQLServerSoundEx:ISoundEx
	{

		#region ISoundEx Members
		public override string GenerateSoundEx(string s, int len,bool PadZeros)
		{
			//****************************************
			//	SQL Server uses the American Soundex rules
			//****************************************

			//Build result here
			StringBuilder sb = new StringBuilder();

			//String length must be greater than zero
			if (s.Length > 0)
			{
				if (char.IsDigit(s[0]))
				{
					sb.Append('0');
				}
				else if (char.IsLetterOrDigit(s[0]))
				{
					sb.Append(char.ToUpper(s[0]));
				}
				else
				{
					// A leading non-alphanumeric character empties s, so the loop never runs and
					// the result is empty, or all zeros when padded.
					s = "";
				}
				
				for (int i = 1; ((i < s.Length) && (sb.Length < len)); i++)
				{
						
					//If the character is not alpha numeric (not in the range 0..9 or a..z),
					//then the code ends.
					if (!char.IsLetterOrDigit(s[i])) break;

					//Map
					string code = EncodeChar(s[i]);

					// The second character skips the repeat check, so the 'f' in "Pfister" is
					// coded even though P shares its code; with len 4 the key grows P, P1, P12,
					// P123.
					if (i == 1)
					{
						sb.Append(code);
					}
					else
					{
						//Rule


						//If adjacent codes are the same, ignore second code
						if (code != EncodeChar(s[i-1]))
						{
							// The comparison uses the previous input character's code, not the
							// last key digit, so a vowel between two equal codes lets the second
							// one through.
							sb.Append(code);
						}
					}
					//If the code is a '0', then the code loop ends
					if (code == "0") break;
				}
			}
				
			if (PadZeros)
			{
				for (int i = sb.Length; i < len; i++) sb.Append("0");
			}

			return (sb.ToString());
		}
		#endregion

		#region Encoding

		protected override string EncodeChar(char c)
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
