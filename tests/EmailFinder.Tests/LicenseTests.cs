/*
 * Tests LicenseManager's key check and licence file, and the messages that LicenseDialog shows.
 * The static constructor points the application data folder at a new temporary folder before any
 * test runs, so licenseFile is the file that GetSavedKey reads and Deactivate deletes. The dialog
 * tests walk the control tree with AllControls, find buttons and labels by their text, click with
 * PerformClick and compare each message's colour.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EmailFinderApp;
using Xunit;

namespace EmailFinder.Tests
{
    public class LicenseTests
    {
        // Under Mono the application data folder follows XDG_CONFIG_HOME: nobody's own licence file
        // is touched.
        private static string appData = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private static string licenseFile = Path.Combine(appData, "SeldarenTechnology", "email_finder_license.json");

        static LicenseTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
        }

        /// <summary>
        /// Walks depth first, yielding each child and then all of its descendants; the parent
        /// itself is not yielded.
        /// </summary>
        private static IEnumerable<Control> AllControls(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in AllControls(child))
                    yield return grandChild;
            }
        }

        private static void Click(Form dialog, string buttonText)
        {
            // Contains is ordinal and case-sensitive, so "Activate" does not match the Deactivate
            // button; First throws when no button matches.
            AllControls(dialog).OfType<Button>().First(b => b.Text.Contains(buttonText)).PerformClick();
        }

        private static Label Message(Form dialog, string start)
        {
            // Single fails the test when no label starts with the text, or when more than one
            // does.
            return AllControls(dialog).OfType<Label>().Single(l => l.Text.StartsWith(start));
        }

        [Fact]
        public void VerifyKeyHMACRefusesWrongPartCountPrefixAndSignature()
        {
            // These are refused in order: an empty key, three groups, five groups, a different
            // second group, and the right form with a signature that does not match.
            Assert.False(LicenseManager.VerifyKeyHMAC(""));
            Assert.False(LicenseManager.VerifyKeyHMAC("SELDAREN-EMAIL-12345678"));
            Assert.False(LicenseManager.VerifyKeyHMAC("SELDAREN-EMAIL-12345678-ABCDEF12-00"));
            Assert.False(LicenseManager.VerifyKeyHMAC("SELDAREN-OTHER-12345678-ABCDEF12"));
            Assert.False(LicenseManager.VerifyKeyHMAC("SELDAREN-EMAIL-12345678-ABCDEF12"));

            string message;
            // A refused key writes no licence file.
            Assert.False(LicenseManager.ActivateKey("SELDAREN-EMAIL-12345678-ABCDEF12", out message));
            Assert.StartsWith("Invalid license key", message);
            Assert.False(File.Exists(licenseFile));
        }

        [Fact]
        public void SavedKeyIsReadBackAndDeactivateRemovesIt()
        {
            // Starts from no file, since the tests share the folder; GetSavedKey then returns an
            // empty string.
            LicenseManager.Deactivate();
            Assert.Equal("", LicenseManager.GetSavedKey());

            // The saved key is read back trimmed, yet a key whose signature fails does not license
            // the program.
            File.WriteAllText(licenseFile, "{\"license_key\": \" SELDAREN-EMAIL-12345678-ABCDEF12 \",\"tier\":\"PRO\"}");
            Assert.Equal("SELDAREN-EMAIL-12345678-ABCDEF12", LicenseManager.GetSavedKey());
            Assert.False(LicenseManager.IsLicensed());

            LicenseManager.Deactivate();
            Assert.False(File.Exists(licenseFile));
            Assert.Equal("", LicenseManager.GetSavedKey());
        }

        [Fact]
        public void DialogShowsTrialRefusesABadKeyAndDeactivates()
        {
            using (LicenseDialog dialog = new LicenseDialog())
            {
                dialog.Show();
                // The dialog opens in trial mode.
                Assert.Equal(Color.FromArgb(234, 179, 8), Message(dialog, "⚠️ Trial Mode — Capped at 20 pages & 25 emails per search").ForeColor);

                AllControls(dialog).OfType<TextBox>().Single().Text = "SELDAREN-EMAIL-12345678-ABCDEF12";
                Click(dialog, "Activate");
                // A refused key shows the error line and leaves the trial line in place.
                Assert.Equal(Color.FromArgb(239, 68, 68), Message(dialog, "❌ Invalid license key").ForeColor);
                Message(dialog, "⚠️ Trial Mode");

                // A file is written so that Deactivate has one to delete; Deactivate then also
                // clears the key box.
                File.WriteAllText(licenseFile, "{\"license_key\":\"SELDAREN-EMAIL-12345678-ABCDEF12\"}");
                Click(dialog, "Deactivate");
                Assert.Equal(Color.FromArgb(234, 179, 8), Message(dialog, "License deactivated. Reverted to trial mode.").ForeColor);
                Assert.False(File.Exists(licenseFile));
                Assert.Equal("", AllControls(dialog).OfType<TextBox>().Single().Text);
            }
        }

        [Fact]
        public void BuySaysWhenNoBrowserOpensThePayPalLink()
        {
            // Mono opens no browser here: Buy shows its message box, which the timer reads and closes.
            List<string> shown = new List<string>();
            using (LicenseDialog dialog = new LicenseDialog())
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 })
            {
                // Clicking Buy blocks in the message box's modal loop, and this timer still ticks
                // there. It collects the private string fields of every other open form, which
                // hold the box's text, and closes that form so that Click returns.
                timer.Tick += (s, e) =>
                {
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f != dialog).ToList())
                    {
                        shown.AddRange(box.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Select(f => f.GetValue(box)).OfType<string>());
                        box.Close();
                    }
                };
                timer.Start();
                dialog.Show();
                Click(dialog, "Buy PRO License");
            }
            Assert.Contains(shown, text => text.StartsWith("Could not open browser: "));
        }
    }
}
