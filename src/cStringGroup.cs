namespace VALSANO.FuzzyDupesNet
{
	/// <summary>
	/// One entry of a StringGroupList.
	/// </summary>
	internal class cStringGroup
	{
		public int SequenceID;
		public bool GoodMetaphoneMatch;
		public bool CheckMSExcept;
		public bool MissingWordValue;
	}
}
