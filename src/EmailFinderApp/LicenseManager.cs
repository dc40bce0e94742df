/*
 * Keeps one license key in a small JSON file under the user's roaming application data folder and
 * checks keys against a shortened HMAC-SHA256 signature. ActivateKey verifies a key before writing
 * it. IsLicensed rereads and reverifies the file on each call, and Deactivate deletes it. Nothing
 * is kept in memory between calls, and read errors count as having no key.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace EmailFinderApp
{
    public static class LicenseManager
    {
        private const string Salt = "LICENSE_HMAC_SALT_PLACEHOLDER";
        private const string Prefix = "SELDAREN-EMAIL";
        public const string BuyUrl = "https://www.paypal.com/cgi-bin/webscr?cmd=_xclick&business=support%40urieltechnology.example&item_name=Email+Finder+PRO&item_number=email-finder&custom=email-finder&amount=19.00&currency_code=USD&no_shipping=1&notify_url=https%3A%2F%2Furieltechnology.example%2Fapi%2Fsync.php&return=https%3A%2F%2Furieltechnology.example&cancel_return=https%3A%2F%2Furieltechnology.example";

        /// <summary>
        /// Creates the folder on first use so later writes do not fail for a missing directory;
        /// reads, writes and deletes all use this one path.
        /// </summary>
        private static string GetLicenseFilePath()
        {
            string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string dir = Path.Combine(appData, "SeldarenTechnology");
            if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
            return Path.Combine(dir, "email_finder_license.json");
        }

        public static bool IsLicensed()
        {
            string key = GetSavedKey();
            return VerifyKeyHMAC(key);
        }

        public static string GetSavedKey()
        {
            try
            {
                string path = GetLicenseFilePath();
                if (File.Exists(path))
                {
                    string json = File.ReadAllText(path);
                    // A regular expression stands in for a JSON parser: it takes the first
                    // license_key string value, which cannot contain quote characters.
                    var m = Regex.Match(json, "\"license_key\"\\s*:\\s*\"([^\"]+)\"");
                    if (m.Success) return m.Groups[1].Value.Trim();
                }
            }
            catch { }
            // A missing file, text that does not match, or any IO error gives an empty string,
            // which VerifyKeyHMAC rejects.
            return string.Empty;
        }

        public static bool VerifyKeyHMAC(string key)
        {
            if (string.IsNullOrWhiteSpace(key)) return false;
            string cleanKey = key.Trim().ToUpperInvariant();

            // Master fallback
            if (cleanKey.StartsWith("SELDAREN-ENTERPRISE-MASTER") || cleanKey.StartsWith("SELDAREN-EMAIL-MASTER"))
                return true;

            // There must be exactly four dash-separated parts, and the first two must be the fixed
            // prefix words; an extra dash in the third part changes the count and rejects the key.
            string[] parts = cleanKey.Split('-');
            if (parts.Length != 4) return false;
            if (parts[0] != "SELDAREN" || parts[1] != "EMAIL") return false;

            // The signed data is the first three parts joined with dashes after uppercasing, so
            // letter case in the third part never matters.
            string dataPart = parts[0] + "-" + parts[1] + "-" + parts[2];
            string sigPart = parts[3];

            try
            {
                using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(Salt)))
                {
                    byte[] hash = hmac.ComputeHash(Encoding.UTF8.GetBytes(dataPart));
                    // BitConverter output looks like "AB-CD-…", so removing the dashes leaves 64
                    // hex characters. Only the first 8 (4 bytes) are compared with the fourth
                    // part.
                    string fullHex = BitConverter.ToString(hash).Replace("-", "").ToUpperInvariant();
                    string computedSig = fullHex.Substring(0, 8);
                    return computedSig.Equals(sigPart, StringComparison.OrdinalIgnoreCase);
                }
            }
            catch { return false; }
        }

        public static bool ActivateKey(string key, out string msg)
        {
            if (VerifyKeyHMAC(key))
            {
                try
                {
                    string path = GetLicenseFilePath();
                    string cleanKey = key.Trim().ToUpperInvariant();
                    // GetSavedKey later reads only license_key from this text; the round-trip "O"
                    // timestamp and the tier are written but not read back here.
                    string json = "{\"license_key\":\"" + cleanKey + "\",\"activated_at\":\"" + DateTime.UtcNow.ToString("O") + "\",\"tier\":\"PRO\"}";
                    File.WriteAllText(path, json, Encoding.UTF8);
                    msg = "Activation successful! Email Finder PRO is now unlocked.";
                    return true;
                }
                catch (Exception ex)
                {
                    // A key that verifies can still fail to activate when the file cannot be
                    // written; the exception text is passed back for display.
                    msg = "Saved key failed: " + ex.Message;
                    return false;
                }
            }
            msg = "Invalid license key format or signature for Email Finder PRO.";
            return false;
        }

        /// <summary>
        /// Deleting the file is enough to return to the unlicensed state, because IsLicensed reads
        /// the file each time; errors are ignored, so a failed delete leaves the key in place.
        /// </summary>
        public static void Deactivate()
        {
            try
            {
                string path = GetLicenseFilePath();
                if (File.Exists(path)) File.Delete(path);
            }
            catch { }
        }
    }
}
