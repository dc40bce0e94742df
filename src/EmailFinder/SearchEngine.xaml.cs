/*
 * Searches each keyword on the chosen search engine, downloads the chosen number of results pages,
 * and crawls every result link (to hosts other than the engine's) to the chosen depth with the
 * shared Crawler, on a BackgroundWorker as UrlsCrawl does.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using YLLibs;

namespace EmailFinder
{
    /// <summary>
    /// SearchEngine.xaml 的交互逻辑
    /// </summary>
    public partial class SearchEngine : UserControl
    {
        /// <summary>
        /// One entry of the engine box: url is a results page, with {0} the query, {1} the number
        /// of results before the page and {2} the number of its first result.
        /// </summary>
        private class SearchEngineItem
        {
            /// <summary>
            /// Shown in the engine box through DisplayMemberPath, and handed to the Crawler as the
            /// engine name that each address found carries.
            /// </summary>
            public string display
            {
                get; set;
            }

            public string url
            {
                get; set;
            }
        }

        /// <summary>
        /// Bound to the grid; only the UI thread changes it, through Clear in buttonStart_Click and
        /// through ProgressChanged.
        /// </summary>
        ObservableCollection<EmailItemFound> emails = new ObservableCollection<EmailItemFound>();
        BackgroundWorker backgroundWorker = new BackgroundWorker();

        public bool IsBusy
        {
            get { return backgroundWorker.IsBusy; }
        }

        public SearchEngine()
        {
            InitializeComponent();

            dataGrid.ItemsSource = emails;

            ObservableCollection<SearchEngineItem> engineList = new ObservableCollection<SearchEngineItem>();
            // Google pages by the count of results before the page ({1}), Bing and Yahoo by the
            // first result's number ({2}). For the second page, Google gets start=10 and Bing
            // first=11.
            engineList.Add(new SearchEngineItem { display = "Google", url = "https://www.google.com/search?q={0}&start={1}" });
            engineList.Add(new SearchEngineItem { display = "Bing", url = "https://www.bing.com/search?q={0}&first={2}" });
            engineList.Add(new SearchEngineItem { display = "Yahoo", url = "https://search.yahoo.com/search?p={0}&b={2}" });
            comboBoxEngine.ItemsSource = engineList;
            comboBoxEngine.DisplayMemberPath = "display";
            comboBoxEngine.SelectedIndex = 0;

            comboBoxPages.ItemsSource = new int[] { 1, 2, 3, 5, 10 };
            comboBoxPages.SelectedIndex = 0;
            // Depth 0 crawls only the result pages themselves; each step up also follows their
            // links one level further.
            comboBoxDepth.ItemsSource = new int[] { 0, 1, 2, 3 };
            comboBoxDepth.SelectedIndex = 0;

            // Both must be enabled, or CancelAsync and ReportProgress throw
            // InvalidOperationException.
            backgroundWorker.WorkerSupportsCancellation = true;
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.DoWork += new DoWorkEventHandler(DoWork);
            backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(ProgressChanged);
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(RunWorkerCompleted);
        }

        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Global.ShellOpen(App.urlFindoutKeywords);
        }

        private void buttonStart_Click(object sender, RoutedEventArgs e)
        {
            // GetLines trims each line and drops blank ones, so a box holding only spaces counts
            // as empty.
            List<string> keywords = Crawler.GetLines(textBoxKeywords.Text);
            if (keywords.Count == 0)
            {
                MessageBox.Show("Please enter at least one keyword.", App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Start stays disabled until RunWorkerCompleted, which keeps RunWorkerAsync from being
            // called on a busy worker.
            emails.Clear();
            buttonStart.IsEnabled = false;
            buttonStop.IsEnabled = true;

            // DoWork reads these by index, so this order must match its casts; both counts are
            // boxed ints.
            object[] argsList = new object[4];
            argsList[0] = keywords;
            argsList[1] = comboBoxEngine.SelectedItem;
            argsList[2] = comboBoxPages.SelectedItem;
            argsList[3] = comboBoxDepth.SelectedItem;

            backgroundWorker.RunWorkerAsync(argsList);
        }

        /// <summary>
        /// Runs on a pool thread, so it reads only the argument array and touches no control;
        /// everything it shows goes through ReportProgress.
        /// </summary>
        static void DoWork(object s1, DoWorkEventArgs e1)
        {
            BackgroundWorker worker = s1 as BackgroundWorker;
            List<string> keywords = (e1.Argument as object[])[0] as List<string>;
            SearchEngineItem engine = (e1.Argument as object[])[1] as SearchEngineItem;
            int pages = (int)(e1.Argument as object[])[2];
            int depth = (int)(e1.Argument as object[])[3];

            // Links into the engine's own domain (its other pages and services) are not results.
            string[] hostParts = new Uri(engine.url).Host.Split('.');
            string engineDomain = hostParts[hostParts.Length - 2] + "." + hostParts[hostParts.Length - 1];

            // One Crawler serves every keyword, so a page reached from two searches is crawled
            // once. Results pages go through Download only and are not marked as visited.
            Crawler crawler = new Crawler(worker, engine.display);
            foreach (string keyword in keywords)
            {
                // Cancellation is checked before each results page; once it is pending, every
                // remaining keyword ends its loop at once.
                for (int page = 0; page < pages && !worker.CancellationPending; page++)
                {
                    // For the keyword "web design" on page 2, this formats web%20design, 20 and
                    // 21, giving Google start=20 and Bing first=21.
                    string url = string.Format(engine.url, Uri.EscapeDataString(keyword), page * 10, page * 10 + 1);
                    worker.ReportProgress(0, "Searching \"" + keyword + "\", page " + (page + 1));

                    string html;
                    try
                    {
                        html = crawler.Download(url);
                    }
                    catch
                    {
                        continue;
                    }

                    foreach (Uri link in Crawler.GetLinks(url, html))
                    {
                        // Results are crawled from depth 0, so with depth 1 each result page and
                        // the pages it links to are read.
                        if (!link.Host.EndsWith(engineDomain))
                            crawler.Crawl(link.AbsoluteUri, 0, depth);
                    }
                }
            }
        }

        void ProgressChanged(object s1, ProgressChangedEventArgs e1)
        {
            // Runs on the UI thread. Found addresses reach the grid once each through
            // AddItemIfNotExist; any other state is a progress line.
            if (e1.UserState is EmailItemFound)
                EmailItemFound.AddItemIfNotExist(ref emails, e1.UserState as EmailItemFound);
            else
                progressLabel.Content = e1.UserState + " (" + emails.Count + " found)";
        }

        void RunWorkerCompleted(object s1, RunWorkerCompletedEventArgs e1)
        {
            progressLabel.Content = "Completed: " + emails.Count + " email(s) found.";
            buttonStart.IsEnabled = true;
            buttonStop.IsEnabled = false;
        }

        private void buttonStop_Click(object sender, RoutedEventArgs e)
        {
            // Only sets CancellationPending; the worker stops at its next check, so the current
            // download finishes first.
            backgroundWorker.CancelAsync();
            buttonStop.IsEnabled = false;
        }
    }
}
