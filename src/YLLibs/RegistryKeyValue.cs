using Microsoft.Win32;

namespace YLLibs
{
    /// <summary>
    /// String values under HKEY_CURRENT_USER\subKey.
    /// </summary>
    public class RegistryKeyValue
    {
        private string subKey;

        public RegistryKeyValue(string subKey)
        {
            this.subKey = subKey;
        }

        /// <summary>
        /// Gets the stored value, or defaultValue when there is none; sets the stored value.
        /// </summary>
        public string this[string name, string defaultValue]
        {
            get
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(subKey))
                {
                    object value = key == null ? null : key.GetValue(name);
                    return value == null ? defaultValue : value.ToString();
                }
            }
            set
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(subKey))
                {
                    key.SetValue(name, value);
                }
            }
        }
    }
}
