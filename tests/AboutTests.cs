/*
 * Checks the About box the component shows, and that a licence key it does not accept leaves it in
 * demo mode. Both tests go through Demo.Run, whose timer records and closes each About box and
 * modal dialog, so the assertions read Demo.AboutBoxes and Demo.OtherDialogs after the call
 * returns.
 */
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using VALSANO.FuzzyDupesNet;
using Xunit;

namespace FuzzyDupesNet.Tests
{
    public class AboutTests
    {
        [Fact]
        public void AboutBox_shows_version_and_demo_and_opens_its_link()
        {
            bool demoShown = false;
            // OnAbout runs on the open About box before the timer closes it. The nested Run inside
            // it leaves that About box open, because busy is set, but closes the warning box that
            // the link click brings up, which then lands in OtherDialogs.
            Demo.OnAbout = f =>
            {
                demoShown = f.Controls.Find("grpDemo", true).Single().Visible && f.Height > 292;
                // Nothing on this machine opens an address, so a warning box comes instead.
                var link = (LinkLabel)f.Controls.Find("lblKSURL", true).Single();
                Demo.Run(() => typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) }));
            };
            // Counted first so that only the dialogs opened by this test are compared in the last
            // assertion.
            int dialogs = Demo.OtherDialogs.Count;
            Demo.Run(() => { new FuzzyDupes().AboutBox(); return 0; });
            var texts = Demo.AboutBoxes.Last();
            Assert.Equal("Version 6.4.0", texts["lblVersion"]);
            Assert.Equal("Demo Version", texts["lblLicense"]);
            Assert.Equal("https://www.example.com", texts["lblKSURL"]);
            Assert.True(demoShown);
            Assert.Equal(new[] { "FuzzyDupes.Net Component 6.4" }, Demo.OtherDialogs.Skip(dialogs));
        }

        [Fact]
        public void Wrong_licence_key_keeps_demo_mode()
        {
            var FD = new FuzzyDupes();
            FD.License("Test Holder", "0000-0000-0000-0000");
            var T = Demo.Table(new[] { "Key" }, new object[] { "a" });
            // Taken before the call so the assertion below sees exactly one new About box from
            // ExactMatch.
            int before = Demo.AboutBoxes.Count;
            Assert.NotNull(Demo.Run(() => FD.ExactMatch(T, T, 0, ExactMatchReturnResults.MAR_POSITIVE)));
            Assert.Equal(before + 1, Demo.AboutBoxes.Count);
            Assert.Equal("Demo Version", Demo.AboutBoxes.Last()["lblLicense"]);
        }
    }
}
