/*
 * Adds the current user's Run entry and expects the executable's quoted path, then removes it and
 * expects no value. The second removal checks that removing a missing entry does not throw.
 */
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace RunMemtest.Tests
{
    public class CRegistryTests
    {
        private static object RunValue()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run"))
            {
                return key == null ? null : key.GetValue("RunMemtest");
            }
        }

        [Fact]
        public void StartupEntryIsAddedThenRemoved()
        {
            CRegistry.CreateStartup(true);
            Assert.Equal("\"" + Application.ExecutablePath + "\"", RunValue());

            CRegistry.CreateStartup(false);
            Assert.Null(RunValue());
            CRegistry.CreateStartup(false);
        }
    }
}
