/*
 * Holds one named field's two values to compare, a weight and a null-comparison flag; Reset
 * restores the defaults.
 */
namespace VALSANO.FuzzyDupesNet
{
	/// <summary>
	/// Summary description for FieldItem.
	/// </summary>
	public class FieldItem
	{
		public string FieldName	= "";
		public string Value1	= "";
		public string Value2	= "";
		public double Weight;
		public bool CompareNull;
		
		public void Reset()	{
			FieldName	= "";
			Value1		= "";
			Value2		= "";
			Weight		= 0;
			CompareNull = false;
		}
	}
}
