/*
 * A list of cStringGroup items, each built by Add from a sequence ID and three flags.
 */
namespace VALSANO.FuzzyDupesNet
{
	/// <summary>
	/// We use an index list to store the final list
	/// of sounding words (easy on the memory requirements as
	/// only the identifiers are stored).
	/// </summary>
	internal class StringGroupList : System.Collections.Generic.List<cStringGroup>
	{

		#region StringGroup collection members

		public StringGroupList()
		{
		}
		
		/// <summary>
		/// Items are appended in call order, and a SequenceID already present is added again
		/// without a check.
		/// </summary>
		public void Add(int SequenceID, bool GoodMetaphoneMatch, bool CheckMSExcept, bool MissingWordValue)
		{
			//Create a new StringGroup item
			var groupX = new cStringGroup();
		    groupX.SequenceID = SequenceID;
		    groupX.GoodMetaphoneMatch = GoodMetaphoneMatch;
		    groupX.CheckMSExcept = CheckMSExcept;
		    groupX.MissingWordValue = MissingWordValue;
			//... and add the item to the collection
			base.Add(groupX);
		}

		#endregion
	}
}
