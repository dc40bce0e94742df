using System;
using System.Diagnostics;

namespace YLLibs
{
    public static class Global
    {
        /// <summary>
        /// The folder of the running program, without a trailing separator.
        /// </summary>
        public static string ModulePath
        {
            get
            {
                return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');
            }
        }

        /// <summary>
        /// Opens a URL or a file with the system shell. The click handlers that call it catch
        /// nothing, so a failure is caught here.
        /// </summary>
        public static void ShellOpen(string path)
        {
            try
            {
                Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
            }
            catch { }
        }
    }
}
