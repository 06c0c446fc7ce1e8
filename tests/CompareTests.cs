using System;
using System.Linq;
using VALSANO.FuzzyDupesNet;
using Xunit;

namespace FuzzyDupesNet.Tests
{
    public class CompareTests
    {
        [Fact]
        public void Simil_scores_by_pattern_matching()
        {
            var FD = new FuzzyDupes();
            Assert.Equal(77, FD.Simil("WIKIMEDIA", "WIKIMANIA"));
            Assert.Equal(100, FD.Simil("abc", "abc"));
            Assert.Equal(0, FD.Simil("abc", "xyz"));
            // Matches left and right of the longest common part both count: "JOHN SMITH" / "JON SMITH".
            Assert.Equal(94, FD.Simil("JOHN SMITH", "JON SMITH"));
            Assert.Equal(100, FD.Simil("", ""));
            Assert.Equal(0, FD.Simil("", "abc"));
        }

        static double Diff(params Tuple<string, string, double, bool>[] fields)
        {
            var FD = new FuzzyDupes();
            FD.ListCompareInit();
            for (int i = 0; i < fields.Length; i++) FD.ListAddField("F" + i, fields[i].Item1, fields[i].Item3, fields[i].Item4);
            for (int i = 0; i < fields.Length; i++) FD.ListSetCompare("F" + i, fields[i].Item2);
            return FD.ListCalcDiff();
        }

        static Tuple<string, string, double, bool> F(string v1, string v2, double weight, bool compareNull = false)
        {
            return Tuple.Create(v1, v2, weight, compareNull);
        }

        [Fact]
        public void ListCalcDiff_weights_a_fuzzy_field_and_an_exact_one()
        {
            var FD = new FuzzyDupes();
            FD.ListCompareInit();
            FD.ListAddField("Name", "Miller", 1, false);
            FD.ListAddField("City", "Berlin", 2, false);
            FD.ListSetCompare("Name", "Muller");
            FD.ListSetCompare("City", "berlin");
            // Name scores 83; the equal exact field counts as 100 with weight 0.5.
            Assert.Equal((83 + 50) / 1.5, FD.ListCalcDiff(), 6);

            FD.ListSetCompare("City", "Bern");
            Assert.Equal(0, FD.ListCalcDiff());
        }

        [Fact]
        public void ListCalcDiff_weight_rules_and_CompareNull()
        {
            // Weight below 0: the values must differ.
            Assert.Equal(0, Diff(F("abc", "abc", 1), F("x", "x", -1)));
            Assert.Equal(100, Diff(F("abc", "abc", 1), F("x", "y", -1)));
            // Fuzzy scores are weighted: 100 with weight 1 and 0 with weight 0.25.
            Assert.Equal(80, Diff(F("abc", "abc", 1), F("abc", "xyz", 0.25)), 6);
            // An empty value counts only with CompareNull, for every rule.
            Assert.Equal(100, Diff(F("abc", "abc", 1), F("", "xyz", 1)));
            Assert.Equal(50, Diff(F("abc", "abc", 1), F("", "xyz", 1, true)), 6);
            Assert.Equal(100, Diff(F("abc", "abc", 1), F("", "xyz", 2)));
            Assert.Equal(0, Diff(F("abc", "abc", 1), F("", "xyz", 2, true)));
            Assert.Equal(100, Diff(F("", "", 1, true)));
            // Nothing to compare scores 0.
            Assert.Equal(0, Diff(F("", "", 1)));
            // Both sides are normalized, so spellings that normalize alike are equal.
            Assert.Equal(100, Diff(F("Müller", "MUELLER", 2)));
            // FieldCollection keeps the second value it is given, by name and by index.
            var FC = new FieldCollection();
            FC.Add("A", "abc", "abd", 1, false);
            FC.AddAt(2, "x", "y", 1, false);
            Assert.Equal(new[] { "abd", "", "y" }, FC.Select(f => f.Value2));
        }

        [Fact]
        public void KSFuzzyDuplicateList_adds_entries_in_order()
        {
            var L = new KSFuzzyDuplicateList();
            L.Add(7, true, "Smith");
            L.Add(7, false, "Smyth");
            Assert.Equal(2, L.Count);
            Assert.Equal(7, L[1].ID);
            Assert.True(L[0].IsSpurious);
            Assert.False(L[1].IsSpurious);
            Assert.Equal("Smyth", L[1].RecordSet);
        }

        [Fact]
        public void CHashFunction_hashes_a_prefix_and_sizes_tables()
        {
            Assert.Equal(1024u, CHashFunction.hashsize(10));
            Assert.Equal(0x3FFu, CHashFunction.hashmask(10));
            const string S = "The quick brown fox jumps";
            // Every length, through the 12-character blocks and every tail, hashes only its prefix.
            for (int n = 0; n <= S.Length; n++)
            {
                Assert.Equal(CHashFunction.hash(S.Substring(0, n), n, 23), CHashFunction.hash(S, n, 23));
            }
            Assert.NotEqual(CHashFunction.hash(S, S.Length, 23), CHashFunction.hash(S, S.Length, 127));
            Assert.NotEqual(CHashFunction.hash(S, 24, 23), CHashFunction.hash(S, 23, 23));
            Assert.NotEqual(CHashFunction.hash("abcdefghijklm", 13, 0), CHashFunction.hash("abcdefghijklX", 13, 0));
        }
    }
}
