/*
 * xUnit tests that drive the installer's wizard pages end to end through InstallerTest's Answer
 * helper. Each test sets Program.CommandArguments, builds packages on the media or in OffMedia,
 * and installs some of them beforehand with the msiexec on PATH. Each then reads the media and
 * installed products, as Main does, and clicks through the pages. The checks cover
 * Program.nextDialog, the results the page lists, and the product states Windows Installer then
 * reports.
 */
using System.Linq;
using System.Windows.Forms;
using WindowsForms_ApplicationsSelections;
using WindowsForms_ReadyToInstall;
using WindowsForms_Uninstall;
using WindowsInstaller;
using Xunit;

namespace WindowsForms_event.Tests
{
    public class InstallTests : InstallerTest
    {
        /// <summary>
        /// Shows the ready-to-install page as Main does, with answer acting on it.
        /// </summary>
        void ShowReadyToInstall(System.Action<Form> answer)
        {
            // The page is disposed once the dialog closes; positioning it first mirrors what Main
            // does before showing it.
            using (FormReadyToInstall page = new FormReadyToInstall())
            {
                Program.GetLastDialogPosition(page);
                Answer(() => page.ShowDialog(), answer);
            }
        }

        /// <summary>
        /// ButtonOf throws unless exactly one button on the page carries each text.
        /// </summary>
        static void Install(Form page)
        {
            ButtonOf(page, "Install").PerformClick();
            ButtonOf(page, "Finish").PerformClick();
        }

        [Fact]
        public void AChosenProductIsInstalled()
        {
            // Gives msi_install_displayOption /passive in place of its /qb default.
            Program.CommandArguments = new Program.commandArguments(new[] { "APPLICATIONS_DISPLAYOPTION=/passive" });
            Package("FatFree", FatFree, "2.0", "FatFree 2.0");
            ReadMediaAndInstalled();
            using (FormApplicationsSelections page = new FormApplicationsSelections())
            {
                // Clicking Next accepts whatever selection the page opens with.
                Answer(() => page.ShowDialog(), form => ButtonOf(form, "Next >").PerformClick());
            }

            ShowReadyToInstall(Install);

            Assert.Equal(Program.NextDialog.Finished, Program.nextDialog);
            // A fresh object is needed: InitMELVENIXInstallerPackages would return early on the
            // filled table, and the installed product would be added to the old lists again,
            // making the count below 2.
            Program.appConfig = new applicationConfigs();
            ReadMediaAndInstalled();
            Assert.True(Product("FatFree").nodeProp.installed);
            // Exactly one related product is expected: the FatFree just installed.
            Assert.Equal(1, Program.appConfig.totalNoOfDNVSAppsInstalled);
        }

        [Fact]
        public void ASharedProductCodeIsUninstalledBeforeItsNewPackageIsInstalled()
        {
            // Both packages share this product code but carry package codes ending 01 and 02, so
            // the new package cannot simply be installed over the old one.
            const string productCode = "{0D000000-0000-0000-0000-000000000001}";
            Msiexec("/i", Package(OffMedia, LicenseManager, "2.0", "MELVENIX Software License Manager", productCode, "{0E000000-0000-0000-0000-000000000001}"));
            Package("LicenseManager", LicenseManager, "2.0", "MELVENIX Software License Manager", productCode, "{0E000000-0000-0000-0000-000000000002}");
            ReadMediaAndInstalled();
            // The media package must be seen as a minor upgrade of the installed one before the
            // wizard runs.
            Assert.True(Product("MELVENIX Software License Manager").nodeProp.productMinorUpgrade);
            // The selection page is only constructed and disposed, never shown.
            new FormApplicationsSelections().Dispose();

            ShowReadyToInstall(form =>
            {
                Install(form);
                // Two successful msiexec runs are listed for the one product.
                Assert.Equal(new[] { "MELVENIX Software License Manager: exit code 0", "MELVENIX Software License Manager: exit code 0" },
                    Field<ListBox>(form, "listBoxResults").Items.Cast<string>().ToArray());
            });

            // The package code on record is now the media's (…02), so the media package replaced
            // the installed one.
            Assert.Equal("{0E000000-0000-0000-0000-000000000002}", Program.msinstaller.get_ProductInfo(productCode, "PackageCode"));
        }

        [Fact]
        public void TheCheckedApplicationIsUninstalled()
        {
            Msiexec("/i", Package(OffMedia, FatFree, "1.0", "FatFree 1.0", "{0F000000-0000-0000-0000-000000000001}"));
            Msiexec("/i", Package(OffMedia, StableLines, "1.0", "StableLines 1.0", "{0F000000-0000-0000-0000-000000000002}"));
            ReadMediaAndInstalled();

            using (FormUninstall page = new FormUninstall())
            {
                Program.GetLastDialogPosition(page);
                Answer(() => page.ShowDialog(), form =>
                {
                    CheckedListBox installed = Field<CheckedListBox>(form, "checkedListBoxInstalledApplications");
                    // Uninstall stays disabled until an application is checked.
                    Assert.False(ButtonOf(form, "Uninstall").Enabled);
                    installed.SetItemChecked(installed.Items.IndexOf("FatFree 1.0"), true);
                    ButtonOf(form, "Uninstall").PerformClick();
                    ButtonOf(form, "Finish").PerformClick();
                });
            }

            Assert.Equal(MsiInstallState.msiInstallStateUnknown, Program.msinstaller.get_ProductState("{0F000000-0000-0000-0000-000000000001}"));
            // The unchecked product must still be installed.
            Assert.Equal(MsiInstallState.msiInstallStateDefault, Program.msinstaller.get_ProductState("{0F000000-0000-0000-0000-000000000002}"));
        }

        [Fact]
        public void UnattendedInstallsTheNamedProductAndCloses()
        {
            Program.CommandArguments = new Program.commandArguments(new[] { "INSTALL_APPLICATION=StableLines", "INSTALL_APPLICATIONS_AND_EXIT" });
            Package("FatFree", FatFree, "2.0", "FatFree 2.0", "{10000000-0000-0000-0000-000000000001}");
            Package("StableLines", StableLines, "2.0", "StableLines 2.0", "{10000000-0000-0000-0000-000000000002}");
            ReadMediaAndInstalled();

            // The answer does nothing, so the page has to finish and close by itself; otherwise
            // Answer's 30-second deadline adds "timed out" to messages.
            ShowReadyToInstall(form => { });

            // An empty list means no message box appeared and the page did not time out.
            Assert.Empty(messages);
            Assert.Equal(Program.NextDialog.Finished, Program.nextDialog);
            Assert.Equal(MsiInstallState.msiInstallStateDefault, Program.msinstaller.get_ProductState("{10000000-0000-0000-0000-000000000002}"));
            // FatFree is on the media but was not named, so it must not be installed.
            Assert.Equal(MsiInstallState.msiInstallStateUnknown, Program.msinstaller.get_ProductState("{10000000-0000-0000-0000-000000000001}"));
        }
    }
}
