/*
 * Opens the licence dialog of src/EmailFinderApp on its own.
 */
using System;
using System.Windows.Forms;
using EmailFinderApp;

namespace LicenseDialogExample
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new LicenseDialog());
        }
    }
}
