/*
 * Stores string cells in a row-by-column grid plus one object per row. ColumnMap records columns
 * in the order they are added and maps each external index (0–255) to that position. All columns
 * must be added before Init, because Init sizes the grid from MaxColumn. GetItem and SetItem
 * translate the column through the map: after AddColumn(5, …) and AddColumn(9, …), GetItem(r, 9)
 * reads R[r, 1].
 */
using System;

namespace VALSANO.FuzzyDupesNet
{
    class ColumnMapping
    {
        public int Index;
        public string ColumnName;
        public bool Cluster;
        public bool DupeSearch;
        public ColumnMapping() { }
    }

    class ColumnMap
    {
        ColumnMapping[] M = new ColumnMapping[400];

        //Map to store up to 256 external columns - 
        //This gets translated into the internal column indexes.
        //Note that this array assumes that you have 
        //one increasing index - it doesn't allow for arbitrary indexes.
        byte[] h = new byte[256];

        private byte pMaxColumn;
        public byte MaxColumn
        {
            get { return pMaxColumn; }
        }

        public void AddColumn(int Index, string ColumnName, bool Cluster, bool DupeSearch)
        {
            M[pMaxColumn] = new ColumnMapping();
            M[pMaxColumn].Index = Index;
            M[pMaxColumn].ColumnName = ColumnName;
            M[pMaxColumn].Cluster = Cluster;
            M[pMaxColumn].DupeSearch = DupeSearch;

            // An external index that was never added reads as 0 from h and therefore reaches the
            // first added column.
            h[Index] = pMaxColumn;
            pMaxColumn++;
        }

        public int TranslateIndex(int ExternalIndex)
        {
            return h[ExternalIndex];
        }
    }

    class NTable
    {
        string[,] R;
        object[] O;

        private int pRows = 1;
        private int pColumns = 1;

        ColumnMap M = new ColumnMap();

        public NTable(int Rows)
        {
            pRows = Rows;
        }

        public bool Init()
        {
            // If Init runs before any AddColumn, the grid has zero columns.
            pColumns = M.MaxColumn;

            R = new string[pRows, pColumns];
            // Holds one object per row, set and read by SetIDItem and GetIDItem, apart from the
            // string grid.
            O = new object[pRows];

            return true;
        }

        public void AddColumn(int index, string ColumnName, bool Cluster, bool DupeSearch)
        {
            M.AddColumn(index, ColumnName, Cluster, DupeSearch);
        }


        public string GetItem(int Row, int Column)
        {
            int Index = M.TranslateIndex(Column);

            return R[Row, Index];
        }

        public void SetItem(int Row, int Column, string Value)
        {
            int Index = M.TranslateIndex(Column);

            R[Row, Index] = Value;
        }

        public object GetIDItem(int Row)
        {
            return O[Row];
        }

        public void SetIDItem(int Row, object Value)
        {
            O[Row]= Value;
        }
    }
}
