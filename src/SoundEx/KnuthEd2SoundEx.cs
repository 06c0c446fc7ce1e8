/*
 * Builds a SoundEx key from the uppercased first character followed by digit codes from the
 * ISoundEx table, where vowels and h, w, y add nothing. A character after a, e, i, o or u is
 * always coded. Any other character is coded only when it differs from the last key digit, or from
 * the first letter's own code while the key still holds just that letter.
 */
using System;
using System.Text;
namespace VALSANO.FuzzyDupesNet.SoundEx
{
	/// <summary>
	/// Implementation of SoundEx as published in 
	/// "The art of computer programming" (Donald Knuth), 
	/// published by Addison-Wessley in the year 1998.
	/// The 2nd edition is used and referred to as the KnuthEd2 SoundEx.
	/// </summary>
	internal class KnuthEd2SoundEx:ISoundEx
	{


		#region ISoundEx Members
		public override string GenerateSoundEx(string s, int len,bool PadZeros)
		{
			//****************************************
			//	Algorithm as published in 
			//	"The art of computer programming" (Donald Knuth)
			//	Addison Wessley 1998 (2nd edition)
			//****************************************

			//Build result here
			StringBuilder sb = new StringBuilder();
			int i;

			//String length must be greater than zero
			if (s.Length > 0)
			{
				//The first character is always appended to the code
				sb.Append(char.ToUpper(s[0]));
						
				// Appending an empty code leaves the key length unchanged, so vowels never use up
				// the len budget.
				for (i = 1; ((i < s.Length) && (sb.Length < len)); i++)
				{
					string code = EncodeChar(s[i]);
						
					//If the previous character is a vowel,
					//this character is always appended to the code
					switch (char.ToLower(s[i-1]))
					{
						// Only these five letters count as vowels here; y goes to the default
						// branch.
						case 'a' :
						case 'e' :
						case 'i' :
						case 'o' :
						case 'u' :
							sb.Append(code);
							break;
						// These labels fall into default and behave like any other letter. For
						// "Lloyd" with len 4, the second l matches L's code and is dropped, o and
						// y add nothing, and d gives L3, which is padded to L300.
						case 'h' :
						case 'w' :
						case 'f' :
						case 'g' : 
						case 'v' :
						default :
							//Otherwise, check if any of the two following criteria matches
							//a) It is the first character after the first character of the code
							if (sb.Length == 1)
							{
								//If the first element (always hard coded) and the following 
								//code differs, the code can be appended
								if (EncodeChar(sb[sb.Length-1]) != code)
									sb.Append(code);
							}
							else
							{
								//b) The preceeding character in the final code is different than the current one.
								if (sb[sb.Length-1].ToString() != code)
									sb.Append(code);
							}
							break;
					}
				}
				
			}
				
			//Pad with zeros
			if (PadZeros)
			{
				for (i = sb.Length; i < len; i++)
					sb.Append("0");
			}
				
			return (sb.ToString());
		}
		#endregion

	}
}
