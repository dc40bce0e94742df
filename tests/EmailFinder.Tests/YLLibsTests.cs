/*
 * Tests YLLibs: RegistryKeyValue's default and stored values, Language's lookup order and the
 * shipped English file, and AppRegistration's start count, key checks, excluded keys file and key
 * maker. Tests in the assembly run one at a time, and each test gets its own registry subkey and
 * temporary folder. The static constructor moves Mono's registry store to a temporary folder
 * before any key is opened.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.Win32;
using Xunit;
using YLLibs;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EmailFinder.Tests
{
    public class YLLibsTests
    {
        static YLLibsTests()
        {
            // Mono keeps the registry in files under the home folder, which it reads once at start:
            // its store is pointed at a temporary folder before the first key is opened.
            typeof(Registry).Assembly.GetType("Microsoft.Win32.KeyHandler").GetField("user_store", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
        }

        /// <summary>
        /// xUnit makes one instance for each test, so every test gets a new subkey and folder and
        /// stored values do not carry over.
        /// </summary>
        private string subKey = "SOFTWARE\\EmailFinderTests\\" + Guid.NewGuid().ToString("N");
        private string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        [Fact]
        public void RegistryKeyValueReturnsTheDefaultUntilAValueIsStored()
        {
            RegistryKeyValue settings = new RegistryKeyValue(subKey);
            Assert.Equal("none", settings["Proxy", "none"]);

            settings["Proxy", ""] = "proxy.test:8080";
            // A fresh RegistryKeyValue reads the value back, because every access opens the key
            // anew.
            Assert.Equal("proxy.test:8080", new RegistryKeyValue(subKey)["Proxy", "none"]);
        }

        [Fact]
        public void LanguageReadsTheFileThenTheFallbackThenTheKey()
        {
            string english = Path.Combine(Global.ModulePath, "lang", "English.xml");
            string german = Path.Combine(folder, "German.xml");
            // The German file holds only AppName, so Registered comes from the English fallback
            // and an unknown key is returned as itself.
            File.WriteAllText(german, "<Language><Strings><AppName>E-Mail-Bagger</AppName></Strings></Language>");

            Language lang = new Language(german, english);
            Assert.Equal("E-Mail-Bagger", lang["AppName"]);
            Assert.Equal("Registered", lang["Registered"]);
            Assert.Equal("NoSuchKey", lang["NoSuchKey"]);

            // Every string that the program asks App.Lang for is in the shipped English file.
            XElement strings = XDocument.Load(english).Root.Element("Strings");
            foreach (string key in new string[] { "AppName", "ProductName", "ProductVersion", "LicensedTo", "TrialVersion", "Registered", "Unregistered", "ExpiredInfo", "VersionUpdateMessage", "TaskIsRunning", "RegInfoSaved", "RegInfoCleared" })
                Assert.NotNull(strings.Element(key));
            // A missing file loads as no root, so the lookup falls to the English file, whose
            // VersionUpdateMessage holds a {1} placeholder.
            Assert.Contains("{1}", new Language(Path.Combine(folder, "Missing.xml"), english)["VersionUpdateMessage"]);

            // With both files missing, every lookup returns its key.
            Assert.Equal("AppName", new Language(Path.Combine(folder, "Missing.xml"), Path.Combine(folder, "Missing.xml"))["AppName"]);
        }

        [Fact]
        public void RegistrationRefusesKeysItDidNotMakeForThisProductAndCountsStarts()
        {
            string excludedKeys = Path.Combine(folder, "excludedKeys.txt");
            AppRegistration registration = new AppRegistration(subKey, "Excavator", excludedKeys);
            // Each AppRegistration made on the same subkey counts one more start; StartTicks was
            // just set, so UsedDays is 0.
            Assert.Equal(1, registration.UsedTimes);
            Assert.Equal(2, new AppRegistration(subKey, "Excavator", excludedKeys).UsedTimes);
            Assert.Equal(0, registration.UsedDays);
            Assert.False(registration.IsRegistered);

            registration.RegName = "Tester";
            // This key is well formed, but its last group is not the check code for this product,
            // so KeyType is null.
            registration.RegKey = "ABCDE-FGHIJ-L0000-KLMNO";
            Assert.False(registration.IsRegistered);
            Assert.False(registration.IsLifetimeLicense);

            // A key made under another product code carries that product's check code, so it is
            // refused here. ActivateDays is therefore 0, and IsExpired is false because nothing is
            // registered.
            registration.RegKey = new AppRegistration(subKey + "Other", "OtherProduct", excludedKeys).GetRandomSerialNumber(false, 365);
            Assert.False(registration.IsRegistered);
            Assert.False(registration.IsExpired);
            Assert.Equal(0, registration.ActivateDays);
        }

        [Fact]
        public void ExcludedKeysFileListsKeysWithCaseAndSpacesIgnored()
        {
            string excludedKeys = Path.Combine(folder, "excludedKeys.txt");
            AppRegistration registration = new AppRegistration(subKey, "Excavator", excludedKeys);
            registration.RegKey = "ABCDE-FGHIJ-L0000-KLMNO";
            // There is no excluded keys file yet, so no key is excluded.
            Assert.False(registration.IsExcludedKey);

            // Lines are trimmed and compared ignoring case, so the second line matches; changing
            // one character ends the match.
            File.WriteAllText(excludedKeys, "ZZZZZ-ZZZZZ-L0000-ZZZZZ\n  abcde-fghij-l0000-klmno \n");
            Assert.True(registration.IsExcludedKey);
            registration.RegKey = "ABCDE-FGHIJ-L0000-KLMNP";
            Assert.False(registration.IsExcludedKey);
        }

        [Fact]
        public void KeyMakerMakesDistinctKeysThatCarryTheirType()
        {
            AppRegistration maker = new AppRegistration(subKey, "Excavator", Path.Combine(folder, "excludedKeys.txt"));
            HashSet<string> keys = new HashSet<string>();
            // Two hundred keys from one maker are all distinct.
            for (int i = 0; i < 200; i++)
                Assert.True(keys.Add(maker.GetRandomSerialNumber(false, 730)));

            // ToString("D4") writes 730 days as D0730, and a lifetime key carries L0000 whatever
            // days is passed.
            Assert.All(keys, key => Assert.Matches("^[A-Z0-9]{5}-[A-Z0-9]{5}-D0730-[A-Z0-9]{5}$", key));
            Assert.Matches("^[A-Z0-9]{5}-[A-Z0-9]{5}-L0000-[A-Z0-9]{5}$", maker.GetRandomSerialNumber(true, 0));
        }
    }
}
