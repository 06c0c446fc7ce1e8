/*
 * Produces a SoundEx-style digit key. The input is uppercased, trailing S characters are removed
 * and some leading letters are rewritten. The first letter is kept, and later characters are coded
 * as digits with context rules for D, T, L, M, N and R. Codes are written into a copy of the
 * string through a pointer, at a position j that never passes the scan position n, so
 * characters still to be read are never overwritten by codes.
 */
using System;

namespace VALSANO.FuzzyDupesNet
{
	/// <summary>
	/// Implementation of Lawrence Philips' classic Metaphone algorithm.
	/// (metaphone.c version 1.2, translated to C# on 2007-11-29).
	/// </summary>
	internal static class Metaphone
	{

		#region Metaphone

		public static unsafe string phonex(string name, int length, bool PadZeros, bool BreakOnNonAlpha)
			// (IN name, maxlen, is it padded with zeros, stops on non alpha?, versions) 
		{
			char code = '\0'; //Unallocated
			char p = '|';
			int j = 1;
			name = name.ToUpper();
			while((name.Length > 1) && (name.Substring(name.Length-1,1) == "S")) name = name.Substring(0, name.Length-1);
			if (name.Length > 1)
			{
				switch (name.Substring(0,2))
				{
					case "KN" :
						name = "N" + name.Substring(2); break;
					case "PH" :
						name = "F" + name.Substring(2); break;
					case "WR" :
						name = "R" + name.Substring(2); break;
				}
			}
			if ((name.Length > 0) && (name.Substring(0, 1) == "H")) { name = name.Substring(1); }
			if (name.Length > 0)
			{
				switch (name.Substring(0,1)) 
				{  
					//MAN
					case "E" :
					case "I" :
					case "O" :
					case "U" :
					case "Y" :
						name = "A" + name.Substring(1);
						break;
					case "P" :
						name = "B" + name.Substring(1); break;
					case "V" :
						name = "F" + name.Substring(1); break;
					case "K" :
					case "Q" :
						name = "C" + name.Substring(1); break;
					case "J" :
						name = "G" + name.Substring(1); break;
					case "Z" :
						name = "S" + name.Substring(1); break;
				}
			}
			string s = "";
			// ToUpper may hand back the caller's own string, which must not be written to.
			name = new string(name.ToCharArray());
			fixed(char* nPtr = name) 
			{
				for(int n = 0; n < name.Length; n++)
				{
					char c = *(nPtr + n);
					if (!char.IsLetterOrDigit(c)) 
					{ 
						if (BreakOnNonAlpha) break; 
						else continue; 
					}
					char d;
					if (n+1 < name.Length) d = *(nPtr + n + 1);
					else d = '\0'; //Unallocated
					switch (c) 
					{ // Scan name and append to code
						case 'B' :
						case 'F' :
						case 'P' :
						case 'V' :
							code = '1'; break;
						case 'C' :
						case 'G' :
						case 'J' :
						case 'K' :
						case 'Q' :
						case 'S' :
						case 'X' :
						case 'Z' :
							code = '2'; break;
						case 'D' :
						case 'T' :
							// D or T before C, and L or R not followed by a vowel or the end,
							// leave code at the previous character's value instead of setting
							// their own.
							if (d != 'C') { code = '3'; }
							break;
						case 'L' :
							if (IsVowel(d) || d == '\0') { code = '4'; }
							break;
						case 'M' :
						case 'N' :
							if (d == 'D' || d == 'G') 
							{
								// M or N before D or G overwrites that next letter with itself, so
								// the D or G also codes 5 and is dropped as a repeat.
								if(n + 1 < name.Length) *(nPtr + n + 1) = *(nPtr + n);
							}
							code = '5';
							break;
						case 'R' :
							if (IsVowel(d) || d == '\0') { code = '6'; }
							break;
						default : code = '\0';
							break;
					}
					// Ignore the 2nd consecutive letter
					if (p != code && code != '\0' && n != 0)
					{
						if (j+1 > name.Length) { name += code; } else { *(nPtr + j++) = code; }
					}
					// p is the last key character. Until a digit has been written, p is the
					// current code instead, so a letter sharing the first letter's code right
					// after it is not repeated. With PadZeros and length 4, "KNIGHTS" becomes
					// NIGHT, then N2, N23, and is padded to N230.
					p = *(nPtr + j - 1); if (j == 1) p = code;
					if (j >= length) break;
				}
				if(PadZeros) 
				{
					while(j < length && j < name.Length) 
					{
						*(nPtr + j++) = '0';
					}
				}
			}
			if (name.Length >= j) { name = name.Substring(0, j); }
			if (name.Length > length)
			{
				s = name.Substring(0, length);
			} 
			else
			{
				s = name;
				if (PadZeros) { while(s.Length < length){ s += "0";} }
			}
			return s;
		}

		#endregion

		#region Helper functions

		internal static bool IsVowel(char c)
		{
			c = char.ToUpper(c);
			switch (c) 
			{ // IN chapter 5 AEIOUY are vowels
				case 'A' :
				case 'E' :
				case 'I' :
				case 'O' :
				case 'U' :
				case 'Y' : return true;
				default : return false;
			}
		}
		#endregion

	}
}
