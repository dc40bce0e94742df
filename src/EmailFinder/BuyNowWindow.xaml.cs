/*
 * Offers three choices: open the purchase page through the shell, open the registration dialog on
 * top of this one, or keep testing, which closes this dialog with DialogResult true.
 */
using System.Windows;
using System.Windows.Controls;
using YLLibs;

namespace EmailFinder
{
    /// <summary>
    /// BuyNowWindow.xaml 的交互逻辑
    /// </summary>
    public partial class BuyNowWindow : Window
    {
        public BuyNowWindow()
        {
            InitializeComponent();

            App.Lang.ReplaceWindowStrings(this);
        }

        private void button_Copy1_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            Global.ShellOpen(App.urlBuyNow);
        }

        private void button_Copy_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks until registration closes, and this prompt stays open afterwards.
            new RegisterSoft { Owner = this }.ShowDialog();
        }
    }
}
