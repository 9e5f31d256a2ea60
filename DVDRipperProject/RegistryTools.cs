using Microsoft.Win32;

namespace DVDRipperProject
{
    /// <summary>
    /// The settings store, under HKEY_CURRENT_USER\Software\DVDRipperProject.
    /// </summary>
    public class RegistryTools
    {
        const string KeyName = @"Software\DVDRipperProject";

        /// <summary>
        /// Null when the value was never written.
        /// </summary>
        public object Read(string name)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyName))
            {
                return key != null ? key.GetValue(name) : null;
            }
        }

        public void Write(string name, object value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyName))
            {
                key.SetValue(name, value);
            }
        }

        /// <summary>
        /// The folder the program runs from, with no trailing separator.
        /// </summary>
        public string GetMyAppData()
        {
            return System.AppDomain.CurrentDomain.BaseDirectory.TrimEnd(System.IO.Path.DirectorySeparatorChar);
        }
    }
}
