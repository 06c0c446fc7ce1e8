/*
 * Tests string normalization, normalize rule lists built from saved and reloaded rule sets with
 * format inheritance, and the keys from the SoundEx, Metaphone and DoubleMetaphone variants.
 * Expected outputs are fixed strings. The rule tests write a dataset to a temporary file, load it
 * into a new NormalizationRules and query rule lists and flags by format ID.
 */
using System.IO;
using System.Linq;
using VALSANO.FuzzyDupesNet;
using Xunit;

namespace FuzzyDupesNet.Tests
{
    public class TextTests
    {
        [Fact]
        public void Normalize_standard_and_with_a_list()
        {
            // Standard normalization uppercases, folds umlauts to plain letters and turns the
            // hyphen into a space.
            Assert.Equal("MULLER LUDENSCHEID", new FuzzyDupes().Normalize("Müller-Lüdenscheid"));
            Assert.Equal("MULLER LUDENSCHEID", StringNormalize.StandardNormalize("Müller-Lüdenscheid"));
            var NL = new NormalizeList(2);
            NL.Add("STR.", "STRASSE");
            // The input is trimmed and "&" becomes "U.". The list rule runs after uppercasing, so
            // its find text "STR." has to be uppercase to match.
            Assert.Equal("HAUPTSTRASSE 5 U. CO", StringNormalize.Normalize(" Hauptstr. 5 & Co ", true, NL));
        }

        [Fact]
        public void Normalize_rules()
        {
            // Digraphs and accents fold alike, ß expands, + joins like &.
            Assert.Equal(StringNormalize.StandardNormalize("Märker"), StringNormalize.StandardNormalize("maerker"));
            Assert.Equal("STRASSE", StringNormalize.StandardNormalize("Straße"));
            Assert.Equal("A U. B", StringNormalize.StandardNormalize("a + b"));
            Assert.Equal("HAY YOR", StringNormalize.StandardNormalize("Haÿ Þór"));
            Assert.Equal("SMITH JONES", StringNormalize.Normalize("Smith - Jones", true, null));
            // Rules run in list order on the previous rule's output.
            var NL = new NormalizeList(2);
            NL.Add("a", "b");
            NL.Add("b", "c");
            // "ab" becomes "bb" after the first rule and "cc" after the second.
            Assert.Equal("cc", StringNormalize.Normalize("ab", false, NL));
            // Each call that normalizes counts once; an empty list without standard does not.
            long n = 0;
            StringNormalize.Normalize("x", true, null, ref n);
            StringNormalize.Normalize("x", false, NL, ref n);
            StringNormalize.Normalize("x", false, new NormalizeList(1), ref n);
            StringNormalize.Normalize("x", false, null, ref n);
            // Only the standard call and the call with a non-empty list add to the counter; the
            // empty list and the null list without standard leave it unchanged.
            Assert.Equal(2, n);
        }

        static void Rule(NormalizationRules NR, string id, string format, string find, string replace)
        {
            // Values go in column order ID, format, find, replace, matching the Rules table that
            // CreateDataset builds.
            NR.DS.Tables["Rules"].Rows.Add(id, format, find, replace);
        }

        [Fact]
        public void NormalizationRules_save_load_and_inherit()
        {
            var NR = new NormalizationRules();
            NR.CreateDataset();
            var Formats = NR.DS.Tables["Formats"];
            Formats.Rows.Add("A", "Base");
            var B = Formats.NewRow();
            B["ID"] = "B";
            B["Inherits1"] = "A";
            B["RequiresStandardConversion"] = false;
            // B inherits A and turns off standard conversion; A is added without a value for that
            // column.
            Formats.Rows.Add(B);
            Rule(NR, "1", "B", "b1", "x");
            // A null replace comes back as an empty string after the round trip, as the expected
            // "a1=" shows.
            Rule(NR, "2", "A", "a1", null);
            Rule(NR, "3", "B", "b2", "y");

            string file = Path.GetTempFileName();
            try
            {
                NR.SafeFormats(file);
                var Loaded = new NormalizationRules();
                Loaded.LoadFormats(file);

                // Inherited formats come first; a format named twice adds its rules twice.
                Assert.Equal(new[] { "a1=", "b1=x", "b2=y" }, Loaded.GetNormalizeList("B").Select(i => i.Find + "=" + i.Replace));
                // Asking for A and then B returns a1 twice, once for A and once through B's
                // inheritance, followed by B's own rules.
                Assert.Equal(new[] { "a1", "a1", "b1", "b2" }, Loaded.GetNormalizeList("A", "B").Select(i => i.Find));
                Assert.Empty(Loaded.GetNormalizeList("Z"));
                // A and B inherit each other: each adds its rules once.
                Loaded.DS.Tables["Formats"].Rows.Find("A")["Inherits1"] = "B";
                // With A and B inheriting each other, the lookup for A still ends: B's rules come
                // first as A's inherited format, then A's own rule.
                Assert.Equal(new[] { "b1", "b2", "a1" }, Loaded.GetNormalizeList("A").Select(i => i.Find));
                // A, which was added without the flag, reports true, B reports the false it was
                // given, and the unknown Z reports false.
                Assert.True(Loaded.GetRequiresStandard("A"));
                Assert.False(Loaded.GetRequiresStandard("B"));
                Assert.False(Loaded.GetRequiresStandard("Z"));
            }
            finally
            {
                File.Delete(file);
            }
        }

        static string Sdx(string S, Phonetic.SoundExTypes type)
        {
            // The last argument pads the key to the length; without it "Rob" gives "R1", as shown
            // below.
            return Phonetic.SoundEx(S, 4, type, false, true);
        }

        [Fact]
        public void SoundEx_keys_of_the_four_variants()
        {
            foreach (var t in new[] { Phonetic.SoundExTypes.Miracode, Phonetic.SoundExTypes.Simplified, Phonetic.SoundExTypes.KnuthEd2, Phonetic.SoundExTypes.SQLServer })
            {
                Assert.Equal("R163", Sdx("Robert", t));
                // Empty input gives an all-zero padded key in every variant.
                Assert.Equal("0000", Sdx("", t));
            }
        }

        [Fact]
        public void SoundEx_variants_differ_in_their_rules()
        {
            // Simplified and SQLServer compare with the previous letter, so H lets a repeat through.
            Assert.Equal("A261", Sdx("Ashcraft", Phonetic.SoundExTypes.Miracode));
            Assert.Equal("A261", Sdx("Ashcraft", Phonetic.SoundExTypes.KnuthEd2));
            Assert.Equal("A226", Sdx("Ashcraft", Phonetic.SoundExTypes.Simplified));
            Assert.Equal("A226", Sdx("Ashcraft", Phonetic.SoundExTypes.SQLServer));
            // Miracode codes the letter after H.
            Assert.Equal("A530", Sdx("Ahmed", Phonetic.SoundExTypes.Miracode));
            Assert.Equal("A530", Sdx("Ahmed", Phonetic.SoundExTypes.KnuthEd2));
            // SQLServer codes the second letter even when it repeats the first one's code...
            Assert.Equal("P123", Sdx("Pfister", Phonetic.SoundExTypes.SQLServer));
            Assert.Equal("P236", Sdx("Pfister", Phonetic.SoundExTypes.Simplified));
            Assert.Equal("L430", Sdx("Lloyd", Phonetic.SoundExTypes.SQLServer));
            Assert.Equal("L300", Sdx("Lloyd", Phonetic.SoundExTypes.KnuthEd2));
            // ...and stops at a character that is no letter or digit, unless the input is normalized.
            Assert.Equal("O000", Sdx("O'Brien", Phonetic.SoundExTypes.SQLServer));
            // Setting the normalize argument to true lets SQLServer code the whole name.
            Assert.Equal("O165", Phonetic.SoundEx("O'Brien", 4, Phonetic.SoundExTypes.SQLServer, true, true));
            Assert.Equal("R1", Phonetic.SoundEx("Rob", 4, Phonetic.SoundExTypes.Miracode, false, false));
        }

        [Fact]
        public void Metaphone_keys()
        {
            // The padding argument fills "Knights" out to four characters; without it, "Phillips"
            // and "Mandy" keep shorter keys.
            Assert.Equal("N230", Phonetic.Metaphone("Knights", 4, false, true, false));
            Assert.Equal("F41", Phonetic.Metaphone("Phillips", 4, false, false, false));
            Assert.Equal("M5", Phonetic.Metaphone("Mandy", 4, false, false, false));
            Assert.Equal("T512", Phonetic.Metaphone("Thompson", 4, false, false, false));
            // The length argument caps the key, so 4 cuts the Thompson key that 6 leaves one
            // character longer.
            Assert.Equal("T5125", Phonetic.Metaphone("Thompson", 6, false, false, false));
            // With the last argument set, the key stops at the hyphen and keeps only the first
            // letter's code.
            Assert.Equal("X", Phonetic.Metaphone("X-ray", 4, false, false, true));
            Assert.Equal("X6", Phonetic.Metaphone("X-ray", 4, false, false, false));
        }

        [Fact]
        public void DoubleMetaphone_primary_keys()
        {
            var words = new[] { "Smith", "Schmidt", "Thomas", "Knight", "Xavier", "Jose", "Caesar", "Gough", "Philip",
                "Accident", "Cabrillo", "Edge", "Gerber", "Hugh", "Island", "Artois", "Breaux", "Filipowicz", "Rogier", "Michael", "Wright", "Zhang" };
            var keys = new[] { "SM0", "XMT", "TMS", "NT", "SF", "HS", "SSR", "KF", "FLP",
                "AKST", "KPRL", "AJ", "KRPR", "H", "ALNT", "ART", "PR", "FLPT", "RJ", "MKL", "RT", "JNK" };
            Assert.Equal(keys, words.Select(w => Phonetic.DoubleMetaphone(w, 4, false, false)));
            // The padding argument fills the three-character Smith key to four.
            Assert.Equal("SM00", Phonetic.DoubleMetaphone("Smith", 4, true, true));
            // A length of 8 keeps all seven characters; without padding, the key is not filled
            // out.
            Assert.Equal("ALKSNTR", Phonetic.DoubleMetaphone("Alexander", 8, false, false));
            // Empty input with padding off gives an empty key.
            Assert.Equal("", Phonetic.DoubleMetaphone("", 4, false, false));
        }
    }
}
