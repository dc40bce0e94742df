/*
 * Crawls the start URLs to the chosen depth on a BackgroundWorker and lists the addresses found.
 * DoWork runs the shared Crawler, ProgressChanged adds each address that it reports to the grid on
 * the UI thread or shows the progress line, and RunWorkerCompleted gives Start back.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace EmailFinder
{
    /// <summary>
    /// UrlsCrawl.xaml 的交互逻辑
    /// </summary>
    public partial class UrlsCrawl : UserControl
    {
        /// <summary>
        /// Bound to the grid and changed only on the UI thread, by Clear in buttonStart_Click and
        /// by ProgressChanged.
        /// </summary>
        ObservableCollection<EmailItemFound> emails = new ObservableCollection<EmailItemFound>();
        BackgroundWorker backgroundWorker = new BackgroundWorker();

        public bool IsBusy
        {
            get { return backgroundWorker.IsBusy; }
        }

        public UrlsCrawl()
        {
            InitializeComponent();

            dataGrid.ItemsSource = emails;
            comboBoxDepth.ItemsSource = new int[] { 0, 1, 2, 3 };
            // Index 1 selects depth 1: the start pages and the pages they link to.
            comboBoxDepth.SelectedIndex = 1;

            backgroundWorker.WorkerSupportsCancellation = true;
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.DoWork += new DoWorkEventHandler(DoWork);
            backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(ProgressChanged);
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(RunWorkerCompleted);
        }

        private void buttonStart_Click(object sender, RoutedEventArgs e)
        {
            // GetLines trims lines and drops blank ones. Start stays disabled while a crawl runs,
            // so RunWorkerAsync is not called on a busy worker.
            List<string> urls = Crawler.GetLines(textBoxUrls.Text);
            if (urls.Count == 0)
            {
                MessageBox.Show("Please enter at least one URL.", App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            emails.Clear();
            buttonStart.IsEnabled = false;
            buttonStop.IsEnabled = true;

            // DoWork reads the list at index 0 and unboxes the depth at index 1.
            object[] argsList = new object[2];
            argsList[0] = urls;
            argsList[1] = comboBoxDepth.SelectedItem;

            backgroundWorker.RunWorkerAsync(argsList);
        }

        /// <summary>
        /// Runs on a pool thread and touches no control. One Crawler serves all start URLs, so a
        /// page reached from two of them is read once; the engine name is empty because no search
        /// engine is involved.
        /// </summary>
        static void DoWork(object s1, DoWorkEventArgs e1)
        {
            List<string> urls = (e1.Argument as object[])[0] as List<string>;
            int depth = (int)(e1.Argument as object[])[1];

            Crawler crawler = new Crawler(s1 as BackgroundWorker, "");
            foreach (string url in urls)
                crawler.Crawl(url, 0, depth);
        }

        void ProgressChanged(object s1, ProgressChangedEventArgs e1)
        {
            // On the UI thread, each reported address is added once through AddItemIfNotExist; any
            // other state is a progress line shown with the count so far.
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
            // Only sets CancellationPending; Crawl checks it before each page, and
            // RunWorkerCompleted gives Start back.
            backgroundWorker.CancelAsync();
            buttonStop.IsEnabled = false;
        }
    }
}
