using System;

namespace VALSANO.FuzzyDupesNet
{
    /// <summary>
    /// Value type: assigning or passing a ColumnOption copies it, so setting a field on a copy
    /// leaves the stored option unchanged. Weight is a double with no range check here.
    /// </summary>
    internal struct ColumnOption
    {
        public bool bCluster; //should recordset be broken into clusters using the values in this column
        public bool bDupeSearch; //should the column be considered when finding possible matching records
        public bool bCompareNull; //should nulls or empty strings be compared to each other.  if false nulls and empty strings will never match one another
        public double Weight; //what's the importance of this column when determining how close it is a match
        public string ColumnName; //name of the column of the second recordset to compare with
        public int ImportColumnIndex; //Index of the corresponding column of the first recordset

    } //end ColumnOption
} //end namespace
