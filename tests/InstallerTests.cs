/*
 * Runs the provider installer through Install and Commit, checks the ProgId and CLSID keys it
 * writes under HKEY_CURRENT_USER, then checks that both Uninstall and Rollback remove them.
 */
using System.Collections;
using CaoProv.BRILANIX.Velvenor;
using Microsoft.Win32;
using Xunit;

namespace Velvenor.Tests
{
    public class InstallerTests
    {
        private const string PROG_ID = @"Software\Classes\CaoProv.BRILANIX.Velvenor";
        private const string CLSID = @"Software\Classes\CLSID\{c25f4556-d674-400c-8fe3-513d86de08ec}";

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void CommitRegistersTheProviderAndUninstallOrRollbackRemovesIt(bool rollback)
        {
            ProviderInstaller installer = new ProviderInstaller();
            // The same state dictionary is passed to every installer call, as each step receives
            // it.
            Hashtable state = new Hashtable();
            installer.Install(state);
            installer.Commit(state);

            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(PROG_ID))
            {
                Assert.Equal("BRILANIX CaoProvBRILANIXVelvenor CAO Provider", key.GetValue(""));
                // The CLSID stored under the ProgId must name the key checked below, since a host
                // reaches Class and CodeBase through it.
                Assert.Equal("{c25f4556-d674-400c-8fe3-513d86de08ec}", key.OpenSubKey("CLSID").GetValue(""));
            }
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(CLSID))
            {
                Assert.Equal(typeof(CaoManagedProvController).FullName, key.GetValue("Class"));
                Assert.Equal(typeof(CaoManagedProvController).Assembly.Location, key.GetValue("CodeBase"));
            }

            if (rollback)
            {
                installer.Rollback(state);
            }
            else
            {
                installer.Uninstall(state);
            }
            // OpenSubKey gives null for a missing key, so these prove both trees are deleted.
            Assert.Null(Registry.CurrentUser.OpenSubKey(PROG_ID));
            Assert.Null(Registry.CurrentUser.OpenSubKey(CLSID));
        }
    }
}
