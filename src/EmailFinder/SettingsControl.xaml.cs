/*
 * The proxies and the three exclusion lists, one entry a line, loaded from App.RegSettings and
 * written back by Save under the names that App's getters read.
 */
using System.Windows;
using System.Windows.Controls;

namespace EmailFinder
{
    /// <summary>
    /// SettingsControl.xaml 的交互逻辑
    /// </summary>
    public partial class SettingsControl : UserControl
    {
        public SettingsControl()
        {
            InitializeComponent();

            textBoxProxy.Text = App.RegSettings["Proxy", ""];
            textBoxExcludeEmailsWithName.Text = App.RegSettings["ExcludeEmailsWithName", ""];
            textBoxExcludeEmailsWithDomain.Text = App.RegSettings["ExcludeEmailsWithDomain", ""];
            textBoxExcludeUrlsWith.Text = App.RegSettings["ExcludeUrlsWith", ""];
        }

        private void buttonSave_Click(object sender, RoutedEventArgs e)
        {
            App.RegSettings["Proxy", ""] = textBoxProxy.Text;
            App.RegSettings["ExcludeEmailsWithName", ""] = textBoxExcludeEmailsWithName.Text;
            App.RegSettings["ExcludeEmailsWithDomain", ""] = textBoxExcludeEmailsWithDomain.Text;
            App.RegSettings["ExcludeUrlsWith", ""] = textBoxExcludeUrlsWith.Text;

            MessageBox.Show("Settings saved.", App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }
}
