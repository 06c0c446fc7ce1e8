/*
 * Puts strings into a canonical form for fuzzy comparison. Normalize can first apply
 * StandardNormalize, then applies each find/replace pair of a NormalizeList in list order. Only
 * with standard normalization does it then collapse runs of spaces and trim. When any step ran, it
 * increments the caller's counter. StandardNormalize uppercases the text, maps punctuation to
 * spaces, folds accented letters and the AE, OE and UE pairs to single letters, and rewrites an
 * ampersand or plus sign that stands between spaces.
 */
using System;
using System.Text;


namespace VALSANO.FuzzyDupesNet
{
	/// <summary>
	/// Normalizes strings for fuzzy comparison.
	/// </summary>
	public static class StringNormalize
	{
		/// <summary>
		/// The local counter lets callers that don't need the count reuse the counting overload.
		/// </summary>
		public static string Normalize(string S, bool StandardNormalization, NormalizeList NL)
		{
			long a = 0;
			return Normalize (S, StandardNormalization, NL, ref a);
		}
        public static string Normalize(string S, bool StandardNormalization, NormalizeList NL, ref long NormalizeCount)
        {
			bool bNormalized = false;

			if (StandardNormalization) {
	            S = StandardNormalize(S);
				bNormalized = true;
			}
			if (NL != null) {
				foreach (NormalizeItem NI in NL) {
					if (NI.Find.Length > 0) {
						S = S.Replace(NI.Find, NI.Replace);
					}
					// The flag is set for every list entry, even one skipped for an empty Find, so
					// any non-empty list counts the string as normalized.
					bNormalized = true;
				}
			}
			// Collapsing runs after the list, so spaces left by punctuation mapping and by
			// replacements are both squeezed, e.g. "A - B" becomes "A   B" and then "A B".
			if (StandardNormalization) {
				while (S.Contains("  ")) S = S.Replace("  ", " ");
				S = S.Trim();
			}
			if (bNormalized) NormalizeCount++;

			return S;
		}
		public static string StandardNormalize(string S)
		{
			StringBuilder NNewString = new StringBuilder(S.Length);
			S = S.ToUpper();
			
			for (int i = 0; i < S.Length; i++)
			{
				var c = S[i];
				switch (c)
				{
					case '!':
					case '"':
					case '#':
					case '$':
					case '%':
					case '\'':
					case '(':
					case ')':
					case '*':
					case ',':
					case '-':
					case '/':
					case ':':
					case ';':
					case '<':
					case '=':
					case '>':
					case '?':
					case '[':
					case '\\':
					case ']':
					case '^':
					case '_':
					case '`':
					case '{':
					case '|':
					case '}':
					case '~':
					case '´':
					case '·':
						NNewString.Append(' ');
						continue;

					// The pair keeps only the vowel and i += 1 skips the E, e.g. MUELLER becomes
					// MULLER, the same result as Ü folding to U below.
					case 'A': // Replace AE with A
						if (i < S.Length - 1)
						{
							var d = S[i+1];
							if (d == 'E' || d == 'e' )
							{
								NNewString.Append('A');	// The A and E will be combined.
								i += 1;
								continue;
							}
						}
						NNewString.Append(c);
						continue;

					case 'O': // Replace OE with O
						if (i < S.Length - 1)
						{
							char d = S[i + 1];
							if (d == 'E' || d == 'e')
							{
								NNewString.Append('O');	// The O and E will be combined.
								i += 1;
								continue;
							}
						}
						NNewString.Append(c);
						continue;

					case 'U': // Replace UE with U
						if (i < S.Length - 1)
						{
							char d = S[i + 1];
							if (d == 'E' || d == 'e')
							{
								NNewString.Append('U');	// The U and E will be combined.
								i += 1;
								continue;
							}
						}
						NNewString.Append(c);
						continue;


                    // Replace all accents
					case 'À':
					case 'Á':
					case 'Â':
					case 'Ã':
					case 'Ä':
					case 'Å':
					case 'Æ':
						NNewString.Append('A');		
						continue;

					case 'Ç':
						NNewString.Append('C');		
						continue;

					case 'È':
					case 'É':
					case 'Ê':
					case 'Ë':
						NNewString.Append('E');		
						continue;

					case 'Ì':
					case 'Í':
					case 'Î':
					case 'Ï':
						NNewString.Append('I');		
						continue;

					case 'Ñ':
						NNewString.Append('N');		
						continue;

					case 'Ò':
					case 'Ó':
					case 'Ô':
					case 'Õ':
					case 'Ö':
					case 'Ø':
						NNewString.Append('O');		
						continue;

					case 'ß':
						NNewString.Append("SS");	
						continue;

					case 'Ù':
					case 'Ú':
					case 'Û':
					case 'Ü':
						NNewString.Append('U');		
						continue;

					case 'Ý':
					case 'Þ':
					case 'Ÿ':
						NNewString.Append('Y');		
						continue;
				}
				// Letters, digits, spaces and any character not listed above pass through
				// unchanged.
				NNewString.Append(c);		
			}

			string S2 = NNewString.ToString();

			// This runs after the character loop, which leaves & and + in place, so only those
			// already flanked by spaces are rewritten, e.g. "MEIER & SOHN" becomes "MEIER U.
			// SOHN".
			S2 = S2.Replace(" & ", " U. ");
			S2 = S2.Replace(" + ", " U. ");

			return S2;
		}
    }
}
