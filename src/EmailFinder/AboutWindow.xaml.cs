using System;
using System.Windows;
using System.Windows.Controls;
using YLLibs;
using System.Reflection;
using System.Diagnostics;

namespace EmailFinder
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();

            App.Lang.ReplaceWindowStrings(this);

            textBlockInfo.Text =
                App.Lang["ProductName"] + " " + FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductName + "\n" +
                App.Lang["ProductVersion"] + " " + Assembly.GetExecutingAssembly().GetName().Version.ToString() + "\n" +
                FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).LegalCopyright;

            LicenseInfo.Content = App.Registration.IsRegistered ? App.Lang["LicensedTo"] + App.Registration.RegName : App.Lang["TrialVersion"];

            // Hidden rather than Collapsed keeps the button's space in the StackPanel, so the
            // layout is the same for trial and registered copies.
            if (App.Registration.IsRegistered)
            {
                buttonClearRegInfo.Visibility = Visibility.Visible;
            }
            else
            {
                buttonClearRegInfo.Visibility = Visibility.Hidden;
            }
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void button_ClickClearRegInfo(object sender, RoutedEventArgs e)
        {
            App.Registration.RegName = "";
            App.Registration.RegKey = "";

            MessageBox.Show(App.Lang["RegInfoCleared"],
                            App.Lang["AppName"],
                            MessageBoxButton.OK,
                            MessageBoxImage.Information);
        }
    }
}
