/*
 * Runs fuzzy match, fuzzy merge and exact match over small people tables, where the second table
 * lists City before Name, and checks the FuzzyMatchID, FuzzyMergeSource and FuzzyDupesID result
 * columns for each return mode. Every call goes through Demo.Run, so the demo About box and any
 * other modal dialog are closed by its timer.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using VALSANO.FuzzyDupesNet;
using Xunit;

namespace FuzzyDupesNet.Tests
{
    public class MatchMergeTests
    {
        // The second table holds the same fields in the other order.
        static FuzzyDupes Mapped()
        {
            var FD = new FuzzyDupes();
            // The last argument gives the field's column in the second table, so Name pairs with
            // column 1 and City with column 0. City carries weight 2.
            FD.SetColumnOption(0, true, true, 1, false, "Name", 1);
            FD.SetColumnOption(1, false, true, 2, false, "City", 0);
            return FD;
        }

        static DataTable Probes()
        {
            return Demo.Table(new[] { "City", "Name" },
                new object[] { "Springfield", "Jon Smith" },
                new object[] { "Lakeview", "Peter Braun" },
                new object[] { "Springfield", "John Smith" });
        }

        [Fact]
        public void FuzzyMatch_marks_rows_with_the_first_matching_probe()
        {
            DataTable R = Demo.Run(() => Mapped().FuzzyMatch(Demo.People(), Probes(), 80, 0.3, MatchReturnResults.MAR_ALL));
            // IDs are 1-based probe rows, and 0 means no match. John Smith takes probe 1, Jon
            // Smith, even though probe 3 equals it exactly. Both Millers stay 0.
            Assert.Equal(new object[] { 1, 0, 1, 2, 0 }, Demo.Column(R, "FuzzyMatchID"));
            Assert.Equal(Demo.Column(Demo.People(), "Name"), Demo.Column(R, "Name"));
        }

        [Fact]
        public void FuzzyMatch_positive_and_negative()
        {
            DataTable R = Demo.Run(() => Mapped().FuzzyMatch(Demo.People(), Probes(), 80, 0.3, MatchReturnResults.MAR_POSITIVE));
            // Positive keeps the matched rows in table order. Negative keeps the rest, each with
            // ID 0.
            Assert.Equal(new object[] { "John Smith", "Jon Smith", "Peter Brown" }, Demo.Column(R, "Name"));
            R = Demo.Run(() => Mapped().FuzzyMatch(Demo.People(), Probes(), 80, 0.3, MatchReturnResults.MAR_NEGATIVE));
            Assert.Equal(new object[] { "Mary Miller", "Marie Miller" }, Demo.Column(R, "Name"));
            Assert.Equal(new object[] { 0, 0 }, Demo.Column(R, "FuzzyMatchID"));
        }

        static DataTable Existing()
        {
            return Demo.Table(new[] { "Name", "City" },
                new object[] { "John Smith", "Springfield" },
                new object[] { "Mary Miller", "Riverside" });
        }

        static DataTable Imports()
        {
            return Demo.Table(new[] { "City", "Name" },
                new object[] { "Springfield", "Jon Smith" },
                new object[] { "Lakeview", "Peter Brown" },
                new object[] { "Lakeview", "Peter Braun" });
        }

        static DataTable Merge(MergeReturnResults mode)
        {
            return Demo.Run(() => Mapped().FuzzyMerge(Existing(), Imports(), 80, 0.3, mode));
        }

        [Fact]
        public void FuzzyMerge_appends_the_second_table_with_group_ids()
        {
            DataTable R = Merge(MergeReturnResults.MRR_ALL);
            // Import rows follow the existing ones, laid out in the first table's column order
            // even though the imports list City first.
            Assert.Equal(new object[] { "John Smith", "Mary Miller", "Jon Smith", "Peter Brown", "Peter Braun" }, Demo.Column(R, "Name"));
            Assert.Equal(new object[] { "Springfield", "Riverside", "Springfield", "Lakeview", "Lakeview" }, Demo.Column(R, "City"));
            Assert.Equal(new object[] { 0, 0, 1, 1, 1 }, Demo.Column(R, "FuzzyMergeSource"));
            var ids = Demo.Column(R, "FuzzyDupesID");
            // John and Jon Smith share a group across the two tables, and both Peters share one
            // within the imports. Mary Miller stands alone, which gives three IDs.
            Assert.Equal(ids[0], ids[2]);
            Assert.Equal(ids[3], ids[4]);
            Assert.Equal(3, ids.Distinct().Count());
        }

        [Fact]
        public void FuzzyMerge_return_modes_keep_or_drop_matched_rows()
        {
            DataTable R = Merge(MergeReturnResults.MRR_IMPORT);
            // Only import rows that match no existing row survive, and of the two Peters only the
            // first.
            Assert.Equal(new object[] { "Peter Brown" }, Demo.Column(R, "Name"));
            Assert.Equal(new object[] { 1 }, Demo.Column(R, "FuzzyMergeSource"));

            R = Merge(MergeReturnResults.MRR_DUPES);
            // Dupes mode keeps only groups of two or more rows. Clone copies the schema without
            // rows, so the second call returns an empty table.
            Assert.Equal(new[] { "John Smith|Jon Smith", "Peter Braun|Peter Brown" }, Demo.Groups(R));
            Assert.Empty(Demo.Run(() => Mapped().FuzzyMerge(Existing().Clone(), Imports().Clone(), 80, 0.3, MergeReturnResults.MRR_DUPES)).Rows);

            foreach (var mode in new[] { MergeReturnResults.MRR_CLEANMERGED, MergeReturnResults.MRR_SUMMARIZED })
            {
                R = Merge(mode);
                // Both modes keep the first row of each group. The existing John Smith wins over
                // Jon Smith, and Peter Brown stands for both Peters.
                Assert.Equal(new object[] { "John Smith", "Mary Miller", "Peter Brown" }, Demo.Column(R, "Name"));
                Assert.Equal(new object[] { 0, 0, 1 }, Demo.Column(R, "FuzzyMergeSource"));
                Assert.Equal(3, Demo.Column(R, "FuzzyDupesID").Distinct().Count());
            }
        }

        [Fact]
        public void Progress_dialogs_of_match_and_merge_carry_their_titles()
        {
            string title = null;
            var T = Demo.People();
            // Each Trigger reads the title of the one open ProgressForm when the library first
            // takes the cell as text. Single fails the test if no progress dialog is open at that
            // moment.
            Func<Trigger> capture = () => new Trigger
            {
                Text = "Mary Miller",
                Act = () => title = Application.OpenForms.OfType<ProgressForm>().Single().Text
            };
            T.Rows[1]["Name"] = capture();
            // The extra true turns the progress dialog on. Trigger still yields Mary Miller, so
            // the IDs equal those of the plain FuzzyMatch run.
            DataTable R = Demo.Run(() => Mapped().FuzzyMatch(T, Probes(), 80, 0.3, MatchReturnResults.MAR_ALL, true, null));
            Assert.Equal("Fuzzy Match", title);
            Assert.Equal(new object[] { 1, 0, 1, 2, 0 }, Demo.Column(R, "FuzzyMatchID"));

            T = Existing();
            T.Rows[1]["Name"] = capture();
            R = Demo.Run(() => Mapped().FuzzyMerge(T, Imports(), 80, 0.3, MergeReturnResults.MRR_ALL, true, null));
            Assert.Equal("Fuzzy Merge", title);
            Assert.Equal(5, R.Rows.Count);
        }

        [Fact]
        public void ExactMatch_positive_negative_and_repeated_keys()
        {
            var T = Demo.Table(new[] { "Key", "Name" }, new object[] { "A1", "x" }, new object[] { "B2", "y" }, new object[] { "C3", "z" });
            // Empty keys are not stored, so two of them are no repetition.
            var TMatch = Demo.Table(new[] { "Key" }, new object[] { "C3" }, new object[] { "" }, new object[] { "B2" }, new object[] { "" });
            var FD = new FuzzyDupes();
            // Key column 0 is looked up in TMatch. Positive results follow T's row order, not
            // TMatch's, so B2 comes before C3.
            Assert.Equal(new object[] { "y", "z" }, Demo.Column(Demo.Run(() => FD.ExactMatch(T, TMatch, 0, ExactMatchReturnResults.MAR_POSITIVE)), "Name"));
            Assert.Equal(new object[] { "x" }, Demo.Column(Demo.Run(() => FD.ExactMatch(T, TMatch, 0, ExactMatchReturnResults.MAR_NEGATIVE)), "Name"));

            // A second B2 makes TMatch's keys repeat, which the call rejects with an exception
            // whose message mentions distinct keys.
            TMatch.Rows.Add("B2");
            var E = Assert.Throws<Exception>(() => Demo.Run(() => FD.ExactMatch(T, TMatch, 0, ExactMatchReturnResults.MAR_POSITIVE)));
            Assert.Contains("distinct", E.Message);
        }
    }
}
