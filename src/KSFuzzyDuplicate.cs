namespace VALSANO.FuzzyDupesNet
{
	/// <summary>
	/// One entry of a KSFuzzyDuplicateList.
	/// </summary>
	public class KSFuzzyDuplicate
	{
		public int ID;
		public bool IsSpurious;
		public string RecordSet;
	}
}
