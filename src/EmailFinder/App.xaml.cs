/*
 * Holds the application-wide settings stores, registration and language objects as static fields.
 * It also has helpers that turn newline-separated settings values into lists and test an address
 * against exclusion wildcards. The three exclusion getters feed FilterEmail: a caller reads the
 * name and domain lists once and passes them in for each address. Every static field is built when
 * the App type is first used, so the language and registration objects depend on RegSettings and
 * Global.ModulePath being ready at that point.
 */
using System;
using System.Windows;
using YLLibs;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace EmailFinder
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : System.Windows.Application
    {
        public static XMLKeyValue XmlSettings = new XMLKeyValue(Global.ModulePath + "\\settings.xml", "root");
        public static RegistryKeyValue RegSettings = new RegistryKeyValue("SOFTWARE\\EmailExcavator");
        public static AppRegistration Registration = new AppRegistration("SOFTWARE\\EmailExcavator\\Registration", "Excavator", Global.ModulePath + "\\excludedKeys.txt");
        /// <summary>
        /// The language file name comes from the registry-backed setting langFile, with English.xml
        /// given both as that lookup's second argument and as the second path.
        /// </summary>
        public static Language Lang = new Language(Global.ModulePath + "\\lang\\" + RegSettings["langFile", "English.xml"], Global.ModulePath + "\\lang\\" + "English.xml");

        public static string urlDownload = "http://hi.vendor.example/products/email-excavator/download";
        public static string urlBuyNow = "http://hi.vendor.example/products/email-excavator/purchase";
        public static string urlSupport = "http://hi.vendor.example/products/email-excavator/support";
        public static string urlFindoutKeywords = "http://keywordtool.io/";
        public static string urlVersionCheck = "http://j.mp/eeversion";
        public static string fileHelp = Global.ModulePath + "\\Help.PDF";

        /// <summary>
        /// Each stored line is host:port or host:port:user:password, e.g. "proxy:8080" gives empty
        /// user and password; lines with three, or five or more, colon-separated parts are skipped
        /// without error.
        /// </summary>
        public static List<ProxyItem> GetProxyItemsFromSettings()
        {
            List<ProxyItem> proxies = new List<ProxyItem>();
            string[] proxyStrings = RegSettings["Proxy", ""].Split('\n');
            foreach (string item in proxyStrings)
            {
                // Trimming removes the carriage return left when lines were saved with CRLF
                // endings, and blank lines are then dropped.
                string s = item.Trim(new Char[] { ' ', '\r', '\n' });

                if (s.Length > 0)
                {
                    string[] ss = s.Split(new Char[] { ':' });

                    if (ss.Length == 2)
                    {
                        proxies.Add(new ProxyItem { domain = ss[0], port = ss[1], user = "", password = "" });
                    }
                    else if (ss.Length == 4)
                    {
                        proxies.Add(new ProxyItem { domain = ss[0], port = ss[1], user = ss[2], password = ss[3] });
                    }
                }
            }

            return proxies;
        }

        /// <summary>
        /// Uses the same split, trim and skip-blank steps as the proxy list;
        /// GetExcludeEmailsWithDomain and GetExcludeUrlsWith differ only in the setting they read.
        /// </summary>
        public static List<string> GetExcludeEmailsWithName()
        {
            List<string> result = new List<string>();
            string[] items = RegSettings["ExcludeEmailsWithName", ""].Split('\n');
            foreach (string item in items)
            {
                string s = item.Trim(new Char[] { ' ', '\r', '\n' });

                if (s.Length > 0)
                {
                    result.Add(s);
                }
            }

            return result;
        }

        public static List<string> GetExcludeEmailsWithDomain()
        {
            List<string> result = new List<string>();
            string[] items = RegSettings["ExcludeEmailsWithDomain", ""].Split('\n');
            foreach (string item in items)
            {
                string s = item.Trim(new Char[] { ' ', '\r', '\n' });

                if (s.Length > 0)
                {
                    result.Add(s);
                }
            }

            return result;
        }

        public static List<string> GetExcludeUrlsWith()
        {
            List<string> result = new List<string>();
            string[] items = RegSettings["ExcludeUrlsWith", ""].Split('\n');
            foreach (string item in items)
            {
                string s = item.Trim(new Char[] { ' ', '\r', '\n' });

                if (s.Length > 0)
                {
                    result.Add(s);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns true when the address should be excluded, that is when its local part matches
        /// any name pattern or its domain matches any domain pattern, both case-insensitive; an
        /// address without exactly one @ is kept.
        /// </summary>
        public static bool FilterEmail(string email, List<string> excludeWithName, List<string> excludeWithDomain)
        {
            try
            {
                string[] sps = email.Split(new Char[] { '@' });
                if (sps.Length == 2)
                {
                    string name = sps[0];
                    string domain = sps[1];

                    foreach (string s in excludeWithName)
                    {
                        // Converts a wildcard into an anchored regex: "sales*" escapes to
                        // "sales\*", becomes "^sales.*$", and matches "Sales2"; ? stands for one
                        // character, and other regex characters stay literal.
                        string ptrn = "^" + Regex.Escape(s).Replace("\\*", ".*").Replace("\\?", ".") + "$";
                        if (Regex.IsMatch(name, ptrn, RegexOptions.IgnoreCase))
                        {
                            return true;
                        }
                    }

                    foreach (string s in excludeWithDomain)
                    {
                        string ptrn = "^" + Regex.Escape(s).Replace("\\*", ".*").Replace("\\?", ".") + "$";
                        if (Regex.IsMatch(domain, ptrn, RegexOptions.IgnoreCase))
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
            catch
            {
                // Any exception, for example from a null address, counts as not excluded.
                return false;
            }
        }
    }
}
