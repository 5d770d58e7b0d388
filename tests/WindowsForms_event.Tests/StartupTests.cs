using System.Reflection;
using Microsoft.Win32;
using Xunit;

namespace WindowsForms_event.Tests
{
    public class StartupTests : InstallerTest
    {
        static int RunMain(params string[] args)
        {
            return (int)typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });
        }

        [Fact]
        public void AnUnknownArgumentShowsTheUsageAndExits4000()
        {
            int exitCode = 0;
            Answer(() => exitCode = RunMain("INSTALL_EVERYTHING"));

            Assert.Equal(4000, exitCode);
            Assert.StartsWith("Command argument not valid: INSTALL_EVERYTHING", Assert.Single(messages));
            Assert.Contains("FatFree, OS-F101, PET, StableLines, MELVENIX Software License Manager", messages[0]);
        }

        [Fact]
        public void ANonWindowsSystemExits4001AfterItsMessage()
        {
            int exitCode = 0;
            Answer(() => exitCode = RunMain("SKIP_REBOOT_CHECK"));

            Assert.Equal(4001, exitCode);
            Assert.Contains("for Windows XP sp3, Vista, Windows 7 or later versions only", Assert.Single(messages));
        }

        [Fact]
        public void APendingFileRenameRequiresAReboot()
        {
            using (RegistryKey sessionManager = Registry.LocalMachine.CreateSubKey(@"System\CurrentControlSet\Control\Session Manager"))
            {
                sessionManager.DeleteValue("PendingFileRenameOperations", false);
                Assert.False(Program.CheckIfRebootIsRequired());

                sessionManager.SetValue("PendingFileRenameOperations", new[] { @"\??\C:\a.tmp", "" });
                try
                {
                    Assert.True(Program.CheckIfRebootIsRequired());
                }
                finally
                {
                    sessionManager.DeleteValue("PendingFileRenameOperations");
                }
            }
        }
    }
}
