/*
 * Sets up the main window: it localises its text, shows registration state, may open a purchase
 * prompt, and starts a background check for a newer version. The constructor blocks on the
 * BuyNowWindow dialog before it returns, so the main window appears only after that dialog closes.
 * Closing is refused while a search or crawl is busy. The remaining handlers open links, help or
 * modal dialogs owned by this window.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using YLLibs;
using System.Reflection;
using System.Net;
using System.ComponentModel;

namespace EmailFinder
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        public MainWindow()
        {
            InitializeComponent();
            // Runs after InitializeComponent so the named controls exist when their strings are
            // replaced.
            App.Lang.ReplaceWindowStrings(this);

            bottomInfo.Text = string.Format("v{0} ({1})", Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                App.Registration.IsRegistered ? App.Lang["Registered"] : App.Lang["Unregistered"]);

            // Registered copies hide the purchase and register links and only get a prompt if
            // expired; unregistered copies always get the prompt.
            if (App.Registration.IsRegistered)
            {
                tbBuyNow.Visibility = Visibility.Collapsed;
                tbRegister.Visibility = Visibility.Collapsed;

                if (App.Registration.IsExpired)
                {
                    BuyNowWindow bnw = new BuyNowWindow();
                    bnw.textBlockTip.Text = App.Lang["ExpiredInfo"];
                    bnw.ShowDialog();
                }
            }
            else
            {
                BuyNowWindow bnw = new BuyNowWindow();
                bnw.ShowDialog();
            }

            // Runs off the UI thread so a slow or failed download does not delay startup; every
            // error, including network failures, is swallowed.
            Thread thdVersionCheck = new Thread(new ThreadStart(() =>
                {
                    try
                    {
                        string serverVersion;

                        using (WebClient client = new WebClient())
                        {
                            serverVersion = client.DownloadString(App.urlVersionCheck);
                        }

                        string localVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

                        // Any mismatch after trimming triggers the prompt, whether the server
                        // string is newer or older than the local version.
                        if (serverVersion.Trim(new Char[] { '\r', '\n', ' ' }) != localVersion.Trim(new Char[] { '\r', '\n', ' ' }))//if local version is not latest
                        {
                            // The message box is shown through the window's dispatcher so it runs
                            // on the UI thread.
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                if (MessageBox.Show(string.Format(App.Lang["VersionUpdateMessage"], localVersion, serverVersion),
                                    App.Lang["AppName"],
                                    MessageBoxButton.OKCancel,
                                    MessageBoxImage.Exclamation) == MessageBoxResult.OK)
                                {
                                    Global.ShellOpen(App.urlDownload);
                                }
                            }));
                        }
                    }
                    catch { }
                }));

            thdVersionCheck.Start();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Setting Cancel keeps the window open until neither task is busy.
            if (SearchEngine.IsBusy || UrlsCrawl.IsBusy)
            {
                MessageBox.Show(App.Lang["TaskIsRunning"], App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Warning);
                e.Cancel = true;
                return;
            }

            e.Cancel = false;
        }

        private void Window_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Opens RegkeyMakerWindow only when both the left Ctrl and left Alt keys are held
            // during the double click.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftAlt))
            {
                RegkeyMakerWindow regWindow = new RegkeyMakerWindow();
                regWindow.ShowDialog();
            }
        }

        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Global.ShellOpen(App.urlBuyNow);
        }

        private void TextBlock_MouseDown_1(object sender, MouseButtonEventArgs e)
        {
            Global.ShellOpen(App.urlSupport);
        }

        private void TextBlock_MouseDown_2(object sender, MouseButtonEventArgs e)
        {
            Global.ShellOpen(App.fileHelp);
        }

        private void TextBlock_MouseDown_3(object sender, MouseButtonEventArgs e)
        {
            RegisterSoft rs = new RegisterSoft();
            // Setting Owner keeps the dialog above the main window.
            rs.Owner = this;
            rs.ShowDialog();
        }

        private void TextBlock_MouseDown_4(object sender, MouseButtonEventArgs e)
        {
            AboutWindow about = new AboutWindow();
            about.Owner = this;
            about.ShowDialog();
        }
    }
}
