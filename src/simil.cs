/*
 * Ratcliff/Obershelp pattern matching: the longest common substring of the two strings counts as
 * matched, and the parts left of it and right of it are matched the same way. The score is twice
 * the matched characters over both lengths, scaled to 0..100.
 */
namespace VALSANO.FuzzyDupesNet
{
	internal static class simil
	{
		/// <summary>
		/// 100 for equal strings, two empty strings included; 0 when nothing is shared. Example:
		/// "WIKIMEDIA" and "WIKIMANIA" share WIKIM and IA, 7 of 9 characters each, and give 77.
		/// </summary>
		public static int g_simil(string S1, string S2)
		{
			int L = S1.Length + S2.Length;
			if (L == 0) return 100;
			return 200 * Matched(S1, 0, S1.Length, S2, 0, S2.Length) / L;
		}

		// Characters matched between S1[s1..e1) and S2[s2..e2).
		private static int Matched(string S1, int s1, int e1, string S2, int s2, int e2)
		{
			int max = 0, p1 = 0, p2 = 0;
			for (int i = s1; i < e1 - max; i++)
			{
				for (int j = s2; j < e2 - max; j++)
				{
					int k = 0;
					while (i + k < e1 && j + k < e2 && S1[i + k] == S2[j + k]) k++;
					if (k > max)
					{
						max = k;
						p1 = i;
						p2 = j;
					}
				}
			}
			if (max == 0) return 0;
			return max + Matched(S1, s1, p1, S2, s2, p2)
				+ Matched(S1, p1 + max, e1, S2, p2 + max, e2);
		}
	}
}
