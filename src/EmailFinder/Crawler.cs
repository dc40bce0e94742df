/*
 * The crawl routine that both harvesting tabs run on their BackgroundWorker. Pages are downloaded
 * through a proxy of the Settings tab when any is set; each page is downloaded once, a URL that
 * holds an excluded text is skipped, and so is a page that fails to download. Every address found
 * that FilterEmail keeps is reported to the worker as an EmailItemFound, so that the tab adds it on
 * the UI thread; the page's links are followed while the depth allows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace EmailFinder
{
    public class Crawler
    {
        private BackgroundWorker worker;
        private string searchEngine;
        private HashSet<string> visitedUrls = new HashSet<string>();
        private List<ProxyItem> proxies = App.GetProxyItemsFromSettings();
        private List<string> excludeUrlsWith = App.GetExcludeUrlsWith();
        private List<string> excludeEmailsWithName = App.GetExcludeEmailsWithName();
        private List<string> excludeEmailsWithDomain = App.GetExcludeEmailsWithDomain();
        private Random random = new Random();

        public Crawler(BackgroundWorker worker, string searchEngine)
        {
            this.worker = worker;
            this.searchEngine = searchEngine;
        }

        public string Download(string url)
        {
            using (WebClient client = new WebClient())
            {
                if (proxies.Count > 0)
                {
                    ProxyItem proxy = proxies[random.Next(proxies.Count)];
                    WebProxy webProxy = new WebProxy(proxy.domain, int.Parse(proxy.port));
                    if (proxy.user.Length > 0)
                        webProxy.Credentials = new NetworkCredential(proxy.user, proxy.password);
                    client.Proxy = webProxy;
                }
                client.Encoding = Encoding.UTF8;
                return client.DownloadString(url);
            }
        }

        /// <summary>
        /// The trimmed, non-empty lines of a multi-line box.
        /// </summary>
        public static List<string> GetLines(string text)
        {
            List<string> lines = new List<string>();
            foreach (string line in text.Split('\n'))
            {
                if (line.Trim().Length > 0)
                    lines.Add(line.Trim());
            }
            return lines;
        }

        /// <summary>
        /// Links that the page's href attributes name, made absolute against the page.
        /// </summary>
        public static List<Uri> GetLinks(string pageUrl, string html)
        {
            List<Uri> links = new List<Uri>();
            foreach (Match m in Regex.Matches(html, "href\\s*=\\s*[\"']([^\"'#]+)", RegexOptions.IgnoreCase))
            {
                Uri uri;
                if (Uri.TryCreate(new Uri(pageUrl), WebUtility.HtmlDecode(m.Groups[1].Value), out uri) &&
                    (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                    links.Add(uri);
            }
            return links;
        }

        /// <summary>
        /// Depth 0 is the start page; links are followed while depth is below maxDepth.
        /// </summary>
        public void Crawl(string url, int depth, int maxDepth)
        {
            if (worker.CancellationPending || !visitedUrls.Add(url))
                return;
            foreach (string s in excludeUrlsWith)
            {
                if (url.Contains(s))
                    return;
            }

            worker.ReportProgress(0, "Crawling " + url);
            string html;
            try
            {
                html = Download(url);
            }
            catch
            {
                return;
            }

            string title = WebUtility.HtmlDecode(Regex.Match(html, "<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups[1].Value.Trim());
            foreach (Match m in Regex.Matches(html, "[A-Za-z0-9._%+-]+@[A-Za-z0-9.-]+\\.[A-Za-z]{2,}"))
            {
                if (!App.FilterEmail(m.Value, excludeEmailsWithName, excludeEmailsWithDomain))
                    worker.ReportProgress(0, new EmailItemFound { email = m.Value, sourceUrl = url, urlTitle = title, depth = depth.ToString(), searchEngine = searchEngine });
            }

            if (depth < maxDepth)
            {
                foreach (Uri link in GetLinks(url, html))
                    Crawl(link.AbsoluteUri, depth + 1, maxDepth);
            }
        }
    }
}
