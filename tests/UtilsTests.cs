using System;
using Box.GlobalLibrary;
using Microsoft.Win32;
using Xunit;

namespace Box.GlobalLibrary.Tests
{
    public class UtilsTests
    {
        // Under Mono, System.Web takes over the configuration of a domain that has no entry
        // assembly, as a test host's has, so the other tests would lose src/App.config: this one
        // encodes in a domain of its own.
        [Fact]
        public void UrlEncodeEscapesReservedCharacters()
        {
            AppDomain domain = AppDomain.CreateDomain("UrlEncode", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(EncodeInThisDomain);
                Assert.Equal("http%3a%2f%2fhost%2fa+b%3fc%3d1%26d", domain.GetData("encoded"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        private static void EncodeInThisDomain()
        {
            AppDomain.CurrentDomain.SetData("encoded", Utils.UrlEncode("http://host/a b?c=1&d"));
        }

        // The test command points MONO_REGISTRY_PATH at a new temporary folder.
        [Fact]
        public void InstalledVersionIsReadFromTheLocalMachineRegistry()
        {
            Registry.LocalMachine.DeleteSubKeyTree("Software\\Box\\Box for Office", false);
            Assert.Equal("", Utils.GetBoxForOfficeVersion());

            using (RegistryKey key = Registry.LocalMachine.CreateSubKey("Software\\Box\\Box for Office"))
            {
                key.SetValue("Version", "4.1.2");
            }
            Assert.Equal("4.1.2", Utils.GetBoxForOfficeVersion());
        }
    }
}
