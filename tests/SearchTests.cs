/*
 * Tests duplicate search, progress reporting, cancellation and dupe deletion in FuzzyDupes on
 * small tables built by Demo. Each search test gets a fresh searcher from Searcher, runs the call
 * through Demo.Run and compares Demo.Groups output with group strings of names joined by "|".
 * Options such as normalize rules change the searcher they are set on, so tests that need the
 * default setup call Searcher again rather than reuse one.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using VALSANO.FuzzyDupesNet;
using Xunit;

namespace FuzzyDupesNet.Tests
{
    public class SearchTests
    {
        /// <summary>
        /// Sets up column 0 as Name and column 1 as City. City gets 2 in the slot that the
        /// threshold test treats as a weight above 1, so it acts as an exact column that must agree
        /// for a pair to count.
        /// </summary>
        static FuzzyDupes Searcher()
        {
            var FD = new FuzzyDupes();
            FD.SetColumnOption(0, true, true, 1, false, "Name");
            FD.SetColumnOption(1, false, true, 2, false, "City");
            return FD;
        }

        [Fact]
        public void DupeSearch_groups_near_duplicates()
        {
            var FD = Searcher();
            // DRR_DUPES returns only rows that fell into a group, so the single Peter Brown row is
            // left out here but appears with DRR_ALL below.
            DataTable R = Demo.Run(() => FD.DupeSearch(Demo.People(), 80, 0.3, DupeReturnResults.DRR_DUPES));
            Assert.Equal(new[] { "John Smith|Jon Smith", "Marie Miller|Mary Miller" }, Demo.Groups(R));
            // The group id column is added after the two input columns at index 2, which is why
            // DeleteDupes later gets 2 as its group column.
            Assert.Equal("FuzzyDupesID", R.Columns[2].ColumnName);

            DataTable All = Demo.Run(() => FD.DupeSearch(Demo.People(), 80, 0.3, DupeReturnResults.DRR_ALL));
            Assert.Equal(new[] { "John Smith|Jon Smith", "Marie Miller|Mary Miller", "Peter Brown" }, Demo.Groups(All));
        }

        [Fact]
        public void DupeSearch_thresholds_exact_columns_and_rules()
        {
            // Above the similarity of the two Smiths nothing is grouped...
            var FD = Searcher();
            Assert.Equal(0, Demo.Run(() => FD.DupeSearch(Demo.People(), 99, 0.3, DupeReturnResults.DRR_DUPES)).Rows.Count);
            // ...until a rule makes them equal.
            FD.AddNormalizeRule(0, "JON ", "JOHN ");
            // The find text is uppercase with a trailing space because standard normalization has
            // already uppercased the name, so "JON SMITH" turns into "JOHN SMITH" and matches
            // exactly.
            Assert.Equal(new[] { "John Smith|Jon Smith" }, Demo.Groups(Demo.Run(() => FD.DupeSearch(Demo.People(), 99, 0.3, DupeReturnResults.DRR_DUPES))));

            // Without standard normalization the rule no longer meets the uppercased text.
            FD.SetNormalizeOption(0, false);
            Assert.Equal(0, Demo.Run(() => FD.DupeSearch(Demo.People(), 99, 0.3, DupeReturnResults.DRR_DUPES)).Rows.Count);

            // A cluster threshold that no row reaches finds no candidates.
            Assert.Equal(0, Demo.Run(() => Searcher().DupeSearch(Demo.People(), 80, 5, DupeReturnResults.DRR_DUPES)).Rows.Count);

            // An exact column (weight above 1) that differs vetoes the pair.
            var T = Demo.People();
            // The row at index 2 belongs to the Smith pair, as the expected result shows: with its
            // City changed, only the Miller group is left.
            T.Rows[2]["City"] = "Shelbyville";
            Assert.Equal(new[] { "Marie Miller|Mary Miller" }, Demo.Groups(Demo.Run(() => Searcher().DupeSearch(T, 80, 0.3, DupeReturnResults.DRR_DUPES))));

            // Groups linked through a shared member merge into one.
            var Chain = Demo.Table(new[] { "Name", "City" },
                new object[] { "Anna Smithson", "X" }, new object[] { "Bert Jones", "X" },
                new object[] { "Anna Smithsen", "X" }, new object[] { "Anne Smithsen", "X" });
            // Bert Jones shares the city but not the name, so he stays out, while the three Anna
            // rows end up as one group.
            Assert.Equal(new[] { "Anna Smithsen|Anna Smithson|Anne Smithsen" }, Demo.Groups(Demo.Run(() => Searcher().DupeSearch(Chain, 90, 0.3, DupeReturnResults.DRR_DUPES))));
        }

        [Fact]
        public void Progress_dialog_gives_the_same_result_and_cancels_when_closed()
        {
            var FD = Searcher();
            string title = null;
            var T = Demo.People();
            // The Trigger cell's Act runs during the search while the progress form is open, so it
            // can read the dialog title or close the dialog halfway through.
            T.Rows[1]["Name"] = new Trigger
            {
                Text = "Mary Miller",
                Act = () => title = Application.OpenForms.OfType<ProgressForm>().Single().Text
            };
            // Passing true here opens a ProgressForm; the Single lookups inside the triggers
            // depend on exactly one being open.
            DataTable R = Demo.Run(() => FD.DupeSearch(T, 80, 0.3, DupeReturnResults.DRR_DUPES, true, null));
            Assert.Equal("Duplicate Search", title);
            Assert.Equal(new[] { "John Smith|Jon Smith", "Marie Miller|Mary Miller" }, Demo.Groups(R));
            // The dialog is closed after a normal run, so no form is left behind.
            Assert.Empty(Application.OpenForms.OfType<ProgressForm>());

            // Closing the dialog cancels.
            T.Rows[1]["Name"] = new Trigger { Text = "Mary Miller", Act = () => Application.OpenForms.OfType<ProgressForm>().Single().Close() };
            // A canceled search returns null instead of a partial table.
            Assert.Null(Demo.Run(() => FD.DupeSearch(T, 80, 0.3, DupeReturnResults.DRR_DUPES, true, null)));
            Assert.True(FD.Canceled);

            // So does its Cancel button.
            T.Rows[1]["Name"] = new Trigger
            {
                Text = "Mary Miller",
                Act = () => Application.OpenForms.OfType<ProgressForm>().Single().Controls.OfType<Button>().Single().PerformClick()
            };
            Assert.Null(Demo.Run(() => FD.DupeSearch(T, 80, 0.3, DupeReturnResults.DRR_DUPES, true, null)));
            Assert.True(FD.Canceled);
            Assert.Empty(Application.OpenForms.OfType<ProgressForm>());

            // The next run starts uncanceled.
            Assert.NotNull(Demo.Run(() => FD.DupeSearch(Demo.People(), 80, 0.3, DupeReturnResults.DRR_DUPES, true, null)));
            Assert.False(FD.Canceled);
        }

        [Fact]
        public void ProgressChange_reports_up_to_100_and_Cancel_stops_the_run()
        {
            var FD = Searcher();
            var seen = new List<int>();
            // Collects each percentage reported, so the assertions can check the last value, a
            // step value and the range.
            FuzzyDupes.ProgressChangeEventHandler h = p => seen.Add(p);
            FD.ProgressChange += h;
            Assert.NotNull(Demo.Run(() => FD.DupeSearch(Demo.People(), 80, 0.3, DupeReturnResults.DRR_DUPES)));
            Assert.Equal(100, seen.Last());
            Assert.Contains(20, seen);
            Assert.All(seen, p => Assert.InRange(p, 0, 100));
            seen.Clear();
            Demo.Run(() => FD.FuzzyMatch(Demo.People(), Demo.People(), 80, 0.3, MatchReturnResults.MAR_ALL));
            // FuzzyMatch reports in steps of 20, so its first six values run 0, 20, 40, 60, 80,
            // 100.
            Assert.Equal(new[] { 0, 20, 40, 60, 80, 100 }, seen.Take(6));
            FD.ProgressChange -= h;

            // Cancel is called from inside the handler at the first report above 0, so the run
            // stops early and returns null.
            FD.ProgressChange += p => { if (p > 0) FD.Cancel(); };
            Assert.Null(Demo.Run(() => FD.DupeSearch(Demo.People(), 80, 0.3, DupeReturnResults.DRR_DUPES)));
            Assert.True(FD.Canceled);
        }

        [Fact]
        public void DeleteDupes_keeps_one_row_per_group()
        {
            var FD = Searcher();
            DataTable R = Demo.Run(() => FD.DupeSearch(Demo.People(), 80, 0.3, DupeReturnResults.DRR_ALL));
            // Group column 2 is where FuzzyDupesID was added; DER_CLEAN keeps one row per group
            // plus rows that were never grouped, such as Peter Brown.
            DataTable Clean = Demo.Run(() => FD.DeleteDupes(R, 2, 0, 3, DeleteOrders.DO_KEEP_FIRST, DeleteReturnResults.DER_CLEAN));
            Assert.Equal(new object[] { "John Smith", "Marie Miller", "Peter Brown" }, Demo.Column(Clean, "Name").OrderBy(n => n));
        }

        [Fact]
        public void DeleteDupes_order_and_result_modes()
        {
            var T = Demo.Table(new[] { "Name", "Seq", "FID" },
                new object[] { "A", 1, "g1" }, new object[] { "B", 2, "g1" }, new object[] { "C", 3, "g2" },
                new object[] { "D", 4, "g3" }, new object[] { "E", 5, "g3" });
            var FD = new FuzzyDupes();
            DataTable R = Demo.Run(() => FD.DeleteDupes(T, 2, 1, 0, DeleteOrders.DO_KEEP_FIRST, DeleteReturnResults.DER_CLEAN));
            // With DO_KEEP_FIRST in Seq order, g1 keeps A, g3 keeps D, and C stays because it is
            // alone in g2.
            Assert.Equal(new object[] { "A", "C", "D" }, Demo.Column(R, "Name"));
            // MaxColumn 0 copies every column.
            Assert.Equal(3, R.Columns.Count);
            R = Demo.Run(() => FD.DeleteDupes(T, 2, 1, 0, DeleteOrders.DO_KEEP_LAST, DeleteReturnResults.DER_CLEAN));
            Assert.Equal(new object[] { "B", "C", "E" }, Demo.Column(R, "Name"));
            // DER_DELETED returns the rows that DER_CLEAN would drop, so the two modes together
            // cover every row and the lone C never shows up here.
            R = Demo.Run(() => FD.DeleteDupes(T, 2, 1, 0, DeleteOrders.DO_KEEP_FIRST, DeleteReturnResults.DER_DELETED));
            Assert.Equal(new object[] { "B", "E" }, Demo.Column(R, "Name"));
            R = Demo.Run(() => FD.DeleteDupes(T, 2, 1, 0, DeleteOrders.DO_KEEP_LAST, DeleteReturnResults.DER_DELETED));
            Assert.Equal(new object[] { "A", "D" }, Demo.Column(R, "Name"));
        }
    }
}
