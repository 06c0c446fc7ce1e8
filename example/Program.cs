// Reads a CSV file (people.csv, or the path given) and prints its groups of fuzzy duplicates.
using System;
using System.Data;
using System.IO;
using VALSANO.FuzzyDupesNet;

namespace Example
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            string path = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "people.csv");
            string[] lines = File.ReadAllLines(path);
            var T = new DataTable("People");
            foreach (string name in lines[0].Split(','))
            {
                T.Columns.Add(name, typeof(string));
            }
            for (int i = 1; i < lines.Length; i++)
            {
                if (lines[i].Trim().Length > 0) T.Rows.Add(lines[i].Split(','));
            }

            var FD = new FuzzyDupes();
            // Every column is clustered by trigrams and compared fuzzily with the same weight.
            for (int c = 0; c < T.Columns.Count; c++)
            {
                FD.SetColumnOption(c, true, true, 1, false, T.Columns[c].ColumnName);
            }
            // Demo mode: the About box comes first, then the progress dialog.
            DataTable R = FD.DupeSearch(T, 70, 0.3, DupeReturnResults.DRR_DUPES, true, null);
            if (R == null)
            {
                Console.WriteLine("Canceled.");
                return;
            }
            int fid = R.Columns.Count - 1;
            string last = null;
            foreach (DataRow row in R.Rows)
            {
                if ((string)row[fid] != last)
                {
                    last = (string)row[fid];
                    Console.WriteLine("Group " + last);
                }
                Console.WriteLine("  " + string.Join(", ", Array.ConvertAll(row.ItemArray, v => v.ToString()), 0, fid));
            }
        }
    }
}
