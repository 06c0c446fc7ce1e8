/*
 * Front end for the key algorithms. Each method optionally passes the input through
 * Strings.String2AlphaNumeric, then builds a key with one of four SoundEx classes, the
 * pointer-based Metaphone routine, or the primary key of ShortDoubleMetaphone. A new SoundEx or
 * ShortDoubleMetaphone object is made on every call.
 */
using System;
using VALSANO.FuzzyDupesNet.SoundEx;

namespace VALSANO.FuzzyDupesNet
{
	/// <summary>
	/// Implements phonetic algorithms.
	/// </summary>
	public static class Phonetic
	{

		#region SoundEx functions

		/// <summary>
		/// The different types of SoundEx implentations present in this assembly
		/// </summary>
		public enum SoundExTypes
		{
			/// <summary>
			/// Miracode implementation of SoundEx (taken from WIA, 2008)
			/// </summary>
			Miracode = 0,
			/// <summary>
			/// Simplified SoundEx implementation (ORACLE, 2004, POSTGRESQL, 2004), etc.
			/// </summary>
			Simplified = 1,
			/// <summary>
			/// The standard Knuth SoundEx implementation (see The Art of Computer Programming, Volume 3 (KNUTH, 1998))
			/// </summary>
			KnuthEd2 = 2,
			/// <summary>
			/// The SoundEx implementation as present in Microsoft SQL Server.
			/// </summary>
			SQLServer = 3
		}

		/// <summary>
		/// Computes the SoundEx value of a string
		/// </summary>
		/// <param name="S">String to process</param>
		/// <param name="length">Maximum length of the resulting string</param>
		/// <param name="SoundExType">Type of implementation used for the SoundEx evaluation</param>
		/// <param name="Normalize">If <b>true</b>, reduces the string to its alphanumeric values</param>
		/// <param name="PadZeros">If <b>true</b> and the final length is lesser than the given
		/// maximum, the string is filled with zeros.</param>
		/// <returns></returns>
		public static string SoundEx(string S, int length, SoundExTypes SoundExType, bool Normalize, bool PadZeros)
		{
			// Normalization runs before dispatch, so whichever variant is chosen sees the same
			// reduced string.
			if(Normalize) S = Strings.String2AlphaNumeric(S);
			// sdx stays null for a value outside the four cases, and the call below then throws
			// NullReferenceException.
			ISoundEx sdx = null;
			switch(SoundExType)
			{
				case SoundExTypes.Simplified:
					sdx = new SimplifiedSoundEx();
					break;
				case SoundExTypes.SQLServer:
					sdx = new SQLServerSoundEx();
					break;
				case SoundExTypes.KnuthEd2:
					sdx = new KnuthEd2SoundEx();
					break;
				case SoundExTypes.Miracode:
					sdx = new MiracodeSoundEx();
					break;
			}
			// For "Robert" with length 4, SQLServer and PadZeros, the key is R163.
			return(sdx.GenerateSoundEx(S, length, PadZeros));
		}

		#endregion
			
		#region Metaphone

		/// <summary>
		/// Implementation of Lawrence Philips' classic Metaphone algorithm.
		/// This implementation is based on
		/// metaphone.c version 1.2, translated to C# on 2007-11-29.
		/// </summary>
		/// <param name="S">String to process</param>
		/// <param name="length">Maximum length of the final string</param>
		/// <param name="Normalize">If <b>true</b>, reduces the string to its alphanumeric value</param>
		/// <param name="PadZeros">If <b>true</b> and the obtained string is shorter that the maximum allowed,
		/// fills the string with zeros.</param>
		/// <param name="BreakOnNonAlpha">If <b>true</b> and the string has a non alpha character,
		/// breaks the conversion. Otherwise, ignores the character</param>
		/// <returns></returns>
		public static string Metaphone(string S, int length, bool Normalize, bool PadZeros, bool BreakOnNonAlpha)
		{
			if(Normalize) S = Strings.String2AlphaNumeric(S);
			// The class is named in full because, inside Phonetic, the bare name Metaphone refers
			// to this method.
			return(VALSANO.FuzzyDupesNet.Metaphone.phonex(S, length, PadZeros, BreakOnNonAlpha));
		}

		/// <summary>
		/// Returns the Metaphone Double successor of the classic Metaphone algorithm.
		/// This implementation is based on
		/// ShortDoubleMetaphone.java, available at (cwMetaphone), 2008
		/// </summary>
		/// <param name="S">String to process</param>
		/// <param name="length">Maximum length of the final string</param>
		/// <param name="Normalize">If <b>true</b>, reduces the string to its alphanumeric value</param>
		/// <param name="PadZeros">If <b>true</b> and the obtained string is shorter that the maximum allowed,
		/// fills the string with zeros.</param>
		/// <returns></returns>
		public static string DoubleMetaphone(string S, int length, bool Normalize, bool PadZeros)
		{
			if(Normalize) S = Strings.String2AlphaNumeric(S);
			ShortDoubleMetaphone ddm = new ShortDoubleMetaphone();
			// The key length is set before computeKeys runs, and only PrimaryKey is read
			// afterwards.
			ddm.METAPHONE_KEY_LENGTH = length;
			ddm.computeKeys(S);
			string phonTxt = ddm.PrimaryKey;
			// Padding appends zeros up to length and never shortens a longer key.
			if (PadZeros) while (phonTxt.Length < length) phonTxt += "0";
			return(phonTxt);
		}
		#endregion
	}
}
