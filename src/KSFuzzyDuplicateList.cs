/*
 * A list of KSFuzzyDuplicate entries; the Add overload fills one from an ID, a spurious-match flag
 * and a string.
 */
using System;

namespace VALSANO.FuzzyDupesNet
{
	/// <summary>
	/// This class is used to store the duplicates calculated
	/// from the FuzzyDupes class
	/// </summary>
	public class KSFuzzyDuplicateList: System.Collections.Generic.List<KSFuzzyDuplicate>
	{
		/// <summary>
		/// Adds a duplicate item to the list
		/// </summary>
		/// <param name="ID">Index the duplicate to the associated record set</param>
		/// <param name="SpuriousMatch">If true, the matched words are
		/// not present in the given tables but from the normalization
		/// rules</param>
		/// <param name="S">Recordset corresponding to this duplicate</param>
		public void Add(int ID, bool SpuriousMatch, string S)
		{
			// A new entry is made on every call, with no check for an ID already in the list, and
			// insertion order is kept.
			var r = new KSFuzzyDuplicate();
			r.ID = ID;
			r.IsSpurious = SpuriousMatch;
			r.RecordSet = S;
			base.Add(r);
		}
	}
}
