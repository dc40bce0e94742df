/*
 * The program's registration, kept under HKEY_CURRENT_USER\regSubKey. A key is four groups of five
 * capital letters and digits: two random groups, the type (L0000 for a lifetime licence, or D and
 * the number of days) and a check code computed from the first three groups with the product code.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace YLLibs
{
    public class AppRegistration
    {
        private const string KeyChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
        private static Random random = new Random();

        private RegistryKeyValue settings;
        private string productCode;
        private string excludedKeysFile;

        /// <summary>
        /// Each AppRegistration made counts one start of the program; the first start is the day
        /// that UsedDays counts from until a key is set.
        /// </summary>
        public AppRegistration(string regSubKey, string productCode, string excludedKeysFile)
        {
            settings = new RegistryKeyValue(regSubKey);
            this.productCode = productCode;
            this.excludedKeysFile = excludedKeysFile;

            settings["UsedTimes", "0"] = (UsedTimes + 1).ToString();
            if (settings["StartTicks", ""] == "")
                settings["StartTicks", ""] = DateTime.Now.Ticks.ToString();
        }

        public string RegName
        {
            get { return settings["RegName", ""]; }
            set { settings["RegName", ""] = value; }
        }

        /// <summary>
        /// Setting the key starts its used days again.
        /// </summary>
        public string RegKey
        {
            get { return settings["RegKey", ""]; }
            set
            {
                settings["RegKey", ""] = value;
                settings["StartTicks", ""] = DateTime.Now.Ticks.ToString();
            }
        }

        public int UsedTimes
        {
            get { return int.Parse(settings["UsedTimes", "0"]); }
        }

        public int UsedDays
        {
            get { return (int)(DateTime.Now - new DateTime(long.Parse(settings["StartTicks", "0"]))).TotalDays; }
        }

        public bool IsRegistered
        {
            get { return RegName.Length > 0 && KeyType() != null && !IsExcludedKey; }
        }

        public bool IsLifetimeLicense
        {
            get { return KeyType() == "L0000"; }
        }

        /// <summary>
        /// The number of days that the stored valid key carries; 0 for lifetime or without one.
        /// </summary>
        public int ActivateDays
        {
            get
            {
                string type = KeyType();
                return type == null || IsLifetimeLicense ? 0 : int.Parse(type.Substring(1));
            }
        }

        public bool IsExpired
        {
            get { return IsRegistered && !IsLifetimeLicense && UsedDays > ActivateDays; }
        }

        /// <summary>
        /// The stored key is a line of the excluded keys file (trimmed, case ignored).
        /// </summary>
        public bool IsExcludedKey
        {
            get
            {
                if (!File.Exists(excludedKeysFile))
                    return false;

                foreach (string line in File.ReadAllLines(excludedKeysFile))
                {
                    if (string.Equals(line.Trim(), RegKey.Trim(), StringComparison.OrdinalIgnoreCase))
                        return true;
                }
                return false;
            }
        }

        public string GetRandomSerialNumber(bool lifetime, int days)
        {
            StringBuilder body = new StringBuilder();
            for (int i = 0; i < 10; i++)
            {
                if (i == 5)
                    body.Append('-');
                body.Append(KeyChars[random.Next(KeyChars.Length)]);
            }
            body.Append(lifetime ? "-L0000" : "-D" + days.ToString("D4"));

            return body + "-" + CheckCode(body.ToString());
        }

        /// <summary>
        /// The type group of the stored key when its form and check code are valid, else null.
        /// </summary>
        private string KeyType()
        {
            string key = RegKey.Trim();
            if (!Regex.IsMatch(key, "^[A-Z0-9]{5}-[A-Z0-9]{5}-(L0000|D[0-9]{4})-[A-Z0-9]{5}$"))
                return null;

            return key.Substring(18) == CheckCode(key.Substring(0, 17)) ? key.Substring(12, 5) : null;
        }

        private string CheckCode(string body)
        {
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(productCode + "|" + body));
                StringBuilder code = new StringBuilder();
                for (int i = 0; i < 5; i++)
                    code.Append(KeyChars[hash[i] % KeyChars.Length]);
                return code.ToString();
            }
        }
    }
}
