/*
 * Builds a key from the code of the first character, then the codes of the next min(len, length of
 * s) minus 2 characters with "0" codes left out, then as many raw characters of s as codes were
 * left out. "Smith" with len 4 gives 2, then 25, and adds nothing more.
 */
using System.Text;

namespace VALSANO.FuzzyDupesNet.SoundEx
{
	/// <summary>
	/// Implements the Miracode SoundEx algorithm
	/// </summary>
	internal class MiracodeSoundEx	:	ISoundEx
	{
		#region ISoundex Members

		public override string  GenerateSoundEx(string s, int len, bool PadZeros)
		{
			
			StringBuilder sb = new StringBuilder();
			int shortTok;
			if(s.Length > len)
			{
				shortTok = len - 2;
			}
			else
			{
				shortTok = (int) s.Length - 2;
			}
			if(shortTok < 0) shortTok = 0;

			//Primer digito
			sb.Append(EncodeChar(s[0]));
			int nzeroes = 0;
			//For the rest of it
			for (int j = 1; j <= shortTok; j++)
			{
				if(EncodeChar(s[j]) == "0")
				{
					nzeroes++;
					continue;
				}

				sb.Append(EncodeChar(s[j]));
			}
			if(shortTok >= nzeroes)
				sb.Append(s.Substring(shortTok - nzeroes + 1, nzeroes));
			return sb.ToString();
		}

		#endregion
	}
}
