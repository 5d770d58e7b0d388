/*
 * Checks how the program starts: argument checking, the Windows-only check, the reboot check and
 * the parsing of product and display options. Main is private, so it is called through reflection,
 * and its int return is the exit code. Messages that Main shows are read back from messages after
 * the run under Answer. One test changes a machine-wide registry value and always removes it
 * again.
 */
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using Xunit;

namespace WindowsForms_event.Tests
{
    public class StartupTests : InstallerTest
    {
        /// <summary>
        /// The string array is wrapped in an object array so that Invoke passes it as Main's single
        /// parameter and not as separate arguments.
        /// </summary>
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
            // The usage message lists the product names the program knows, separated by commas.
            Assert.Contains("FatFree, OS-F101, PET, StableLines, MELVENIX Software License Manager", messages[0]);
        }

        [Fact]
        public void ANonWindowsSystemExits4001AfterItsMessage()
        {
            int exitCode = 0;
            // This argument is valid, so the run goes on to the operating-system check; the test
            // expects exit code 4001 and the Windows-only message there.
            Answer(() => exitCode = RunMain("SKIP_REBOOT_CHECK"));

            Assert.Equal(4001, exitCode);
            Assert.Contains("for Windows XP sp3, Vista, Windows 7 or later versions only", Assert.Single(messages));
        }

        [Fact]
        public void APendingFileRenameRequiresAReboot()
        {
            // CreateSubKey opens the key or creates it, which needs write access to the local
            // machine hive.
            using (RegistryKey sessionManager = Registry.LocalMachine.CreateSubKey(@"System\CurrentControlSet\Control\Session Manager"))
            {
                // Passing false lets the delete succeed when the value is absent, so the test
                // starts from a known state.
                sessionManager.DeleteValue("PendingFileRenameOperations", false);
                Assert.False(Program.CheckIfRebootIsRequired());

                // A string array is stored as a multi-string value, which is the form the reboot
                // check reads.
                sessionManager.SetValue("PendingFileRenameOperations", new[] { @"\??\C:\a.tmp", "" });
                try
                {
                    Assert.True(Program.CheckIfRebootIsRequired());
                }
                finally
                {
                    // Removing the value in finally keeps later tests and the machine from seeing
                    // a pending rename.
                    sessionManager.DeleteValue("PendingFileRenameOperations");
                }
            }
        }

        [Fact]
        public void TheCommandLineNamesProductsAndOptions()
        {
            // The product names differ in case and spacing from the real names, yet are expected
            // to match "FatFree" and "PET".
            Program.CommandArguments = new Program.commandArguments(new[] { "INSTALL_APPLICATION=fatfree, PET", "SKIP_REBOOT_CHECK", "APPLICATIONS_DISPLAYOPTION=/qn" });
            Package("FatFree", FatFree, "2.0", "FatFree 2.0");
            Package("PET", PET, "2.0", "PET 2.0");
            ReadMediaAndInstalled();
            // Preselection from the command line is applied only after the media have been read,
            // because it works on the products found there.
            InstallPackages.setCheckStateFromListOfPreselectedApps();

            Assert.True(Program.CommandArguments.bINSTALL_APPLICATION);
            Assert.False(Program.CommandArguments.bDoRebootCheck);
            Assert.Equal(new[] { "FatFree", "PET" }, Program.JobsInQueueQ._jobInQueue.Select(o => o.productName).ToArray());
            // The display option is appended to the arguments of the product's last setup command.
            Assert.EndsWith(" /qn", Product("PET").setupCommands().Last().Arguments);

            // A product name unknown to the media makes the whole argument set invalid and shows
            // the usage message.
            Answer(() => Assert.False(new Program.commandArguments(new[] { "INSTALL_APPLICATION=FatFree,Genie" }).bOnlyValidArguments));
            Assert.StartsWith("Command argument not valid: INSTALL_APPLICATION=FatFree,Genie", Assert.Single(messages));
        }
    }
}
