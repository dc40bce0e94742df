/*
 * Generates a chosen number of licence keys of a chosen type on a BackgroundWorker, then shows
 * them one per line in the text box and copies them to the clipboard. The click handler packs the
 * selected type, the count and the window into an object array. DoWork loops on a worker thread,
 * ProgressChanged updates the overlay label, and RunWorkerCompleted writes the output and hides
 * the overlay. The handlers are static, so the window travels inside each argument, progress
 * report and result. Closing is refused while the worker is busy.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using YLLibs;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;

namespace EmailFinder
{
    /// <summary>
    /// RegkeyMakerWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RegkeyMakerWindow : Window
    {
        /// <summary>
        /// One entry of the type box: display is the shown text, and days and lifetime are passed
        /// unchanged to GetRandomSerialNumber; the lifetime entry uses days 0.
        /// </summary>
        private class TypeItemData
        {
            public string display
            {
                get; set;
            }

            public int days
            {
                get; set;
            }

            public bool lifetime
            {
                get; set;
            }
        }

        /// <summary>
        /// One worker per window; RunWorkerAsync throws if called while busy, but the overlay
        /// covers the Generate button for the whole run.
        /// </summary>
        BackgroundWorker backgroundWorker = new BackgroundWorker();

        public RegkeyMakerWindow()
        {
            InitializeComponent();

            App.Lang.ReplaceWindowStrings(this);

            ObservableCollection<TypeItemData> typeList = new ObservableCollection<TypeItemData>();
            typeList.Add(new TypeItemData { display = "Lifetime License", days = 0, lifetime = true });
            typeList.Add(new TypeItemData { display = "1 Year Subscription", days = 365, lifetime = false });
            // Years are multiples of 365 days with leap days ignored: 2 years is 730 days, 10
            // years is 3650.
            typeList.Add(new TypeItemData { display = "2 Years Subscription", days = 365 + 365, lifetime = false });
            typeList.Add(new TypeItemData { display = "3 Years Subscription", days = 365 + 365 + 365, lifetime = false });
            typeList.Add(new TypeItemData { display = "5 Years Subscription", days = 365 * 5, lifetime = false });
            typeList.Add(new TypeItemData { display = "10 Years Subscription", days = 365 * 10, lifetime = false });
            comboBoxType.ItemsSource = typeList;
            comboBoxType.DisplayMemberPath = "display";
            comboBoxType.SelectedIndex = 0;

            ObservableCollection<string> numList = new ObservableCollection<string>();
            numList.Add("1");
            numList.Add("5");
            numList.Add("10");
            numList.Add("50");
            numList.Add("100");
            numList.Add("500");
            numList.Add("1000");
            numList.Add("2000");
            numList.Add("5000");
            comboBoxNumber.ItemsSource = numList;
            comboBoxNumber.SelectedIndex = 0;

            // Both flags must be set before a run, otherwise ReportProgress and CancelAsync throw
            // InvalidOperationException.
            backgroundWorker.WorkerSupportsCancellation = true;
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.DoWork += new DoWorkEventHandler(DoWork);
            backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(ProgressChanged);
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(RunWorkerCompleted);

            textBox.Text =
              "IsRegistered:" + App.Registration.IsRegistered.ToString() + "\n" +
              "ActivateDays:" + App.Registration.ActivateDays + "\n" +
              "IsExpired:" + App.Registration.IsExpired.ToString() + "\n" +
              "IsLifetimeLicense:" + App.Registration.IsLifetimeLicense.ToString() + "\n" +
              "RegName:" + App.Registration.RegName + "\n" +
              "RegKey:" + App.Registration.RegKey + "\n" +
              "UsedDays:" + App.Registration.UsedDays + "\n" +
              "UsedTimes:" + App.Registration.UsedTimes + "\n" +
              "IsExcludedKey:" + App.Registration.IsExcludedKey.ToString();
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            progressGrid.Visibility = Visibility.Visible;
            progressCancelButton.IsEnabled = true;

            object[] argsList = new object[3];
            argsList[0] = comboBoxType.SelectedItem;
            argsList[1] = comboBoxNumber.SelectedItem;
            argsList[2] = this;

            backgroundWorker.RunWorkerAsync(argsList);
        }

        /// <summary>
        /// Runs on a thread-pool thread; keys are gathered in a local list and handed back only
        /// through e1.Result, and win is only passed along, never touched here.
        /// </summary>
        static void DoWork(object s1, DoWorkEventArgs e1)
        {
            BackgroundWorker worker = s1 as BackgroundWorker;
            List<string> allRegKeys = new List<string>();
            TypeItemData typeItem = (e1.Argument as object[])[0] as TypeItemData;
            string rowNumber = (e1.Argument as object[])[1] as string;
            RegkeyMakerWindow win = (e1.Argument as object[])[2] as RegkeyMakerWindow;

            int N = int.Parse(rowNumber);
            for (int i = 0; i < N; i++)
            {
                // Reported before the cancel check, so the percentage counts the key about to be
                // made; float math is truncated, e.g. with N = 3, i = 0 gives 33, and the last
                // pass always gives 100.
                worker.ReportProgress((int)(((float)(i + 1) / N) * 100), win);
                // e1.Cancel is left false, so RunWorkerCompleted can read Result and shows the
                // keys made before the cancel.
                if (worker.CancellationPending)
                    break;

                string randomKey = App.Registration.GetRandomSerialNumber(typeItem.lifetime, typeItem.days);
                allRegKeys.Add(randomKey);

                Thread.Sleep(1);
            }
            
            // Pairs the keys with the window because the static completion handler has no other
            // reference to it.
            object[] res = new object[2];
            res[0] = allRegKeys;
            res[1] = win;
            e1.Result = res;
        }

        /// <summary>
        /// Raised on the UI thread because RunWorkerAsync was called from it, so setting the label
        /// here is allowed.
        /// </summary>
        static void ProgressChanged(object s1, ProgressChangedEventArgs e1)
        {
            RegkeyMakerWindow win = e1.UserState as RegkeyMakerWindow;
            win.progressLabel.Content = "%" + e1.ProgressPercentage + " Completed. Please Wait.";
        }

        static void RunWorkerCompleted(object s1, RunWorkerCompletedEventArgs e1)
        {
            List<string> allRegKeys = (e1.Result as object[])[0] as List<string>;
            RegkeyMakerWindow win = (e1.Result as object[])[1] as RegkeyMakerWindow;

            win.progressLabel.Content = "Updating UI...";
            win.textBox.Text = "";

            // Every key is followed by a newline, so both the text box and the clipboard end with
            // a line break.
            string outputStr = "";
            foreach (string str in allRegKeys)
                outputStr += str + "\n";
            win.textBox.Text = outputStr;
            Clipboard.SetText(outputStr);//copy to clipboard
            MessageBox.Show("Copied " + allRegKeys.Count + " reg key(s) to clipboard.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);

            win.textBox.SelectAll();
            win.textBox.Focus();

            // Hiding the overlay last gives back access to Generate and the combo boxes, which it
            // covered during the run.
            win.progressGrid.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// CancelAsync only sets CancellationPending; the loop sees it on its next pass, so the key
        /// in progress is still added. Disabling the button prevents repeat clicks until the next
        /// Generate re-enables it.
        /// </summary>
        private void progressCancelButton_Click(object sender, RoutedEventArgs e)
        {
            backgroundWorker.CancelAsync();
            progressCancelButton.IsEnabled = false;
        }

        /// <summary>
        /// Refusing to close while busy keeps the window that the static handlers write to alive
        /// until the worker has finished.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (backgroundWorker.IsBusy)
            {
                MessageBox.Show("Task is running. Please exit the task before you exit.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                e.Cancel = true;
            }
            else
                e.Cancel = false;
        }
    }
}
