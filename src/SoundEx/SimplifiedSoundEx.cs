/*
 * Builds a SoundEx key from the uppercased first character and the ISoundEx digit codes of the
 * remaining characters, dropping a code equal to that of the input character just before it.
 * Vowels and h, w, y code to empty and so separate repeats: "Ashcraft" with len 4 gives A, A2,
 * A22, A226.
 */
using System;
using System.Text;

namespace VALSANO.FuzzyDupesNet.SoundEx
{
	/// <summary>
	/// Implements the Simplified SoundEx algorithm
	/// </summary>
	internal class SimplifiedSoundEx:ISoundEx
	{

		#region ISoundEx Members
		public override string GenerateSoundEx(string s, int len,bool PadZeros)
		{
			//****************************************
			//	Algorithm as (ASANO, 1999; ORACLE, 2004; POSTGRESQL, 2004; DIOGENES, 2004)
			//****************************************

			//Build result here
			StringBuilder sb = new StringBuilder();

			//String length must be greater than zero
			if (s.Length > 0)
			{
				//Append first character
				sb.Append(char.ToUpper(s[0]));
						
				//Loop for remaining characters
				for (int i = 1; ((i < s.Length) && (sb.Length < len)); i++)
				{
					//Map code
					string code = EncodeChar(s[i]);

					//Check if previous code differs
					if (code != EncodeChar(s[i-1]))
					{
							sb.Append(code);
					}
				}
				
			}
				
			//Pad with zeros
			if (PadZeros)
			{
				for (int i = sb.Length; i < len; i++)
					sb.Append("0");
			}
				
			return (sb.ToString());
		}
		#endregion
			
	}
}
