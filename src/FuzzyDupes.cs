/*
 * Finds duplicate and matching rows in DataTables. It first narrows the candidates with a trigram
 * filter, then scores the remaining pairs field by field with weights. DupeSearch, FuzzyMatch and
 * FuzzyMerge all start the same way: they normalize the configured columns of the base table into
 * an NTable and index the cluster columns as trigrams in a ClusterEngine. Each probe row is then
 * compared, with ListCalcDiffEx against Threshold, only to rows that share enough trigrams.
 * Per-column behaviour comes from the ColumnOptions and NormalizeOptions arrays, which callers
 * fill through SetColumnOption and the normalize setters before a run; Reset restores the
 * defaults. Progress goes either to a ProgressForm or to the ProgressChange event, and Cancel
 * makes a running search return null.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Data;

namespace VALSANO.FuzzyDupesNet
{
    /// <summary>
    /// Options and per-run state (Fields, the two search lists, the counters, bCancel,
    /// OldPercentDone) live in instance fields and are overwritten by each run, so all operations
    /// on one instance share them.
    /// </summary>
    public class FuzzyDupes
    {
        /// <summary>
        /// Caps both the number of configurable columns and the byte trigram threshold bTr. Setters
        /// ignore indexes of 255 and above, and a table with more columns than this would index
        /// past the option arrays in the search loops.
        /// </summary>
        private const int maxOptions = 255;
        /// <summary>
        /// Indexed by the column position of the base table. ImportColumnIndex maps that position
        /// to a column of the second table in FuzzyMatch and FuzzyMerge, and -1 means the second
        /// table supplies nothing for it.
        /// </summary>
        private ColumnOption[] ColumnOptions = new ColumnOption[maxOptions];
        /// <summary>
        /// Per-column normalization settings, passed to StringNormalize.Normalize. The search loops
        /// apply them only to columns whose weight lies between 0 and 1 inclusive.
        /// </summary>
        private NormalizeOption[] NormalizeOptions = new NormalizeOption[maxOptions];
        /// <summary>
        /// Comparison fields for the current probe: Value1 holds the probe's value and Value2 the
        /// candidate's. ListCompareInit empties it once per probe, and ListSetCompare or
        /// ListSetCompareAtIndex swaps Value2 for each candidate.
        /// </summary>
        private FieldCollection Fields = new FieldCollection();

        /// <summary>
        /// When set (its initial value), ListAddField and ListSetCompare apply standard
        /// normalization. The index-based variants never normalize, because the search loops pass
        /// values already normalized with the column's own options.
        /// </summary>
        private bool bNormalizeOnList = true;

        /// <summary>
        /// Cleared only by License when the key matches; while it is set, IsDemo shows the about
        /// box at the start of each operation.
        /// </summary>
        private bool bDemo = true;
        private string pLicenseHolder = "";
        /// <summary>
        /// Statistics shown on the progress form. Each search zeroes both at its start;
        /// DeepMatchCount grows by one for every fuzzy field scored with simil.
        /// </summary>
        private long NormalizeCount;
        private long DeepMatchCount;

        /// <summary>
        /// Set by Cancel or copied from the progress form's cancel flag, and checked after each
        /// processed row. Every operation clears it at its start, so a Cancel issued before a run
        /// begins has no effect on that run.
        /// </summary>
        private bool bCancel;

        /// <summary>
        /// Ascending column indexes whose options have bDupeSearch (or, for ClusterColumns,
        /// bCluster) set, rebuilt by InitSearchLists. ListCalcDiffEx walks DupeSearchColumns, so
        /// the lists must be built before any comparison.
        /// </summary>
        private IntArray DupeSearchColumns;
        private IntArray ClusterColumns;

        /// <summary>
        /// Backing delegate for ProgressChange; the search methods invoke it directly and only when
        /// no progress form is shown.
        /// </summary>
        private ProgressChangeEventHandler ProgressChangeEvent;

        public event ProgressChangeEventHandler ProgressChange
        {
            add
            {
                ProgressChangeEvent += value;
            }
            remove
            {
                ProgressChangeEvent -= value;
            }
        }

        /// <summary>
        /// Receives a whole percentage from 0 to 100. A search reports two phases, indexing and
        /// comparing, and each phase runs from 0 up to 100.
        /// </summary>
        public delegate void ProgressChangeEventHandler(int PercentDone);

        /// <summary>
        /// Last percentage sent through ProgressChange, so the event fires only when the integer
        /// value changes. Example: with 1000 rows it fires about every 10 rows. Each operation
        /// resets it to 0 at its start.
        /// </summary>
        private int OldPercentDone = -1;

        /// <summary>
        /// Calls Reset, so every column starts unclustered and unsearched, with weight 1, no import
        /// mapping and standard normalization.
        /// </summary>
        public FuzzyDupes()
        {
            Reset();
        }

        /// <summary>
        /// Scores two strings with the same similarity function that ListCalcDiff uses for fuzzy
        /// fields, without normalizing them first.
        /// </summary>
        public double Simil(string S1, string S2)
        {
            return simil.g_simil(S1, S2);
        }

        /// <summary>
        /// Applies only the standard normalization, whatever the per-column options say, and counts
        /// the call in NormalizeCount.
        /// </summary>
        public string Normalize(string S)
        {
            NormalizeCount += 1;
            return StringNormalize.StandardNormalize(S);
        }

        /// <summary>
        /// Scans the first maxK column options in ascending order, so each list is sorted and holds
        /// every qualifying index once; a column may sit in both lists. maxK is the table's column
        /// count, which must not exceed maxOptions.
        /// </summary>
        private void InitSearchLists(int maxK)
        {
            int i;

            DupeSearchColumns = new IntArray(maxK);
            for (i = 0; i < maxK; i++)
            {
                if (ColumnOptions[i].bDupeSearch)
                {
                    DupeSearchColumns.Add(i);
                }
            }

            ClusterColumns = new IntArray(maxK);
            for (i = 0; i < maxK; i++)
            {
                if (ColumnOptions[i].bCluster)
                {
                    ClusterColumns.Add(i);
                }
            }
        }



        /// <summary>
        /// The search loops call this once per probe row, just before loading that row's values
        /// with ListAddFieldAtIndex.
        /// </summary>
        public void ListCompareInit()
        {
            Fields.Clear();
        }



        /// <summary>
        /// Adds a field keyed by name, with the probe value in Value1 and an empty Value2 until
        /// ListSetCompare fills it. Weight selects the comparison: above 1 the values must be
        /// equal, below 0 they must differ, and from 0 to 1 inclusive they are scored fuzzily.
        /// </summary>
        public void ListAddField(string FieldName, string Value, double Weight, bool CompareNull)
        {
            if (bNormalizeOnList)
            {
                Fields.Add(FieldName, Normalize(Value), "", Weight, CompareNull);
            }
            else
            {
                Fields.Add(FieldName, Value, "", Weight, CompareNull);
            }
        }

        /// <summary>
        /// Places the field at a column position, so that ListCalcDiffEx can find it through the
        /// same index held in DupeSearchColumns. The value is stored exactly as given.
        /// </summary>
        public void ListAddFieldAtIndex(int index, string Value, double Weight, bool CompareNull)
        {
            Fields.AddAt(index, Value, "", Weight, CompareNull);
        }



        /// <summary>
        /// Field names that are not found are ignored silently, which leaves the earlier Value2 in
        /// place.
        /// </summary>
        public void ListSetCompare(string FieldName, string Value)
        {
            var FI = Fields.GetItem(FieldName);
            if (FI != null)
            {
                if (bNormalizeOnList)
                {
                    FI.Value2 = Normalize(Value);
                }
                else
                {
                    FI.Value2 = Value;
                }
            }
        }

        /// <summary>
        /// Replaces the candidate value of the field at that position. A field must already have
        /// been added there, because the result of GetItemAt is used without a null check.
        /// </summary>
        public void ListSetCompareAtIndex(int index, string Value)
        {
            Fields.GetItemAt(index).Value2 = Value;
        }



        /// <summary>
        /// Returns a weighted average over all fields. A field is skipped when either value is
        /// empty, unless CompareNull is set. An exact field (weight above 1) that differs, or a
        /// negative field whose values are equal, makes the whole call return 0. A passing exact or
        /// negative field adds 50 at weight 0.5, an effective score of 100, and a fuzzy field adds
        /// simil times its weight; weight exactly 1 counts as fuzzy. Example: one equal exact field
        /// plus a fuzzy field of weight 0.5 with simil 80 gives (50 + 40) / (0.5 + 0.5) = 90.
        /// </summary>
        public double ListCalcDiff()
        {
            // Counts contributing fields. If none contribute, for example all values are empty and
            // CompareNull is off, or only fuzzy fields of weight 0 do, the result is 0 rather than
            // a division by zero.
            int n = 0;
            double dw = 0.0;
            double dr = 0.0;

            int FieldCount = Fields.Count;
            for (int ii = 0; ii < FieldCount; ii++)
            {
                FieldItem FI = Fields.GetItemAt(ii);

                if (FI != null)
                {
                    if (FI.Weight > 1)
                    {
                        if (FI.CompareNull || (FI.Value1.Length > 0 && FI.Value2.Length > 0))
                        {
                            if (FI.Value1 == FI.Value2)
                            {
                                n += 1;
                                dw += 0.5;
                                dr += 50;
                            }
                            else
                            {
                                return 0;
                            }
                        }
                    }
                    else if (FI.Weight < 0)
                    {
                        if (FI.CompareNull || (FI.Value1.Length > 0 && FI.Value2.Length > 0))
                        {
                            if (FI.Value1 != FI.Value2)
                            {
                                n += 1;
                                dw += 0.5;
                                dr += 50;
                            }
                            else
                            {
                                return 0;
                            }
                        }
                    }
                    else
                    {
                        if (FI.CompareNull || (FI.Value1.Length > 0 && FI.Value2.Length > 0))
                        {
                            n += 1;
                            dw += FI.Weight;
                            dr += simil.g_simil(FI.Value1, FI.Value2) * FI.Weight;
                            DeepMatchCount += 1;
                        }
                    }
                }
            }
            if (n == 0 || dw == 0)
            {
                dr = 0;
            }
            else
            {
                dr /= dw;
            }
            return dr;
        }

        /// <summary>
        /// Scores the same way as ListCalcDiff but visits only the indexes in DupeSearchColumns, so
        /// fields added at other positions are ignored and InitSearchLists must run first. A null
        /// field at a listed index is skipped.
        /// </summary>
        private double ListCalcDiffEx()
        {
            int n = 0;
            double dw = 0.0;
            double dr = 0.0;

            foreach (int ii in DupeSearchColumns)
            {
                FieldItem FI = Fields.GetItemAt(ii);

                if (FI != null)
                {
                    if (FI.Weight > 1)
                    {
                        if (FI.CompareNull || (FI.Value1.Length > 0 && FI.Value2.Length > 0))
                        {
                            if (FI.Value1 == FI.Value2)
                            {
                                n += 1;
                                dw += 0.5;
                                dr += 50;
                            }
                            else
                            {
                                return 0;
                            }
                        }
                    }
                    else if (FI.Weight < 0)
                    {
                        if (FI.CompareNull || (FI.Value1.Length > 0 && FI.Value2.Length > 0))
                        {
                            if (FI.Value1 != FI.Value2)
                            {
                                n += 1;
                                dw += 0.5;
                                dr += 50;
                            }
                            else
                            {
                                return 0;
                            }
                        }
                    }
                    else
                    {
                        if (FI.CompareNull || (FI.Value1.Length > 0 && FI.Value2.Length > 0))
                        {
                            n += 1;
                            dw += FI.Weight;
                            dr += simil.g_simil(FI.Value1, FI.Value2) * FI.Weight;
                            DeepMatchCount += 1;
                        }
                    }
                }
            }
            if (n == 0 || dw == 0)
            {
                dr = 0;
            }
            else
            {
                dr /= dw;
            }
            return dr;
        }

        private string NewGUID()
        {
            return Guid.NewGuid().ToString().ToUpper();
        }

        /// <summary>
        /// Only sets the flag. The running search notices it after its current row and returns
        /// null; a ProgressChange handler is one place it can be called from during a run.
        /// </summary>
        public void Cancel()
        {
            bCancel = true;
        }

        /// <summary>
        /// Restores defaults for all maxOptions slots: no clustering or search, CompareNull off,
        /// weight 1 (a fuzzy field), an empty name, no import column, standard normalization and no
        /// rules. Each rule list is cleared before it is dropped, so a list a caller passed to
        /// SetNormalizeOption is emptied too.
        /// </summary>
        public void Reset()
        {
            int i;
            for (i = 0; i < maxOptions; i++)
            {
                ColumnOptions[i].bCluster = false;
                ColumnOptions[i].bDupeSearch = false;
                ColumnOptions[i].bCompareNull = false;
                ColumnOptions[i].Weight = 1;
                ColumnOptions[i].ColumnName = "";
                ColumnOptions[i].ImportColumnIndex = -1;

                NormalizeOptions[i].bStandard = true;
                if (NormalizeOptions[i].Rules != null)
                {
                    NormalizeOptions[i].Rules.Clear();
                }
                NormalizeOptions[i].Rules = null;
            }
        }

        /// <summary>
        /// Indexes of maxOptions and above are ignored; a negative index throws from the array
        /// access.
        /// </summary>
        public void SetNormalizeOption(int ColumnIndex, bool StandardNormalization)
        {
            if (ColumnIndex >= maxOptions)
            {
                return;
            }
            NormalizeOptions[ColumnIndex].bStandard = StandardNormalization;
        }

        /// <summary>
        /// Keeps a reference to the caller's list rather than a copy, so AddNormalizeRule and Reset
        /// act on that same list.
        /// </summary>
        public void SetNormalizeOption(int ColumnIndex, bool StandardNormalization, NormalizeList NormalizationList)
        {
            if (ColumnIndex >= maxOptions)
            {
                return;
            }
            NormalizeOptions[ColumnIndex].bStandard = StandardNormalization;
            NormalizeOptions[ColumnIndex].Rules = NormalizationList;
        }

        /// <summary>
        /// Creates the rule list on first use, with an initial capacity of 10, and adds the pair to
        /// it. Out-of-range indexes are ignored, as in SetNormalizeOption.
        /// </summary>
        public void AddNormalizeRule(int ColumnIndex, string Search, string Replace)
        {
            if (ColumnIndex >= maxOptions)
            {
                return;
            }
            if (NormalizeOptions[ColumnIndex].Rules == null)
            {
                NormalizeOptions[ColumnIndex].Rules = new NormalizeList(10);
            }
            NormalizeOptions[ColumnIndex].Rules.Add(Search, Replace);
        }

        /// <summary>
        /// Leaves ImportColumnIndex at -1, so in FuzzyMatch and FuzzyMerge the second table gives
        /// this column no probe value.
        /// </summary>
        public void SetColumnOption(int ColumnIndex, bool Cluster, bool DupeSearch, double Weight, bool CompareNull, string ColumnName)
        {
            SetColumnOption(ColumnIndex, Cluster, DupeSearch, Weight, CompareNull, ColumnName, -1);
        }

        /// <summary>
        /// Overwrites every option of the column. Weight picks the comparison mode described at
        /// ListAddField and also decides normalization: only weights from 0 to 1 are normalized, so
        /// exact and negative fields compare raw text.
        /// </summary>
        public void SetColumnOption(int ColumnIndex, bool Cluster, bool DupeSearch, double Weight, bool CompareNull, string ColumnName, int ImportColumnIndex)
        {
            if (ColumnIndex >= maxOptions)
            {
                return;
            }
            ColumnOptions[ColumnIndex].bCluster = Cluster;
            ColumnOptions[ColumnIndex].bDupeSearch = DupeSearch;
            ColumnOptions[ColumnIndex].bCompareNull = CompareNull;
            ColumnOptions[ColumnIndex].Weight = Weight;
            ColumnOptions[ColumnIndex].ColumnName = ColumnName;
            ColumnOptions[ColumnIndex].ImportColumnIndex = ImportColumnIndex;
        }

        private string RTrimFloat(string S)
        {
            int i;
            int n = S.Length;
            if (n == 0)
            {
                return S;
            }
            for (i = n - 1; i > 0; i--)
            {
                if (S[i] != '0')
                {
                    if (S[i] != '.')
                    {
                        return S.Substring(0, i);
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Shows the about dialog without an owner form; it shows the licensed holder, which stays
        /// empty until License succeeds.
        /// </summary>
        public void AboutBox()
        {
            AboutBox(null);
        }

        /// <summary>
        /// Shown modally and disposed once it closes; a null ParentForm gives the dialog no owner.
        /// </summary>
        public void AboutBox(Form ParentForm)
        {
            AboutForm F = new AboutForm(pLicenseHolder);

            F.ShowDialog(ParentForm);
            F.Dispose();
        }

        /// <summary>
        /// Runs without the progress form; progress still reaches ProgressChange if a handler is
        /// attached.
        /// </summary>
        public DataTable DupeSearch(DataTable T, double Threshold, double ClusterThreshold, DupeReturnResults ReturnResults)
        {
            return DupeSearch(T, Threshold, ClusterThreshold, ReturnResults, false, null);
        }

        /// <summary>
        /// Adds the column and falls back to numbered names when the name is already taken.
        /// Example: if FuzzyDupesID and FuzzyDupesID1 both exist, the new column becomes
        /// FuzzyDupesID2. Either way the column is appended last, which callers rely on when they
        /// write it by index.
        /// </summary>
        private void SafeAddColumn(DataTable Table, string ColumnName, Type t)
        {
            try
            {
                Table.Columns.Add(ColumnName, t);
            }
            catch (DuplicateNameException)
            {
                var i = 0;
                var ok = false;
                do
                {
                    i += 1;
                    try
                    {
                        Table.Columns.Add(ColumnName + i.ToString(), t);
                        ok = true;
                    }
                    catch (DuplicateNameException)
                    {
                        // After suffix 100 is also taken, the DuplicateNameException is rethrown
                        // instead of trying further names.
                        if (i >= 100)
                        {
                            throw;
                        }
                    }
                } while (!ok && i < 100);
            }
        }
        /// <summary>
        /// Groups rows of T that match one another. Phase one normalizes every cluster or search
        /// column into WTable and indexes the cluster columns as trigrams. Phase two probes each
        /// row against every other row that shares enough trigrams and gives matching rows a common
        /// GUID. The result has T's schema plus a FuzzyDupesID string column, filled according to
        /// ReturnResults; it is null after a cancel and has no rows when T is empty.
        /// </summary>
        public DataTable DupeSearch(DataTable T, double Threshold, double ClusterThreshold, DupeReturnResults ReturnResults, bool ShowProgress, Form ParentForm)
        {

            // Shows the about box when no valid license was given. IsDemo returns true in both of
            // its branches, so the search then continues.
            if (!IsDemo(ParentForm))
            {
                return null;
            }

            ProgressForm P = null;
            bCancel = false;

            // Clone copies only the schema; result rows are added at the end.
            DataTable TR;
            TR = T.Clone();

            SafeAddColumn(TR, "FuzzyDupesID", Type.GetType("System.String"));

            int RowCount;
            int ColumnCount = T.Columns.Count;
            // The ID column appended by SafeAddColumn sits right after T's columns, at index
            // ColumnCount.
            int FIDColumn = ColumnCount;
            string SRow = "";

            var TRowCount = T.Rows.Count;
            // With no rows, the schema-only table is returned before any progress is reported.
            if (TRowCount == 0)
            {
                return TR;
            }

            // Statistics for the progress form. mK counts candidates that passed the trigram
            // filter for the current row and mcCluster is its largest value so far. bfd is their
            // running sum, msCluster their average per row, and iClustered counts rows whose probe
            // created or changed a group.
            var mcCluster = 0;
            var mK = 0;
            double msCluster = 0;
            var bf = 0;
            var bfd = 0;
            var iClustered = 0;

            OldPercentDone = 0;

            try
            {
                // Holds one normalized value per row and registered column, plus one ID object per
                // row; the loops below treat a null ID as "no group yet".
                var WTable = new NTable(T.Rows.Count);

                // Setup grams trigram forward index table
                int i;

                // Registers only columns used for clustering or search. T may have at most
                // maxOptions columns, because ColumnOptions is indexed by column position.
                for (i = 0; i < T.Columns.Count; i++)
                {
                    if (ColumnOptions[i].bCluster || ColumnOptions[i].bDupeSearch)
                    {
                        WTable.AddColumn(i, T.Columns[i].Caption, ColumnOptions[i].bCluster, ColumnOptions[i].bDupeSearch);
                    }
                }
                WTable.Init();

                // Create and trigram all data-record comparison fields
                NormalizeCount = 0L;
                DeepMatchCount = 0L;

                // Progress goes to the form when ShowProgress is set and otherwise to the event,
                // never to both.
                if (ShowProgress)
                {
                    P = new ProgressForm();
                    P.StartTimer();
                    P.Show(ParentForm);
                    P.Update();
                }
                else if (ProgressChangeEvent != null)
                {
                    ProgressChangeEvent.Invoke(0);
                }

                // Sized to the row count; its tribuf array gives one byte counter per row, which
                // the pinned loop in phase two relies on.
                var E = new ClusterEngine(TRowCount);

                int k = 0;

                for (RowCount = 0; RowCount < TRowCount; RowCount++)
                {
                    for (i = 0; i < ColumnCount; i++)
                    { //store Grams of column field...
                        if (ColumnOptions[i].bCluster || ColumnOptions[i].bDupeSearch)
                        {
                            // DBNull turns into an empty string through ToString, so a missing
                            // value counts as empty for the CompareNull rule.
                            SRow = T.Rows[RowCount][i].ToString();
                            // Normalize SRow for all columns with weights between 0 and 1
                            if (ColumnOptions[i].Weight >= 0 && ColumnOptions[i].Weight <= 1)
                            {
                                // NormalizeCount is passed by ref so the helper can add its own
                                // count to it.
                                SRow = StringNormalize.Normalize(SRow, NormalizeOptions[i].bStandard, NormalizeOptions[i].Rules, ref NormalizeCount);
                            }
                            if (ColumnOptions[i].bCluster)
                            {
                                // The column index is passed as a byte; it fits because options
                                // stop below index 255.
                                E.String2TriHash(SRow, RowCount, (byte)i);
                            }
                            WTable.SetItem(RowCount, i, SRow);
                        }
                    }

                    if (P != null)
                    {
                        P.NormalizeCount = NormalizeCount;
                        P.TrigramCount = E.TrigramCount;
                        P.UpdatePercentDone(RowCount, TRowCount);
                        // The form's cancel button is merged into bCancel, so either route stops
                        // the loop.
                        bCancel = bCancel || P.bCancel;
                    }
                    else if (ProgressChangeEvent != null)
                    {
                        // Example: with 200 rows, row index 0 gives 0.5, which truncates to 0 and
                        // matches OldPercentDone, so nothing fires; row index 1 gives 1 and fires.
                        var NewPercentDone = (int)Math.Min((RowCount + 1) * 100.0 / TRowCount, 100.0);
                        if (NewPercentDone != OldPercentDone)
                        {
                            ProgressChangeEvent.Invoke(NewPercentDone);
                            OldPercentDone = NewPercentDone;
                        }
                    }
                    if (bCancel)
                    {
                        break;
                    }

                }
                if (!bCancel)
                {
                    if (P != null)
                    {
                        P.NormalizeCount = NormalizeCount;
                        P.TrigramCount = E.TrigramCount;
                        P.UpdatePercentDone(TRowCount, TRowCount, true);
                    }
                    else if (ProgressChangeEvent != null)
                    {
                        ProgressChangeEvent.Invoke(100);
                    }
                }

                // A cancelled run closes the form, or else sends 100 to event listeners, and
                // returns null; Canceled stays true afterwards.
                if (bCancel)
                {
                    if (P != null)
                    {
                        P.Close();
                        P.Dispose();
                        P = null;
                    }
                    else if (ProgressChangeEvent != null)
                    {
                        ProgressChangeEvent.Invoke(100);
                    }
                    return null;
                }

                bool bClustered;
                bool bFieldsSet;
                var iFound = 0;

                // Built after phase one and before the first ListCalcDiffEx call, which reads
                // DupeSearchColumns.
                InitSearchLists(ColumnCount);

                if (P != null)
                {
                    P.StartTimer();
                    P.Update();
                }
                else if (ProgressChangeEvent != null)
                {
                    ProgressChangeEvent.Invoke(0);
                }

                // Find duplicates
                for (RowCount = 0; RowCount < TRowCount; RowCount++)
                {
                    bClustered = false;
                    bFieldsSet = false;

                    // Clears the previous probe's counters before String2IDList adds this row's
                    // trigram hits to them.
                    E.ClearTribuf();
                    var iLen = 0;

                    foreach (int iIndex in ClusterColumns)
                    {
                        SRow = WTable.GetItem(RowCount, iIndex); // uses forward table
                        E.String2IDList(SRow, RowCount, (byte)iIndex);
                        // iLen totals the normalized lengths of the row's cluster values and is
                        // the base of the trigram threshold.
                        iLen += SRow.Length;
                    }
                    // Candidates must share at least iLen × ClusterThreshold trigram hits. The value
                    // is capped at 255 because tribuf holds bytes. Example: 40 characters at 0.25
                    // gives a threshold of 10.
                    var bTr = (byte)Math.Min((int)(iLen * ClusterThreshold), maxOptions);

                    mK = 0;
                    // If every cluster value of the row is empty, bTr would be 0 and every row
                    // would pass, so such a row starts no comparisons; it can still join a group
                    // when another row's probe matches it.
                    if (iLen > 0)
                    {
                        // Reads tribuf through a pinned pointer to avoid a bounds check per
                        // candidate. Cn stays below TRowCount, which is the size passed to the
                        // ClusterEngine.
                        unsafe
                        {
                            fixed (byte* pTr = E.tribuf)
                            {
                                int Cn;
                                for (Cn = 0; Cn < TRowCount; Cn++)
                                {
                                    if (pTr[Cn] >= bTr)
                                    {
                                        // Skips the probe row itself.
                                        if (Cn != RowCount)
                                        {
                                            // The probe's own values are loaded only when its
                                            // first candidate appears, so rows without candidates
                                            // cost no field setup.
                                            if (!bFieldsSet)
                                            { // Setup Comparefields
                                                ListCompareInit();
                                                foreach (int iIndex in DupeSearchColumns)
                                                {
                                                    SRow = WTable.GetItem(RowCount, iIndex);
                                                    ListAddFieldAtIndex(iIndex, SRow, ColumnOptions[iIndex].Weight, ColumnOptions[iIndex].bCompareNull);
                                                }
                                                bFieldsSet = true;
                                            }
                                            // Only Value2 changes per candidate; Value1 keeps the
                                            // probe's values for every candidate of this row.
                                            foreach (int iIndex in DupeSearchColumns)
                                            {
                                                SRow = WTable.GetItem(Cn, iIndex);
                                                ListSetCompareAtIndex(iIndex, SRow);
                                            }
                                            // Puts both rows under one GUID. If neither row has a
                                            // GUID, both get a new one; if only one has, the other
                                            // adopts it. If they carry different GUIDs, every row
                                            // holding the probe's GUID is rewritten to the
                                            // candidate's in one pass over all rows. Example: rows
                                            // 2 and 5 carry A and row 9 carries B; when probe 5
                                            // matches 9, rows 2 and 5 are relabelled B.
                                            if (ListCalcDiffEx() >= Threshold)
                                            {
                                                var o1 = WTable.GetIDItem(RowCount);
                                                var o2 = WTable.GetIDItem(Cn);
                                                Guid G1;
                                                Guid G2;
                                                if (o2 == null)
                                                {
                                                    if (o1 == null)
                                                    {
                                                        G1 = Guid.NewGuid();
                                                        WTable.SetIDItem(RowCount, G1);
                                                    }
                                                    else
                                                    {
                                                        G1 = (Guid)o1;
                                                    }
                                                    WTable.SetIDItem(Cn, G1);
                                                    iFound += 1;
                                                    bClustered = true;
                                                }
                                                else if (o1 == null)
                                                {
                                                    G1 = (Guid)o2;
                                                    WTable.SetIDItem(RowCount, G1);
                                                    iFound += 1;
                                                    bClustered = true;
                                                }
                                                else
                                                {
                                                    G1 = (Guid)o1;
                                                    G2 = (Guid)o2;
                                                    // Rows already in the same group add nothing to
                                                    // iFound and do not set bClustered.
                                                    if (G1 != G2)
                                                    {
                                                        for (bf = 0; bf < TRowCount; bf++)
                                                        {
                                                            o1 = WTable.GetIDItem(bf);
                                                            if (o1 != null)
                                                            {
                                                                if ((Guid)o1 == G1)
                                                                {
                                                                    WTable.SetIDItem(bf, G2);
                                                                }
                                                            }
                                                        }
                                                        iFound += 1;
                                                        bClustered = true;
                                                    }
                                                }
                                            }
                                            // mK counts every candidate compared, whether or not
                                            // it matched.
                                            mK += 1;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    if (mK > mcCluster)
                    {
                        mcCluster = mK;
                    }
                    bfd += mK;
                    // Average candidates per processed row so far; the divisor is the number of
                    // rows done, not the size of T.
                    msCluster = (bfd * 1.0) / (RowCount + 1);

                    if (bClustered)
                    {
                        iClustered += 1;
                    }

                    if (P != null)
                    {
                        P.NormalizeCount = NormalizeCount;
                        P.DupeCount = iClustered;
                        P.FoundCount = iFound;
                        P.DeepMatchCount = DeepMatchCount;
                        P.ClusterCurrent = mK;
                        P.ClusterMax = mcCluster;
                        P.ClusterAverage = msCluster;
                        P.TrigramChecked = E.TrigramChecked;
                        P.UpdatePercentDone(RowCount, TRowCount);
                        bCancel = bCancel || P.bCancel;
                    }
                    else if (ProgressChangeEvent != null)
                    {
                        var NewPercentDone = (int)Math.Min((RowCount + 1) * 100.0 / TRowCount, 100.0);
                        if (NewPercentDone != OldPercentDone)
                        {
                            ProgressChangeEvent.Invoke(NewPercentDone);
                            OldPercentDone = NewPercentDone;
                        }
                    }
                    if (bCancel)
                    {
                        break;
                    }
                }
                if (!bCancel)
                {
                    if (P != null)
                    {
                        P.NormalizeCount = NormalizeCount;
                        P.DupeCount = iClustered;
                        P.FoundCount = iFound;
                        P.DeepMatchCount = DeepMatchCount;
                        P.ClusterCurrent = mK;
                        P.ClusterMax = mcCluster;
                        P.ClusterAverage = msCluster;
                        P.TrigramChecked = E.TrigramChecked;
                        P.UpdatePercentDone(TRowCount, TRowCount, true);
                    }
                    else if (ProgressChangeEvent != null)
                    {
                        ProgressChangeEvent.Invoke(100);
                    }
                }

                if (bCancel)
                {
                    if (P != null)
                    {
                        P.Close();
                        P.Dispose();
                        P = null;
                    }
                    else if (ProgressChangeEvent != null)
                    {
                        ProgressChangeEvent.Invoke(100);
                    }
                    return null;
                }

                // Drops the trigram index so the forced collection can reclaim it before the
                // result rows are built.
                E = null;

                GC.Collect();

                // Returns every row of T in its original order. A row in no group gets a fresh
                // GUID of its own, so every row carries an ID and an ID seen only once marks a
                // unique record.
                if (ReturnResults == DupeReturnResults.DRR_ALL)
                {

                    for (i = 0; i < TRowCount; i++)
                    {
                        TR.Rows.Add(T.Rows[i].ItemArray);
                        if (WTable.GetIDItem(i) != null)
                        {
                            TR.Rows[TR.Rows.Count - 1][FIDColumn] = WTable.GetIDItem(i).ToString().ToUpper();
                        }
                        else
                        {
                            TR.Rows[TR.Rows.Count - 1][FIDColumn] = Guid.NewGuid().ToString().ToUpper();
                        }
                    }

                }
                else
                {
                    // Other modes bucket row indexes by their group ID and return only groups with
                    // more than one row, group by group in the order of LLH.Keys, which keeps the
                    // rows of one group together.
                    var LLH = new LLHash(TRowCount, 1);
                    for (i = 0; i < TRowCount; i++)
                    {
                        if (WTable.GetIDItem(i) != null)
                        {
                            LLH.Add(WTable.GetIDItem(i).ToString(), i);
                        }
                    }

                    foreach (string s in LLH.Keys)
                    {
                        var Len = LLH[s].Count;
                        if (Len > 1)
                        {
                            for (k = 0; k < Len; k++)
                            {
                                var RIndex = LLH[s][k];
                                TR.Rows.Add(T.Rows[RIndex].ItemArray);
                                // The stored GUID is written in uppercase, as in the DRR_ALL
                                // branch.
                                TR.Rows[TR.Rows.Count - 1][FIDColumn] = WTable.GetIDItem(RIndex).ToString().ToUpper();
                            }
                        }
                    }
                }

                // The form is closed and set to null here so the finally block does not close it
                // again.
                if (P != null)
                {
                    P.Close();
                    P.Dispose();
                    P = null;
                }
                GC.Collect();
                return TR;
            }
            finally
            {
                // Runs on every exit, exceptions included; an error from Close is swallowed so
                // that Dispose still runs.
                if (P != null)
                {
                    try
                    {
                        P.Close();
                    }
                    catch
                    {
                    }
                    P.Dispose();
                }
            }
        }

        /// <summary>
        /// True after a run stopped by Cancel or by the progress form, until the next run clears
        /// it.
        /// </summary>
        public bool Canceled
        {
            get
            {
                return bCancel;
            }
        }

        /// <summary>
        /// Reduces a table that carries a group ID column at FIDColumnIndex by handing it to
        /// DistinctDataTable. DO_KEEP_LAST selects a descending sort on SortColumnIndex and any
        /// other order an ascending one. DER_DELETED calls DeleteDupes, and any other result mode
        /// calls CleanDupes.
        /// </summary>
        public DataTable DeleteDupes(DataTable T, int FIDColumnIndex, int SortColumnIndex, int MaxColumn, DeleteOrders DeleteOrder, DeleteReturnResults ReturnResults)
        {

            if (!IsDemo(null))
            {
                return null;
            }

            DataTable TR = null;

            SortOrders SO;
            if (DeleteOrder == DeleteOrders.DO_KEEP_LAST)
            {
                SO = SortOrders.Descending;
            }
            else
            {
                SO = SortOrders.Ascending;
            }

            // A MaxColumn of 0 or out of range means all columns, so it becomes the column
            // count.
            if (MaxColumn == 0 || MaxColumn > T.Columns.Count)
            {
                MaxColumn = T.Columns.Count;
            }

            if (ReturnResults == DeleteReturnResults.DER_DELETED)
            {
                TR = DistinctDataTable.DeleteDupes(T, FIDColumnIndex, SortColumnIndex, SO, MaxColumn);
            }
            else
            {
                TR = DistinctDataTable.CleanDupes(T, FIDColumnIndex, SortColumnIndex, SO, MaxColumn);
            }

            return TR;
        }

        /// <summary>
        /// Runs without the progress form; progress still reaches ProgressChange if a handler is
        /// attached.
        /// </summary>
        public DataTable FuzzyMatch(DataTable T, DataTable TMatch, double Threshold, double ClusterThreshold, MatchReturnResults ReturnResults)
        {
            return FuzzyMatch(T, TMatch, Threshold, ClusterThreshold, ReturnResults, false, null);
        }

        /// <summary>
        /// Marks rows of T that match any row of TMatch. T is normalized and trigram-indexed as in
        /// DupeSearch. Each TMatch row is read through the ImportColumnIndex mappings, normalized
        /// with the options of the T column it maps to, and compared against the T rows that pass
        /// the trigram filter. The result holds the rows of T chosen by ReturnResults plus an Int32
        /// FuzzyMatchID column: 0 for no match, otherwise the 1-based number of the first TMatch
        /// row that matched.
        /// </summary>
        public DataTable FuzzyMatch(DataTable T, DataTable TMatch, double Threshold, double ClusterThreshold, MatchReturnResults ReturnResults, bool ShowProgress, Form ParentForm)
        {

            if (!IsDemo(ParentForm))
            {
                return null;
            }

            bCancel = false;

            ProgressForm P = null;

            int i;
            int ColumnCount = T.Columns.Count;

            int RowCount;
            int TRowCount = T.Rows.Count;
            int TMatchRowCount = TMatch.Rows.Count;
            string SRow = "";

            var TR = T.Clone();

            // new column for return matchids
            SafeAddColumn(TR, "FuzzyMatchID", Type.GetType("System.Int32"));
            SetColumnOption(T.Columns.Count + 1, false, false, 0, false, "FuzzyMatchID");

            var mcCluster = 0;
            var mK = 0;
            double msCluster = 0;
            var bfd = 0;
            var iClustered = 0;

            OldPercentDone = 0;

            try
            {
                // Sized to T only; TMatch rows are never stored and serve only as probes.
                var WTable = new NTable(T.Rows.Count);

                // Setup grams trigram forward index table
                for (i = 0; i < T.Columns.Count; i++)
                {
                    if (ColumnOptions[i].bCluster || ColumnOptions[i].bDupeSearch)
                    {
                        WTable.AddColumn(i, T.Columns[i].Caption, ColumnOptions[i].bCluster, ColumnOptions[i].bDupeSearch);
                    }
                }
                WTable.Init();

                // Create and trigram all data-record comparison fields
                NormalizeCount = 0L;
                DeepMatchCount = 0L;

                if (ShowProgress)
                {
                    P = new ProgressForm();
                    P.Text = Properties.Resources.DlgTitleMatch;
                    P.StartTimer();
                    P.Show(ParentForm);
                    P.Update();
                }
                else if (ProgressChangeEvent != null)
                {
                    ProgressChangeEvent.Invoke(0);
                }

                var E = new ClusterEngine(TRowCount);

                for (RowCount = 0; RowCount < TRowCount; RowCount++)
                {
                    for (i = 0; i < ColumnCount; i++)
                    { //store Grams of column field...
                        if (ColumnOptions[i].bCluster || ColumnOptions[i].bDupeSearch)
                        {
                            SRow = T.Rows[RowCount][i].ToString();
                            // Normalize SRow for all columns with weights between 0 and 1
                            if (ColumnOptions[i].Weight >= 0 && ColumnOptions[i].Weight <= 1)
                            {
                                SRow = StringNormalize.Normalize(SRow, NormalizeOptions[i].bStandard, NormalizeOptions[i].Rules, ref NormalizeCount);
                            }
                            if (ColumnOptions[i].bCluster)
                            {
                                E.String2TriHash(SRow, RowCount, (byte)i);
                            }
                            WTable.SetItem(RowCount, i, SRow);

                        }

                    }
                    // Every T row starts with match ID 0, meaning unmatched, so Convert.ToInt32
                    // later always reads a number.
                    WTable.SetIDItem(RowCount, 0); // MatchIDColumn = 0

                    if (P != null)
                    {
                        P.NormalizeCount = NormalizeCount;
                        P.TrigramCount = E.TrigramCount;
                        P.UpdatePercentDone(RowCount, TRowCount);
                        bCancel = bCancel || P.bCancel;
                    }
                    else if (ProgressChangeEvent != null)
                    {
                        var NewPercentDone = (int)Math.Min((RowCount + 1) * 100.0 / TRowCount, 100.0);
                        if (NewPercentDone != OldPercentDone)
                        {
                            ProgressChangeEvent.Invoke(NewPercentDone);
                            OldPercentDone = NewPercentDone;
                        }
                    }
                    if (bCancel)
                    {
                        break;
                    }

                }
                if (!bCancel)
                {
                    if (P != null)
                    {
                        P.NormalizeCount = NormalizeCount;
                        P.TrigramCount = E.TrigramCount;
                        P.UpdatePercentDone(TRowCount, TRowCount, true);
                    }
                    else if (ProgressChangeEvent != null)
                    {
                        ProgressChangeEvent.Invoke(100);
                    }
                }

                InitSearchLists(ColumnCount);

                bool bClustered;
                bool bFieldsSet;

                var iFound = 0;

                for (RowCount = 0; RowCount < TMatchRowCount; RowCount++)
                {
                    bClustered = false;
                    bFieldsSet = false;
                    E.ClearTribuf();
                    int iLen = 0;

                    // Cluster columns without an import mapping give the probe no trigrams and add
                    // nothing to iLen.
                    for (i = 0; i < ColumnCount; i++)
                    {
                        // if Cluster setup,  store Grams of column field...
                        if (ColumnOptions[i].bCluster && ColumnOptions[i].ImportColumnIndex >= 0)
                        {
                            SRow = TMatch.Rows[RowCount][ColumnOptions[i].ImportColumnIndex].ToString();
                            // Normalize SRow for all columns with weights between 0 and 1
                            if (ColumnOptions[i].Weight >= 0 && ColumnOptions[i].Weight <= 1)
                            {
                                SRow = StringNormalize.Normalize(SRow, NormalizeOptions[i].bStandard, NormalizeOptions[i].Rules, ref NormalizeCount);
                            }
                            // -1 is passed as the row index because the probe is not a row of T.
                            E.String2IDList(SRow, -1, (byte)i);
                            iLen += SRow.Length;
                        }
                    }
                    // Here the double is capped before the byte cast, while DupeSearch truncates
                    // first; for non-negative values both give the same byte. Example: 30
                    // characters at 0.5 give a threshold of 15.
                    var bTr = (byte)Math.Min(iLen * ClusterThreshold, maxOptions);

                    mK = 0;
                    if (iLen > 0)
                    {
                        // Every T row is a possible candidate; no self-exclusion is needed because
                        // the probe comes from the other table.
                        for (var Cn = 0; Cn < TRowCount; Cn++)
                        {
                            if (E.tribuf[Cn] >= bTr)
                            {
                                if (!bFieldsSet)
                                { // Setup Comparefields
                                    ListCompareInit();
                                    // Only search columns with an import mapping get a probe
                                    // value, normalized with the same options the T column
                                    // received in phase one, so both sides are compared in the
                                    // same form.
                                    for (i = 0; i <= ColumnCount; i++)
                                    {
                                        if (ColumnOptions[i].bDupeSearch && ColumnOptions[i].ImportColumnIndex >= 0)
                                        {
                                            SRow = TMatch.Rows[RowCount][ColumnOptions[i].ImportColumnIndex].ToString();
                                            // Normalize SRow for all columns with weights between 0 and 1
                                            if (ColumnOptions[i].Weight >= 0 && ColumnOptions[i].Weight <= 1)
                                            {
                                                SRow = StringNormalize.Normalize(SRow, NormalizeOptions[i].bStandard, NormalizeOptions[i].Rules, ref NormalizeCount);
                                            }
                                            ListAddFieldAtIndex(i, SRow, ColumnOptions[i].Weight, ColumnOptions[i].bCompareNull);
                                        }
                                    }
                                    bFieldsSet = true;
                                }
                                // Candidate values come from WTable and were already normalized in
                                // phase one.
                                for (i = 0; i <= ColumnCount; i++)
                                {
                                    if (ColumnOptions[i].bDupeSearch)
                                    {
                                        SRow = WTable.GetItem(Cn, i);
                                        ListSetCompareAtIndex(i, SRow);

                                    }
                                }
                                if (ListCalcDiffEx() >= Threshold)
                                {
                                    bClustered = true;
                                    iFound += 1;

                                    // A T row keeps the first probe that matched it; later matches
                                    // still count in iFound but leave the ID alone. Example: if
                                    // TMatch rows 3 and 7 (0-based) both match T row 10, its ID
                                    // becomes 4.
                                    int Mi = Convert.ToInt32(WTable.GetIDItem(Cn));

                                    if (Mi == 0)
                                    {
                                        Mi = RowCount + 1;
                                        WTable.SetIDItem(Cn, Mi);
                                    }
                                }

                                // Counts every candidate compared, matched or not.
                                mK += 1;
                            }
                        }
                    }
                    if (mK > mcCluster)
                    {
                        mcCluster = mK;
                    }
                    bfd += mK;
                    msCluster = (bfd * 1.0) / (RowCount + 1);

                    if (bClustered)
                    {
                        iClustered += 1;
                    }
                    if (P != null)
                    {
                        P.NormalizeCount = NormalizeCount;
                        P.DupeCount = iClustered;
                        P.FoundCount = iFound;
                        P.DeepMatchCount = DeepMatchCount;
                        P.ClusterCurrent = mK;
                        P.ClusterMax = mcCluster;
                        P.ClusterAverage = msCluster;
                        P.TrigramChecked = E.TrigramChecked;
                        P.UpdatePercentDone(RowCount, TMatchRowCount);
                        bCancel = bCancel || P.bCancel;
                    }
                    else if (ProgressChangeEvent != null)
                    {
                        var NewPercentDone = (int)Math.Min((RowCount + 1) * 100.0 / TMatchRowCount, 100.0);
                        if (NewPercentDone != OldPercentDone)
                        {
                            ProgressChangeEvent.Invoke(NewPercentDone);
                            OldPercentDone = NewPercentDone;
                        }
                    }
                    if (bCancel)
                    {
                        break;
                    }
                }
                if (!bCancel)
                {
                    if (P != null)
                    {
                        P.NormalizeCount = NormalizeCount;
                        P.DupeCount = iClustered;
                        P.FoundCount = iFound;
                        P.DeepMatchCount = DeepMatchCount;
                        P.ClusterCurrent = mK;
                        P.ClusterMax = mcCluster;
                        P.ClusterAverage = msCluster;
                        P.TrigramChecked = E.TrigramChecked;
                        P.UpdatePercentDone(TMatchRowCount, TMatchRowCount, true);
                    }
                    else if (ProgressChangeEvent != null)
                    {
                        ProgressChangeEvent.Invoke(100);
                    }
                }

                if (bCancel)
                {
                    if (P != null)
                    {
                        P.Close();
                        P.Dispose();
                        P = null;
                    }
                    else if (ProgressChangeEvent != null)
                    {
                        ProgressChangeEvent.Invoke(100);
                    }
                    return null;
                }

                E = null;

                GC.Collect();

                // ReturnResults picks the rows: MAR_ALL takes every T row, MAR_NEGATIVE the rows
                // with ID 0, and MAR_POSITIVE the rows with a nonzero ID. The rows keep T's order.
                var bC = false;
                for (i = 0; i < TRowCount; i++)
                {
                    int LMi = Convert.ToInt32(WTable.GetIDItem(i));

                    switch (ReturnResults)
                    {
                        case MatchReturnResults.MAR_ALL:
                            bC = true;
                            break;
                        case MatchReturnResults.MAR_NEGATIVE:
                            bC = LMi == 0;
                            break;
                        case MatchReturnResults.MAR_POSITIVE:
                            bC = LMi != 0;
                            break;
                    }
                    if (bC)
                    {
                        var TRow = TR.NewRow();
                        // Copies T's values column by column into the wider result row.
                        for (var c = 0; c < ColumnCount; c++) {
                            TRow[c] = T.Rows[i][c];
                        }
                        // The match ID goes into the last column, the one SafeAddColumn appended.
                        TRow[TRow.Table.Columns.Count - 1] = WTable.GetIDItem(i);
                        TR.Rows.Add(TRow);
                    }
                }

                if (P != null)
                {
                    P.Close();
                    P.Dispose();
                    P = null;
                }
                GC.Collect();
                return TR;
            }
            finally
            {
                if (P != null)
                {
                    try
                    {
                        P.Close();
                    }
                    catch
                    {
                    }
                    P.Dispose();
                }
            }
        }

        public DataTable FuzzyMerge(DataTable T, DataTable TMerge, double Threshold, double ClusterThreshold, MergeReturnResults ReturnResults)
        {
            return FuzzyMerge(T, TMerge, Threshold, ClusterThreshold, ReturnResults, false, null);
        }

        /// <summary>
        /// Merges TMerge into T. WTable holds T's rows first and appends import rows as they are
        /// accepted; each import row is probed against everything stored so far, so it can match
        /// both base rows and earlier import rows. Every stored row carries a MergeIDItem with a
        /// group GUID and a SourceID, which is -1 for T rows and the TMerge row index otherwise.
        /// ReturnResults decides whether matched import rows are kept and how the output is laid
        /// out.
        /// </summary>
        public DataTable FuzzyMerge(DataTable T, DataTable TMerge, double Threshold, double ClusterThreshold, MergeReturnResults ReturnResults, bool ShowProgress, Form ParentForm)
        {

            if (!IsDemo(ParentForm))
            {
                return null;
            }

            bCancel = false;

            ProgressForm P = null;

            DataTable TR = null;

            int i;
            int ColumnCount = T.Columns.Count;
            int FIDColumn = ColumnCount;
            // Result layout: T's columns, then the ID or source column at ColumnCount, then
            // FuzzyMergeSource at ColumnCount + 1 in the modes that add both columns.
            int LastDupeColumn = ColumnCount + 1;

            int RowCount;
            int TRowCount = T.Rows.Count;
            int TMergeRowCount = TMerge.Rows.Count;
            // Upper bound on stored rows: every T row plus every import row, in case none is
            // rejected.
            int MaxCompareCount = TRowCount + TMergeRowCount;
            MergeIDItem MI;
            string SRow = "";

            // new column for return matchids
            SetColumnOption(T.Columns.Count + 1, false, false, 0, false, "FuzzyMatchID");

            var mcCluster = 0;
            var mK = 0;
            double msCluster = 0;

            var iFound = 0;
            var mfd = 0;
            var iClustered = 0;

            OldPercentDone = 0;

            try
            {
                var WTable = new NTable(MaxCompareCount);

                // Setup grams trigram forward index table
                for (i = 0; i < T.Columns.Count; i++)
                {
                    if (ColumnOptions[i].bCluster || ColumnOptions[i].bDupeSearch)
                    {
                        WTable.AddColumn(i, T.Columns[i].Caption, ColumnOptions[i].bCluster, ColumnOptions[i].bDupeSearch);
                    }
                }
                WTable.Init();

                // Create and trigram all data-record comparison fields
                NormalizeCount = 0L;
                DeepMatchCount = 0L;

                if (ShowProgress)
                {
                    P = new ProgressForm();
                    P.Text = Properties.Resources.DlgTitleMerge;
                    P.StartTimer();
                    P.Show(ParentForm);
                    P.Update();
                }
                else if (ProgressChangeEvent != null)
                {
                    ProgressChangeEvent.Invoke(0);
                }

                // Sized to the same bound as WTable so that appended import rows can be indexed
                // too.
                var E = new ClusterEngine(TRowCount + TMergeRowCount);

                int k = 0;

                int j;
                for (j = 0; j < TRowCount; j++)
                {
                    for (i = 0; i < ColumnCount; i++)
                    { //store Grams of column field...
                        if (ColumnOptions[i].bCluster || ColumnOptions[i].bDupeSearch)
                        {
                            SRow = T.Rows[j][i].ToString();
                            // Normalize SRow for all columns with weights between 0 and 1
                            if (ColumnOptions[i].Weight >= 0 && ColumnOptions[i].Weight <= 1)
                            {
                                SRow = StringNormalize.Normalize(SRow, NormalizeOptions[i].bStandard, NormalizeOptions[i].Rules, ref NormalizeCount);
                            }
                            if (ColumnOptions[i].bCluster)
                            {
                                E.String2TriHash(SRow, j, (byte)i);
                            }
                            WTable.SetItem(j, i, SRow);
                        }

                    }
                    // Each T row starts in a group of its own, with source -1.
                    WTable.SetIDItem(j, new MergeIDItem(Guid.NewGuid(), -1));

                    if (P != null)
                    {
                        P.NormalizeCount = NormalizeCount;
                        P.TrigramCount = E.TrigramCount;
                        P.UpdatePercentDone(j, TRowCount);
                        bCancel = bCancel || P.bCancel;
                    }
                    else if (ProgressChangeEvent != null)
                    {
                        var NewPercentDone = (int)Math.Min((j + 1) * 100.0 / TRowCount, 100.0);
                        if (NewPercentDone != OldPercentDone)
                        {
                            ProgressChangeEvent.Invoke(NewPercentDone);
                            OldPercentDone = NewPercentDone;
                        }
                    }
                    if (bCancel)
                    {
                        break;
                    }
                }
                if (!bCancel)
                {
                    if (P != null)
                    {
                        P.NormalizeCount = NormalizeCount;
                        P.TrigramCount = E.TrigramCount;
                        P.UpdatePercentDone(TRowCount, TRowCount, true);
                    }
                    else if (ProgressChangeEvent != null)
                    {
                        ProgressChangeEvent.Invoke(100);
                    }
                }

                InitSearchLists(ColumnCount);

                // Index of the last stored row; it grows as import rows are appended.
                int iRecordCount = TRowCount - 1;

                for (int iRCount = 0; iRCount < TMergeRowCount; iRCount++)
                {
                    // One fresh GUID per import row, shared by every row that this row matches.
                    var CurrentDupeID = Guid.NewGuid();
                    bool bClustered = false;
                    bool bFieldsSet = false;
                    E.ClearTribuf();
                    int iLen = 0;

                    for (i = 0; i < ColumnCount; i++)
                    {
                        // if Cluster setup,  store Grams of column field...
                        if (ColumnOptions[i].bCluster && ColumnOptions[i].ImportColumnIndex >= 0)
                        {
                            SRow = TMerge.Rows[iRCount][ColumnOptions[i].ImportColumnIndex].ToString();
                            // Normalize SRow for all columns with weights between 0 and 1
                            if (ColumnOptions[i].Weight >= 0 && ColumnOptions[i].Weight <= 1)
                            {
                                SRow = StringNormalize.Normalize(SRow, NormalizeOptions[i].bStandard, NormalizeOptions[i].Rules, ref NormalizeCount);
                            }
                            E.String2IDList(SRow, -1, (byte)i);
                            iLen += SRow.Length;

                        }

                    }
                    var bTr = (byte)Math.Min(iLen * ClusterThreshold, maxOptions);

                    mK = 0;
                    if (iLen > 0)
                    {
                        // Candidates run up to the last stored row, so import rows appended
                        // earlier in this loop are searched as well.
                        for (var Cn = 0; Cn <= iRecordCount; Cn++)
                        {
                            if (E.tribuf[Cn] >= bTr)
                            {
                                if (!bFieldsSet)
                                { // Setup Comparefields
                                    ListCompareInit();
                                    for (i = 0; i <= ColumnCount; i++)
                                    {
                                        if (ColumnOptions[i].bDupeSearch && ColumnOptions[i].ImportColumnIndex >= 0)
                                        {
                                            SRow = TMerge.Rows[iRCount][ColumnOptions[i].ImportColumnIndex].ToString();
                                            // Normalize SRow for all columns with weights between 0 and 1
                                            if (ColumnOptions[i].Weight >= 0 && ColumnOptions[i].Weight <= 1)
                                            {
                                                SRow = StringNormalize.Normalize(SRow, NormalizeOptions[i].bStandard, NormalizeOptions[i].Rules, ref NormalizeCount);
                                            }
                                            ListAddFieldAtIndex(i, SRow, ColumnOptions[i].Weight, ColumnOptions[i].bCompareNull);
                                        }
                                    }
                                    bFieldsSet = true;
                                }
                                for (i = 0; i <= ColumnCount; i++)
                                {
                                    if (ColumnOptions[i].bDupeSearch)
                                    {
                                        SRow = WTable.GetItem(Cn, i);
                                        ListSetCompareAtIndex(i, SRow);

                                    }
                                }

                                if (ListCalcDiffEx() >= Threshold)
                                {
                                    bClustered = true;
                                    // In summarized and clean-merged modes, the first match only
                                    // marks the import row as a duplicate; no IDs change and the
                                    // scan of candidates stops.
                                    if (ReturnResults == MergeReturnResults.MRR_SUMMARIZED || ReturnResults == MergeReturnResults.MRR_CLEANMERGED)
                                    {
                                        bClustered = true;
                                        iFound += 1;
                                        break; // for summary only return first match
                                    }


                                    // In the other modes, each matching stored row is moved to the
                                    // probe's GUID. Only that row changes; other rows that shared
                                    // its old GUID keep the old one.
                                    MI = (MergeIDItem)WTable.GetIDItem(Cn);
                                    if (MI == null)
                                    {
                                        MI = new MergeIDItem();
                                    }
                                    // Rows already in this probe's group are left as they are and
                                    // not counted again.
                                    if (MI.FuzzyDupesID == Guid.Empty)
                                    {
                                        MI.FuzzyDupesID = CurrentDupeID;
                                        WTable.SetIDItem(Cn, MI);
                                        bClustered = true;
                                        iFound += 1;
                                    }
                                    else if (MI.FuzzyDupesID != CurrentDupeID)
                                    {
                                        MI.FuzzyDupesID = CurrentDupeID;
                                        WTable.SetIDItem(Cn, MI);
                                        bClustered = true;
                                        iFound += 1;
                                    }
                                }

                                mK += 1;
                            }
                        }
                    }
                    if (mK > mcCluster)
                    {
                        mcCluster = mK;
                    }
                    mfd += mK;
                    msCluster = (mfd * 1.0) / (iRCount + 1);

                    if (bClustered)
                    {
                        iClustered += 1;
                    }

                    // An import row is stored when it matched nothing, and in ALL and DUPES modes
                    // always, so SUMMARIZED, CLEANMERGED and IMPORT drop matched import rows. The
                    // non-short-circuit | gives the same result as ||.
                    if (!bClustered | ReturnResults == MergeReturnResults.MRR_ALL | ReturnResults == MergeReturnResults.MRR_DUPES)
                    {
                        iRecordCount += 1;

                        for (int c = 0; c < ColumnCount; c++)
                        {
                            if (ColumnOptions[c].ImportColumnIndex >= 0)
                            {
                                // Only mapped cluster or search columns are written into the new
                                // stored row.
                                if (ColumnOptions[c].bCluster || ColumnOptions[c].bDupeSearch)
                                {
                                    SRow = TMerge.Rows[iRCount][ColumnOptions[c].ImportColumnIndex].ToString();
                                    // Normalize SRow for all columns with weights between 0 and 1
                                    if (ColumnOptions[c].Weight >= 0 && ColumnOptions[c].Weight <= 1)
                                    {
                                        SRow = StringNormalize.Normalize(SRow, NormalizeOptions[c].bStandard, NormalizeOptions[c].Rules, ref NormalizeCount);
                                    }
                                    if (ColumnOptions[c].bCluster)
                                    {
                                        // Indexed under its new row number, so later import rows
                                        // can match it.
                                        E.String2TriHash(SRow, iRecordCount, (byte)c);
                                    }
                                    WTable.SetItem(iRecordCount, c, SRow);
                                }
                            }
                        }

                        MI = (MergeIDItem)WTable.GetIDItem(iRecordCount);
                        if (MI == null)
                        {
                            MI = new MergeIDItem();
                        }
                        // A matched row joins the probe's group, and an unmatched one starts a
                        // group of its own.
                        if (bClustered)
                        {
                            MI.FuzzyDupesID = CurrentDupeID;
                        }
                        else
                        {
                            MI.FuzzyDupesID = Guid.NewGuid();
                        }
                        // SourceID records the TMerge row, so the output can copy its original
                        // values rather than the normalized ones.
                        MI.SourceID = iRCount;
                        WTable.SetIDItem(iRecordCount, MI);
                    }

                    if (P != null)
                    {
                        P.NormalizeCount = NormalizeCount;
                        P.DupeCount = iClustered;
                        P.FoundCount = iFound;
                        P.DeepMatchCount = DeepMatchCount;
                        P.ClusterCurrent = mK;
                        P.ClusterMax = mcCluster;
                        P.ClusterAverage = msCluster;
                        P.TrigramChecked = E.TrigramChecked;
                        P.UpdatePercentDone(iRCount, TMergeRowCount);
                        bCancel = bCancel || P.bCancel;
                    }
                    else if (ProgressChangeEvent != null)
                    {
                        var NewPercentDone = (int)Math.Min((iRCount + 1) * 100.0 / TMergeRowCount, 100.0);
                        if (NewPercentDone != OldPercentDone)
                        {
                            ProgressChangeEvent.Invoke(NewPercentDone);
                            OldPercentDone = NewPercentDone;
                        }
                    }
                    if (bCancel)
                    {
                        break;
                    }
                }
                if (!bCancel)
                {
                    if (P != null)
                    {
                        P.NormalizeCount = NormalizeCount;
                        P.DupeCount = iClustered;
                        P.FoundCount = iFound;
                        P.DeepMatchCount = DeepMatchCount;
                        P.ClusterCurrent = mK;
                        P.ClusterMax = mcCluster;
                        P.ClusterAverage = msCluster;
                        P.TrigramChecked = E.TrigramChecked;
                        P.UpdatePercentDone(TMergeRowCount, TMergeRowCount, true);
                    }
                    else if (ProgressChangeEvent != null)
                    {
                        ProgressChangeEvent.Invoke(100);
                    }
                }

                if (bCancel)
                {
                    if (P != null)
                    {
                        P.Close();
                        P.Dispose();
                        P = null;
                    }
                    else if (ProgressChangeEvent != null)
                    {
                        ProgressChangeEvent.Invoke(100);
                    }
                    return null;
                }

                E = null;

                GC.Collect();

                DataRow TRow = null;

                int RIndex;
                string SDupeID = "";
                switch (ReturnResults)
                {

                    // Returns only the stored import rows, from index TRowCount on. Their columns
                    // are copied through the import mapping and the TMerge row index goes to
                    // FuzzyMergeSource; unmapped columns keep the column default.
                    case MergeReturnResults.MRR_IMPORT:
                        TR = T.Clone();
                        // new column for return dupeids
                        SafeAddColumn(TR, "FuzzyMergeSource", Type.GetType("System.Int32"));
                        for (RowCount = TRowCount; RowCount <= iRecordCount; RowCount++)
                        {
                            MI = (MergeIDItem)WTable.GetIDItem(RowCount);
                            if (MI == null)
                            {
                                throw new System.Exception("MI == null");
                            }
                            RIndex = MI.SourceID;

                            if (RIndex >= 0)
                            {
                                TRow = TR.NewRow();
                                for (i = 0; i < ColumnCount; i++)
                                {
                                    if (ColumnOptions[i].ImportColumnIndex >= 0)
                                    {
                                        TRow[i] = TMerge.Rows[RIndex][ColumnOptions[i].ImportColumnIndex];
                                    }
                                }

                                TRow[FIDColumn] = RIndex;

                                TR.Rows.Add(TRow);
                            }
                        }
                        break;

                    // Returns every stored row in storage order. T rows are copied as they are
                    // with source 0, then import rows through the mapping with source 1, each with
                    // its group GUID in uppercase. In summarized and clean-merged modes, the
                    // stored import rows are only those that matched nothing.
                    case MergeReturnResults.MRR_ALL:
                    case MergeReturnResults.MRR_CLEANMERGED:
                    case MergeReturnResults.MRR_SUMMARIZED:
                        TR = T.Clone();
                        // new column for return dupeids
                        SafeAddColumn(TR, "FuzzyDupesID", Type.GetType("System.String"));
                        SafeAddColumn(TR, "FuzzyMergeSource", Type.GetType("System.Int32"));

                        for (RowCount = 0; RowCount <= iRecordCount; RowCount++)
                        {
                            MI = (MergeIDItem)WTable.GetIDItem(RowCount);
                            if (MI == null)
                            {
                                throw new System.Exception("MI == null");
                            }
                            RIndex = MI.SourceID;
                            TRow = TR.NewRow();
                            if (RIndex < 0)
                            {
                                for (i = 0; i < ColumnCount; i++)
                                {
                                    TRow[i] = T.Rows[RowCount][i];
                                }
                                TRow[LastDupeColumn] = 0;
                            }
                            else
                            {
                                for (i = 0; i < ColumnCount; i++)
                                {
                                    if (ColumnOptions[i].ImportColumnIndex >= 0)
                                    {
                                        TRow[i] = TMerge.Rows[RIndex][ColumnOptions[i].ImportColumnIndex];
                                    }
                                }

                                TRow[LastDupeColumn] = 1;
                            }

                            TRow[FIDColumn] = MI.FuzzyDupesID.ToString().ToUpper();

                            TR.Rows.Add(TRow);
                        }

                        break;

                    // Groups the stored rows by GUID and returns only groups of two or more, so
                    // base rows that no import row matched are left out.
                    case MergeReturnResults.MRR_DUPES:
                        var LLH = new LLHash(iRecordCount + 1, 1);

                        TR = T.Clone();
                        // new column for return dupeids
                        SafeAddColumn(TR, "FuzzyDupesID", Type.GetType("System.String"));
                        SafeAddColumn(TR, "FuzzyMergeSource", Type.GetType("System.Int32"));

                        for (i = 0; i <= iRecordCount; i++)
                        {
                            MI = (MergeIDItem)WTable.GetIDItem(i);
                            if (MI == null)
                            {
                                throw new System.Exception("MI == null");
                            }
                            SDupeID = MI.FuzzyDupesID.ToString().ToUpper();
                            if (SDupeID != "")
                            {
                                LLH.Add(SDupeID, i);
                            }
                        }

                        foreach (string s in LLH.Keys)
                        { // use Keys arraylist for pseudo sort
                            var Len = LLH[s].Count;
                            if (Len > 1)
                            {
                                for (k = 0; k < Len; k++)
                                {
                                    RowCount = LLH[s][k];
                                    MI = (MergeIDItem)WTable.GetIDItem(RowCount);
                                    if (MI == null)
                                    {
                                        throw new System.Exception("MI == null");
                                    }
                                    RIndex = MI.SourceID;

                                    TRow = TR.NewRow();

                                    if (RIndex < 0)
                                    {
                                        for (i = 0; i < ColumnCount; i++)
                                        {
                                            TRow[i] = T.Rows[RowCount][i];
                                        }
                                        TRow[LastDupeColumn] = 0;
                                    }
                                    else
                                    {
                                        for (i = 0; i < ColumnCount; i++)
                                        {
                                            if (ColumnOptions[i].ImportColumnIndex >= 0)
                                            {
                                                TRow[i] = TMerge.Rows[RIndex][ColumnOptions[i].ImportColumnIndex];
                                            }
                                        }

                                        TRow[LastDupeColumn] = 1;
                                    }

                                    TRow[FIDColumn] = MI.FuzzyDupesID.ToString().ToUpper();

                                    TR.Rows.Add(TRow);
                                }
                            }
                        }
                        break;

                }

                if (P != null)
                {
                    P.Close();
                    P.Dispose();
                    P = null;
                }
                GC.Collect();
                return TR;
            }
            finally
            {
                if (P != null)
                {
                    try
                    {
                        P.Close();
                    }
                    catch
                    {
                    }
                    P.Dispose();
                }
            }
        }

        /// <summary>
        /// Filters T by whether its value in MatchColumnIndex also appears in that column of
        /// TMatch. TMatch keys must be distinct, or an exception carrying ErrNotDistinct is thrown;
        /// empty and DBNull keys are skipped because their text is empty. Lookup compares the boxed
        /// values, so both columns need the same data type: a boxed Int32 does not equal a boxed
        /// Int64 of the same value.
        /// </summary>
        public DataTable ExactMatch(DataTable T, DataTable TMatch, int MatchColumnIndex, ExactMatchReturnResults ReturnResult)
        {

            if (!IsDemo(null))
            {
                return null;
            }

            bCancel = false;

            int MatchColumnCount = TMatch.Columns.Count;

            int RowCount;
            int TRowCount = T.Rows.Count;
            int TMatchRowCount = TMatch.Rows.Count;

            var TR = T.Clone();

            // Used only as a set; each key is stored with a null value.
            var Keys = new Hashtable(MatchColumnCount);

            // Setup compare table forward index table
            object V = null;
            for (RowCount = 0; RowCount < TMatchRowCount; RowCount++)
            {

                V = TMatch.Rows[RowCount][MatchColumnIndex];
                if ((V != null) && V.ToString().Length > 0)
                {

                    if (Keys.ContainsKey(V))
                    {
                        throw new Exception(Properties.Resources.ErrNotDistinct);
                    }
                    Keys.Add(V, null);
                }
            }

            var Ok = false;
            for (var Rn = 0; Rn < TRowCount; Rn++)
            {

                switch (ReturnResult)
                {
                    case ExactMatchReturnResults.MAR_NEGATIVE:
                        Ok = !Keys.ContainsKey(T.Rows[Rn][MatchColumnIndex]);
                        break;
                    case ExactMatchReturnResults.MAR_POSITIVE:
                        Ok = Keys.ContainsKey(T.Rows[Rn][MatchColumnIndex]);
                        break;
                }

                if (Ok)
                {
                    // Matching rows are added to TR through their value arrays, in T's order.
                    TR.Rows.Add(T.Rows[Rn].ItemArray);
                }
            }

            return TR;
        }

        /// <summary>
        /// Derives the expected key from the holder name. Two hashes with different seeds are each
        /// written as 8 uppercase hex digits, joined, and split by dashes into four groups of four.
        /// A matching key stores the holder for the about box and clears bDemo; a wrong key changes
        /// nothing and raises no error.
        /// </summary>
        public void License(string LicenseHolder, string LicenseKey)
        {
            string S = "";
            var h1 = CHashFunction.hash(LicenseHolder, LicenseHolder.Length, 23);
            var h2 = CHashFunction.hash(LicenseHolder, LicenseHolder.Length, 127);
            var s1 = string.Format("{0:x}", h1).ToUpper();
            while ((s1.Length < 8))
            {
                s1 = "0" + s1;
            }
            var s2 = string.Format("{0:x}", h2).ToUpper();
            while ((s2.Length < 8))
            {
                s2 = "0" + s2;
            }
            S = s1 + s2;
            // After the first insert the string has 17 characters, so positions 9 and 14 fall
            // after each following group of four, giving XXXX-XXXX-XXXX-XXXX.
            S = S.Insert(4, "-");
            S = S.Insert(9, "-");
            S = S.Insert(14, "-");
            if ((S == LicenseKey))
            {
                pLicenseHolder = LicenseHolder;
                bDemo = false;
            }
        }

        /// <summary>
        /// Shows the about box while unlicensed, with ParentForm as its owner; both branches return
        /// true, so callers go on with their operation.
        /// </summary>
        private bool IsDemo(Form ParentForm)
        {
            if (bDemo)
            {
                AboutBox(ParentForm);
                return true;
            }
            return true;
        }
    }
}
