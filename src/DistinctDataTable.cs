using System;
using System.Data;

namespace VALSANO.FuzzyDupesNet
{
    internal sealed class DistinctDataTable
    {
        private static bool ColumnEqual(System.Object A, System.Object B)
        {
            // Compares two values to see if they are equal. Also compares DBNULL.Value.
            if (A == DBNull.Value && B == DBNull.Value) //  both are DBNull.Value
                return true;
            else if (A == DBNull.Value || B == DBNull.Value) //  only one is DBNull.Value
                return false;
            else
                return A.Equals(B); //  value type standard comparison
        }

        /// <summary>
        /// Returns only the surplus rows: every row of each equal-value group except the first
        /// after sorting. Values A,A,B,C,C,C give rows 1, 4 and 5.
        /// </summary>
        public static System.Data.DataTable DeleteDupes(
            System.Data.DataTable dt, //Source datatable
            int FieldIndex, //Index of the field to check for duplicates
            int SortIndex, //Index of the field to sort by
            SortOrders SortOrder, //Sort order for sorting
            int MaxColumn //Maximum number of columns to copy
        )
        {
            string FieldName = dt.Columns[FieldIndex].ColumnName;
            string SortName = dt.Columns[SortIndex].ColumnName;
            System.Data.DataTable dtTemp = new System.Data.DataTable(dt.TableName);
            // Columns are copied by position 0 to MaxColumn-1, so MaxColumn must not exceed
            // dt.Columns.Count.
            for (int i = 0; i < MaxColumn; i++)
            {
                dtTemp.Columns.Add(dt.Columns[i].ColumnName, dt.Columns[i].DataType);
            }

            // Sorting by the field and then by the sort column groups equal values together and
            // decides which row of each group counts as the first.
            string sSQL = "[" + FieldName + "], [" + SortName + "]";
            if (SortOrder == SortOrders.Ascending)
                sSQL += " ASC";
            else
                sSQL += " DESC";

            DataRow [] drs = dt.Select("", sSQL);
            // With zero or one row there can be no duplicates, so an empty table with the copied
            // schema is returned.
            if (drs != null &&  drs.Length > 1) //Do we have records
            {
                System.Object val = drs[0][FieldName]; //Value of the current record
                DataRow newRow;
                int currRowCnt = 0;

                for (int i = 1; i < drs.Length; i++) //Loop through records skipping first record
                {
                    // currRowCnt holds the index of the first row of the current group. When the
                    // value changes, the rows after that first row up to i-1 are the extras.
                    if (!ColumnEqual(val, drs[i][FieldName]))
                    {
                        for (int j = currRowCnt + 1; j < i; j++)
                        {
                            newRow = dtTemp.NewRow();

                            for (int z = 0; z < MaxColumn; z++)
                            {
                                newRow[z] = drs[j][z];
                            }

                            dtTemp.Rows.Add(newRow);
                        }

                        val = drs[i][FieldName];
                        currRowCnt = i;
                    }
                }

                // The last group has no following value change to flush it, so its extras are
                // copied here.
                if (currRowCnt != drs.Length - 1)
                {
                    for (int i = currRowCnt + 1; i < drs.Length; i++)
                    {
                        newRow = dtTemp.NewRow();

                        for (int z = 0; z < MaxColumn; z++)
                        {
                            newRow[z] = drs[i][z];
                        }

                        dtTemp.Rows.Add(newRow);
                    }
                }
            }

            return dtTemp;
        }
        
        /// <summary>
        /// Delete duplicates
        /// </summary>
        /// <param name="dt">Source datatable</param>
        /// <param name="FieldIndex">Index of field to check for duplicates</param>
        /// <param name="SortIndex">Index of the field to use in determining what order the duplicates
        /// are ordered by. Usually a date field, identity field, etc...</param>
        /// <param name="SortOrder">Sort order for the sort field</param>
        /// <param name="MaxColumn">Maximum number of columns to copy</param>
        /// <returns></returns>
        public static System.Data.DataTable CleanDupes(
            System.Data.DataTable dt,
            int FieldIndex,
            int SortIndex,
            SortOrders SortOrder,
            int MaxColumn) //Maximum number of columns to copy
        {
            string FieldName = dt.Columns[FieldIndex].ColumnName;
            string SortName = dt.Columns[SortIndex].ColumnName;
            System.Data.DataTable dtTemp = new System.Data.DataTable(dt.TableName);

            for (int i = 0; i < MaxColumn; i++)
            {
                dtTemp.Columns.Add(dt.Columns[i].ColumnName, dt.Columns[i].DataType);
            }

            string sSQL = "[" + FieldName + "], [" + SortName + "]";
            if (SortOrder == SortOrders.Ascending)
                sSQL += " ASC";
            else
                sSQL += " DESC";

            DataRow[] drs = dt.Select("", sSQL);
            // Unlike DeleteDupes, a single row is kept, because it is its own distinct value.
            if (drs != null && drs.Length > 0) //Do we have records
            {
                System.Object val = drs[0][FieldName]; //Value of the current record
                DataRow newRow;
                int currRowCnt = 0;

                for (int i = 1; i < drs.Length; i++) //Loop through records skipping first record
                {
                    if (!ColumnEqual(val, drs[i][FieldName]))
                    {
                        newRow = dtTemp.NewRow();

                        for (int z = 0; z < MaxColumn; z++)
                        {
                            newRow[z] = drs[currRowCnt][z];
                        }

                        dtTemp.Rows.Add(newRow);

                        val = drs[i][FieldName];
                        currRowCnt = i;
                    }
                }
                
                // Flushes the last group, which the loop never writes because no value change
                // follows it.
                newRow = dtTemp.NewRow();

                for (int z = 0; z < MaxColumn; z++)
                {
                    newRow[z] = drs[currRowCnt][z];
                }

                dtTemp.Rows.Add(newRow);
            }

            return dtTemp;
        }
    }
}
