/*
 * Collects a registration name and key. The register command is bound to the default button and is
 * enabled only while both boxes hold text. Running it writes both values to App.Registration,
 * shows a confirmation, and closes the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using YLLibs;

namespace EmailFinder
{
    /// <summary>
    /// RegisterSoft.xaml 的交互逻辑
    /// </summary>
    public partial class RegisterSoft : Window
    {
        public static RoutedCommand CommandRegister = new RoutedCommand();

        public RegisterSoft()
        {
            InitializeComponent();

            App.Lang.ReplaceWindowStrings(this);
        }

        /// <summary>
        /// WPF re-queries CanExecute as the user types, so the button enables live; whitespace-only
        /// text still counts as filled.
        /// </summary>
        private void CommandRegister_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (textBoxName.Text.Length > 0 && textBoxKey.Text.Length > 0)
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }

        private void CommandRegister_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            //save reg data
            App.Registration.RegName = textBoxName.Text;
            App.Registration.RegKey = textBoxKey.Text;

            MessageBox.Show(App.Lang["RegInfoSaved"], App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Information);
            this.Close();
        }
    }
}
