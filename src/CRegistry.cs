using Microsoft.Win32;
using System.Windows.Forms;

namespace RunMemtest
{
    /// <summary>
    /// Starts the program at logon through the current user's Run key, for auto runs.
    /// </summary>
    public class CRegistry
    {
        private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";
        private const string ValueName = "RunMemtest";

        /// <summary>
        /// True registers the program's own path; false removes the entry, where there is one.
        /// </summary>
        public static void CreateStartup(bool bCreate)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RunKey))
            {
                if (bCreate)
                    key.SetValue(ValueName, "\"" + Application.ExecutablePath + "\"");
                else
                    key.DeleteValue(ValueName, false);
            }
        }
    }
}
