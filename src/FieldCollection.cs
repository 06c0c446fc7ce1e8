using System.Collections.Generic;

namespace VALSANO.FuzzyDupesNet
{
	/// <summary>
	/// Summary description for FieldCollection.
	/// </summary>
	public class FieldCollection : List<FieldItem>
	{
		public void Reset()
		{
            foreach (FieldItem FI in this) {
				FI.Reset();
			}
		}

		public void Add(string FieldName, string Value1, string Value2, double Weight, bool CompareNull)
		{
            FieldItem FI = new FieldItem();
			FI.FieldName	= FieldName;
			FI.Value1		= Value1;
			FI.Value2		= Value2;
			FI.Weight		= Weight;
			FI.CompareNull = CompareNull;

            Add(FI);
		}

		/// <summary>
		/// Grows the list with empty items until index exists, then overwrites in place; FieldName
		/// stays unchanged.
		/// </summary>
		public void AddAt(int index, string Value1, string Value2, double Weight, bool CompareNull)
		{
			while (index >= Count) // Append non-pre-filled items
			{
                Add(new FieldItem());
			}
            FieldItem FI = this[index];
			FI.Value1	= Value1;
			FI.Value2	= Value2;
			FI.Weight	= Weight;
			FI.CompareNull = CompareNull;
		}

		/// <summary>
		/// Returns the first item whose name matches exactly, case-sensitive, or null when none
		/// does.
		/// </summary>
		public FieldItem GetItem(string FieldName)
		{
            FieldItem FI = null;

            for (int i = 0; i < Count; i++)
			{
				FI = this[i];
				if (FI.FieldName == FieldName)
				{
					return FI;
				}
			}
			return null;
		}

		/// <summary>
		/// Like AddAt, grows the list up to index, so it never returns null or throws for a
		/// non-negative index.
		/// </summary>
		public FieldItem GetItemAt(int index)
		{
			while (index >= Count) // Append non-pre-filled items
			{
				Add(new FieldItem());
			}
            return this[index];
		}

	}
}
