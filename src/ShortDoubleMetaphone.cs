/*
 * Primary key of Lawrence Philips' Double Metaphone algorithm, the successor of the classic
 * Metaphone in Metaphone.cs. The word is uppercased and padded with spaces, so that rules which
 * look past its end read blanks. Only the primary key is built; the alternate key is not used.
 */
using System;
using System.Text;

namespace VALSANO.FuzzyDupesNet
{
	/// <summary>
	/// Computes the primary Double Metaphone key of a word, cut at METAPHONE_KEY_LENGTH.
	/// </summary>
	internal class ShortDoubleMetaphone
	{
		public int METAPHONE_KEY_LENGTH = 4;
		public string PrimaryKey = "";

		private string word;
		private int length;
		private int last;
		private bool slavoGermanic;
		private StringBuilder primary;

		#region Double Metaphone

		public void computeKeys(string S)
		{
			primary = new StringBuilder();
			length = S.Length;
			last = length - 1;
			word = S.ToUpper() + "     ";
			slavoGermanic = word.IndexOf('W') >= 0 || word.IndexOf('K') >= 0 || word.IndexOf("CZ") >= 0;

			int current = 0;
			// Silent first letters, and an initial X sounds like S.
			if (StringAt(0, 2, "GN", "KN", "PN", "WR", "PS")) current += 1;
			if (At(0) == 'X')
			{
				Add("S");
				current += 1;
			}

			while (current < length && primary.Length < METAPHONE_KEY_LENGTH)
			{
				char c = At(current);
				switch (c)
				{
					case 'A':
					case 'E':
					case 'I':
					case 'O':
					case 'U':
					case 'Y':
						// Only a leading vowel is coded, always as A.
						if (current == 0) Add("A");
						current += 1;
						break;
					case 'B':
					case 'F':
					case 'K':
					case 'N':
					case 'Q':
					case 'V':
						// One code each; a doubled letter is coded once.
						Add("PFKNKF"["BFKNQV".IndexOf(c)].ToString());
						current += At(current + 1) == c ? 2 : 1;
						break;
					case 'Ç':
						Add("S");
						current += 1;
						break;
					case 'C':
						current = DoC(current);
						break;
					case 'D':
						if (StringAt(current, 2, "DG"))
						{
							if (StringAt(current + 2, 1, "I", "E", "Y")) { Add("J"); current += 3; }
							else { Add("TK"); current += 2; }
						}
						else
						{
							Add("T");
							current += StringAt(current, 2, "DT", "DD") ? 2 : 1;
						}
						break;
					case 'G':
						current = DoG(current);
						break;
					case 'H':
						// H is kept only between a vowel (or the start) and a vowel.
						if ((current == 0 || Metaphone.IsVowel(At(current - 1))) && Metaphone.IsVowel(At(current + 1)))
						{
							Add("H");
							current += 2;
						}
						else current += 1;
						break;
					case 'J':
						current = DoJ(current);
						break;
					case 'L':
						Add("L");
						current += At(current + 1) == 'L' ? 2 : 1;
						break;
					case 'M':
						Add("M");
						// "Dumb", "thumb": the B after M is silent.
						if ((StringAt(current - 1, 3, "UMB") && (current + 1 == last || StringAt(current + 2, 2, "ER")))
							|| At(current + 1) == 'M') current += 2;
						else current += 1;
						break;
					case 'Ñ':
						Add("N");
						current += 1;
						break;
					case 'P':
						if (At(current + 1) == 'H')
						{
							Add("F");
							current += 2;
						}
						else
						{
							Add("P");
							current += StringAt(current + 1, 1, "P", "B") ? 2 : 1;
						}
						break;
					case 'R':
						// A French final R, as in "Rogier", is silent in the primary key.
						if (!(current == last && !slavoGermanic && StringAt(current - 2, 2, "IE") && !StringAt(current - 4, 2, "ME", "MA")))
							Add("R");
						current += At(current + 1) == 'R' ? 2 : 1;
						break;
					case 'S':
						current = DoS(current);
						break;
					case 'T':
						if (StringAt(current, 4, "TION") || StringAt(current, 3, "TIA", "TCH"))
						{
							Add("X");
							current += 3;
						}
						else if (StringAt(current, 2, "TH") || StringAt(current, 3, "TTH"))
						{
							// "Thomas", "Thames" keep a hard T; otherwise TH is coded 0 (theta).
							if (StringAt(current + 2, 2, "OM", "AM") || StringAt(0, 4, "VAN ", "VON ") || StringAt(0, 3, "SCH")) Add("T");
							else Add("0");
							current += 2;
						}
						else
						{
							Add("T");
							current += StringAt(current + 1, 1, "T", "D") ? 2 : 1;
						}
						break;
					case 'W':
						current = DoW(current);
						break;
					case 'X':
						// A French final X, as in "Breaux", is silent.
						if (!(current == last && (StringAt(current - 3, 3, "IAU", "EAU") || StringAt(current - 2, 2, "AU", "OU"))))
							Add("KS");
						current += StringAt(current + 1, 1, "C", "X") ? 2 : 1;
						break;
					case 'Z':
						if (At(current + 1) == 'H')
						{
							Add("J");
							current += 2;
						}
						else
						{
							Add("S");
							current += At(current + 1) == 'Z' ? 2 : 1;
						}
						break;
					default:
						current += 1;
						break;
				}
			}

			PrimaryKey = primary.ToString();
			if (PrimaryKey.Length > METAPHONE_KEY_LENGTH) PrimaryKey = PrimaryKey.Substring(0, METAPHONE_KEY_LENGTH);
		}

		#endregion

		#region Letter rules

		private int DoC(int current)
		{
			// Germanic "ACH", as in "Bacher" or "Macher", but not "Bachelor".
			if (current > 1 && !Metaphone.IsVowel(At(current - 2)) && StringAt(current - 1, 3, "ACH")
				&& At(current + 2) != 'I' && (At(current + 2) != 'E' || StringAt(current - 2, 6, "BACHER", "MACHER")))
			{
				Add("K");
				return current + 2;
			}
			if (current == 0 && StringAt(current, 6, "CAESAR"))
			{
				Add("S");
				return current + 2;
			}
			if (StringAt(current, 4, "CHIA"))
			{
				Add("K");
				return current + 2;
			}
			if (StringAt(current, 2, "CH"))
			{
				if (current > 0 && StringAt(current, 4, "CHAE"))
				{
					Add("K");
				}
				else if (current == 0 && (StringAt(current + 1, 5, "HARAC", "HARIS") || StringAt(current + 1, 3, "HOR", "HYM", "HIA", "HEM"))
					&& !StringAt(0, 5, "CHORE"))
				{
					// Greek roots, as in "Chemistry" or "Chorus".
					Add("K");
				}
				else if (StringAt(0, 4, "VAN ", "VON ") || StringAt(0, 3, "SCH")
					|| StringAt(current - 2, 6, "ORCHES", "ARCHIT", "ORCHID")
					|| StringAt(current + 2, 1, "T", "S")
					|| ((StringAt(current - 1, 1, "A", "O", "U", "E") || current == 0)
						&& StringAt(current + 2, 1, "L", "R", "N", "M", "B", "H", "F", "V", "W", " ")))
				{
					Add("K");
				}
				else if (current > 0 && StringAt(0, 2, "MC"))
				{
					Add("K");
				}
				else
				{
					Add("X");
				}
				return current + 2;
			}
			// "Czerny"
			if (StringAt(current, 2, "CZ") && !StringAt(current - 2, 4, "WICZ"))
			{
				Add("S");
				return current + 2;
			}
			// "Focaccia"
			if (StringAt(current + 1, 3, "CIA"))
			{
				Add("X");
				return current + 3;
			}
			// Double C, but not as in "McClellan".
			if (StringAt(current, 2, "CC") && !(current == 1 && At(0) == 'M'))
			{
				if (StringAt(current + 2, 1, "I", "E", "H") && !StringAt(current + 2, 2, "HU"))
				{
					// "Accident", "accede", "succeed" give KS; "bacci", "bertucci" give X.
					if ((current == 1 && At(current - 1) == 'A') || StringAt(current - 1, 5, "UCCEE", "UCCES")) Add("KS");
					else Add("X");
					return current + 3;
				}
				Add("K");
				return current + 2;
			}
			if (StringAt(current, 2, "CK", "CG", "CQ"))
			{
				Add("K");
				return current + 2;
			}
			if (StringAt(current, 2, "CI", "CE", "CY"))
			{
				Add("S");
				return current + 2;
			}
			Add("K");
			// "Mac Caffrey", "Mac Gregor"
			if (StringAt(current + 1, 2, " C", " Q", " G")) return current + 3;
			if (StringAt(current + 1, 1, "C", "K", "Q") && !StringAt(current + 1, 2, "CE", "CI")) return current + 2;
			return current + 1;
		}

		private int DoG(int current)
		{
			if (At(current + 1) == 'H')
			{
				if (current > 0 && !Metaphone.IsVowel(At(current - 1)))
				{
					Add("K");
					return current + 2;
				}
				if (current == 0)
				{
					// "Ghislane" gives J, "Ghent" K.
					Add(At(current + 2) == 'I' ? "J" : "K");
					return current + 2;
				}
				// Parker's rule: silent after B, H or D, as in "Hugh", "bough", "Broughton".
				if ((current > 1 && StringAt(current - 2, 1, "B", "H", "D"))
					|| (current > 2 && StringAt(current - 3, 1, "B", "H", "D"))
					|| (current > 3 && StringAt(current - 4, 1, "B", "H")))
				{
					return current + 2;
				}
				// "Laugh", "cough", "Gough", "rough", "tough"
				if (current > 2 && At(current - 1) == 'U' && StringAt(current - 3, 1, "C", "G", "L", "R", "T"))
				{
					Add("F");
				}
				else if (current > 0 && At(current - 1) != 'I')
				{
					Add("K");
				}
				return current + 2;
			}
			if (At(current + 1) == 'N')
			{
				if (current == 1 && Metaphone.IsVowel(At(0)) && !slavoGermanic) Add("KN");
				else if (!StringAt(current + 2, 2, "EY") && At(current + 1) != 'Y' && !slavoGermanic) Add("N");
				else Add("KN");
				return current + 2;
			}
			// "Tagliaro"
			if (StringAt(current + 1, 2, "LI") && !slavoGermanic)
			{
				Add("KL");
				return current + 2;
			}
			// Initial GE, GI, GY, as in "Gerber", keep a hard G.
			if (current == 0 && (At(current + 1) == 'Y'
				|| StringAt(current + 1, 2, "ES", "EP", "EB", "EL", "EY", "IB", "IL", "IN", "IE", "EI", "ER")))
			{
				Add("K");
				return current + 2;
			}
			// "-ger-" and "-gy-", but not "danger", "ranger", "manger", "edgy", "biology".
			if ((StringAt(current + 1, 2, "ER") || At(current + 1) == 'Y')
				&& !StringAt(0, 6, "DANGER", "RANGER", "MANGER")
				&& !StringAt(current - 1, 1, "E", "I") && !StringAt(current - 1, 3, "RGY", "OGY"))
			{
				Add("K");
				return current + 2;
			}
			// Italian "Biaggi", and soft G before E, I, Y.
			if (StringAt(current + 1, 1, "E", "I", "Y") || StringAt(current - 1, 4, "AGGI", "OGGI"))
			{
				if (StringAt(0, 4, "VAN ", "VON ") || StringAt(0, 3, "SCH") || StringAt(current + 1, 2, "ET")) Add("K");
				else Add("J");
				return current + 2;
			}
			Add("K");
			return current + (At(current + 1) == 'G' ? 2 : 1);
		}

		private int DoJ(int current)
		{
			// Spanish "Jose", "San Jacinto"
			if (StringAt(current, 4, "JOSE") || StringAt(0, 4, "SAN "))
			{
				if ((current == 0 && At(current + 4) == ' ') || StringAt(0, 4, "SAN ")) Add("H");
				else Add("J");
				return current + 1;
			}
			if (current == 0 || (Metaphone.IsVowel(At(current - 1)) && !slavoGermanic && (At(current + 1) == 'A' || At(current + 1) == 'O'))
				|| current == last)
			{
				Add("J");
			}
			else if (!StringAt(current + 1, 1, "L", "T", "K", "S", "N", "M", "B", "Z") && !StringAt(current - 1, 1, "S", "K", "L"))
			{
				Add("J");
			}
			return current + (At(current + 1) == 'J' ? 2 : 1);
		}

		private int DoS(int current)
		{
			// Silent in "island", "isle", "carlisle", "carlysle".
			if (StringAt(current - 1, 3, "ISL", "YSL")) return current + 1;
			// "Sugar"
			if (current == 0 && StringAt(current, 5, "SUGAR"))
			{
				Add("X");
				return current + 1;
			}
			if (StringAt(current, 2, "SH"))
			{
				// Germanic "-sheim", "-sholm", "-sholz", "-shoek".
				Add(StringAt(current + 1, 4, "HEIM", "HOEK", "HOLM", "HOLZ") ? "S" : "X");
				return current + 2;
			}
			// Italian and Armenian "-sio-", "-sia-", "-sian".
			if (StringAt(current, 3, "SIO", "SIA") || StringAt(current, 4, "SIAN"))
			{
				Add("S");
				return current + 3;
			}
			// Initial SM, SN, SL, SW, as in "Smith", and SZ.
			if ((current == 0 && StringAt(current + 1, 1, "M", "N", "L", "W")) || StringAt(current + 1, 1, "Z"))
			{
				Add("S");
				return current + (StringAt(current + 1, 1, "Z") ? 2 : 1);
			}
			if (StringAt(current, 2, "SC"))
			{
				if (At(current + 2) == 'H')
				{
					// Dutch "Schooner", "Schermerhorn", and German "Schmidt", "Schneider".
					if (StringAt(current + 3, 2, "OO", "ER", "EN", "UY", "ED", "EM"))
						Add(StringAt(current + 3, 2, "ER", "EN") ? "X" : "SK");
					else
						Add("X");
					return current + 3;
				}
				Add(StringAt(current + 2, 1, "I", "E", "Y") ? "S" : "SK");
				return current + 3;
			}
			// A French final S, as in "Artois", is silent.
			if (!(current == last && StringAt(current - 2, 2, "AI", "OI"))) Add("S");
			return current + (StringAt(current + 1, 1, "S", "Z") ? 2 : 1);
		}

		private int DoW(int current)
		{
			if (StringAt(current, 2, "WR"))
			{
				Add("R");
				return current + 2;
			}
			// An initial W before a vowel, or WH, codes as A.
			if (current == 0 && (Metaphone.IsVowel(At(current + 1)) || StringAt(current, 2, "WH"))) Add("A");
			// Polish "Filipowicz" and the silent W of "Arnow" add nothing to the primary key.
			if ((current == last && Metaphone.IsVowel(At(current - 1)))
				|| StringAt(current - 1, 5, "EWSKI", "EWSKY", "OWSKI", "OWSKY") || StringAt(0, 3, "SCH"))
			{
				return current + 1;
			}
			if (StringAt(current, 4, "WICZ", "WITZ"))
			{
				Add("TS");
				return current + 4;
			}
			return current + 1;
		}

		#endregion

		#region Helper functions

		private void Add(string S)
		{
			primary.Append(S);
		}

		// '\0' outside the padded word.
		private char At(int i)
		{
			if (i < 0 || i >= word.Length) return '\0';
			return word[i];
		}

		private bool StringAt(int start, int len, params string[] list)
		{
			if (start < 0 || start + len > word.Length) return false;
			string S = word.Substring(start, len);
			return Array.IndexOf(list, S) >= 0;
		}

		#endregion
	}
}
