/*
 * Walks the wizard pages one at a time and checks which page each button leads to, plus what some
 * pages show. Leave shows a page as Main would, lets a test act on it while it is modal, presses a
 * button and returns Program.nextDialog. Pages share state through Program: nextDialog, the last
 * dialog position, appConfig and the registry. Tests that change the registry or appConfig set
 * them up again before reading, and they remove their registry keys in finally.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using WindowsForms_DestinationFolders;
using WindowsForms_FormSplash;
using WindowsForms_FormWelcome;
using WindowsForms_LicenseAgreement;
using WindowsForms_LicenseManagerConfig;
using WindowsForms_Maintenance;
using Xunit;

namespace WindowsForms_event.Tests
{
    public class WizardTests : InstallerTest
    {
        /// <summary>
        /// Shows the page as Main does, lets prepare act on it, clicks the button and returns the
        /// page Main shows next.
        /// </summary>
        Program.NextDialog Leave(Form page, string button, Action<Form> prepare = null)
        {
            // The page is disposed once its dialog closes, so each call needs a new page instance.
            using (page)
            {
                // Resetting to Splash first means a value left by an earlier page cannot pass as
                // this page's answer.
                Program.nextDialog = Program.NextDialog.Splash;
                Program.GetLastDialogPosition(page);
                Answer(() => page.ShowDialog(), form =>
                {
                    if (prepare != null)
                    {
                        prepare(form);
                    }
                    ButtonOf(form, button).PerformClick();
                });
            }
            return Program.nextDialog;
        }

        [Fact]
        public void EveryPageLeadsWhereItsButtonsSay()
        {
            // On the welcome page Back is disabled, and Next leads to the license agreement.
            Assert.Equal(Program.NextDialog.LicenseAgreement, Leave(new FormWelcome(), "Next >", form => Assert.False(ButtonOf(form, "< Back").Enabled)));
            Assert.Equal(Program.NextDialog.Finished, Leave(new FormWelcome(), "Cancel"));
            Assert.Equal(Program.NextDialog.Welcome, Leave(new FormLicenseAgreement(), "< Back"));
            Assert.Equal(Program.NextDialog.Finished, Leave(new FormLicenseAgreement(), "Cancel"));
            Assert.Equal(Program.NextDialog.DestinationFolder, Leave(new FormMaintenance(), "Next >"));
            // Choosing the uninstall radio button changes where Next leads on the maintenance
            // page.
            Assert.Equal(Program.NextDialog.UninstallApplications, Leave(new FormMaintenance(), "Next >",
                form => form.Controls.OfType<RadioButton>().Single(o => o.Text == "Uninstall applications").Checked = true));
            Assert.Equal(Program.NextDialog.LicenseAgreement, Leave(new FormMaintenance(), "< Back"));
            Assert.Equal(Program.NextDialog.Finished, Leave(new FormMaintenance(), "Cancel"));
            Assert.Equal(Program.NextDialog.ApplicationSelection, Leave(new LicenseManagerConfig(), "Next >"));
            Assert.Equal(Program.NextDialog.DestinationFolder, Leave(new LicenseManagerConfig(), "< Back"));
            Assert.Equal(Program.NextDialog.Finished, Leave(new LicenseManagerConfig(), "Cancel"));
            Assert.Empty(messages);
        }

        [Fact]
        public void ThePageAfterOpensWhereTheLastOneClosed()
        {
            // The welcome page is moved before it closes; the next page is expected to open at
            // that spot.
            Leave(new FormWelcome(), "Next >", form => form.Location = new Point(140, 90));

            Point opened = Point.Empty;
            Leave(new FormMaintenance(), "Cancel", form => opened = form.Location);

            Assert.Equal(new Point(140, 90), opened);
        }

        [Fact]
        public void TheLicenseAgreementIsShownAndMustBeAccepted()
        {
            // Next stays disabled until the agreement box is checked, so the check must come
            // before the click.
            Action<Form> accept = form =>
            {
                FormLicenseAgreement page = (FormLicenseAgreement)form;
                Assert.Contains("License Agreement", page.licenseAgreementText.Text);
                Assert.False(ButtonOf(page, "Next >").Enabled);
                page.checkBoxAgreeToLicense.Checked = true;
            };
            FormLicenseAgreement licenseAgreement = new FormLicenseAgreement();
            // Loaded as Main loads it.
            licenseAgreement.licenseAgreementText.LoadFile(Path.GetDirectoryName(Application.ExecutablePath) + "\\MELVENIX Software - LicenseAgreementText.rtf");
            Assert.Equal(Program.NextDialog.DestinationFolder, Leave(licenseAgreement, "Next >", accept));

            // With one product counted as installed, accepting the agreement leads to maintenance
            // and not to the destination folders.
            Program.appConfig.totalNoOfDNVSAppsInstalled = 1;
            Assert.Equal(Program.NextDialog.MaintenanceSelection, Leave(new FormLicenseAgreement(), "Next >", form => ((FormLicenseAgreement)form).checkBoxAgreeToLicense.Checked = true));
        }

        [Fact]
        public void TheLicenseManagerPageShowsTheInstalledVersionAndServers()
        {
            Package("LicenseManager", LicenseManager, "2.0", "MELVENIX Software License Manager");
            ReadMediaAndInstalled();
            using (LicenseManagerConfig page = new LicenseManagerConfig())
            {
                // Before the license manager is installed, the page shows "Not installed" and says
                // an update is required.
                Program.SetDNVSLicenseManagerUpgradeStatusInLicenseDialog(page);
                Assert.Equal("Not installed", page.labelInstalledVersionMELVENIXSlLicman.Text);
                Assert.Equal("Yes", page.labelUpdateRequiredDNVSLicman.Text);
            }

            Msiexec("/i", Package(OffMedia, LicenseManager, "1.2", "MELVENIX Software License Manager"));
            // A fresh appConfig clears the counts from the first read, so the second read reflects
            // only the new install.
            Program.appConfig = new applicationConfigs();
            ReadMediaAndInstalled();
            // The servers are written to the registry before the page is created; the text box is
            // expected to show the string unchanged.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\MELVENIX Software\License Manager"))
            {
                key.SetValue("LicenseServers", "27000@licserver1;27000@licserver2");
            }
            try
            {
                LicenseManagerConfig page = new LicenseManagerConfig();
                Program.SetDNVSLicenseManagerUpgradeStatusInLicenseDialog(page);
                Leave(page, "Next >", form =>
                {
                    Assert.Equal("1.2", page.labelInstalledVersionMELVENIXSlLicman.Text);
                    Assert.Equal("Yes", page.labelUpdateRequiredDNVSLicman.Text);
                    Assert.Equal("27000@licserver1;27000@licserver2", Field<TextBox>(page, "textBoxLicenseServers").Text);
                });
            }
            finally
            {
                // Deleting the whole tree removes the key created above, so later tests do not see
                // configured servers.
                Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\MELVENIX Software");
            }
        }

        [Fact]
        public void TheDestinationFolderPageCountsTheProductsInAChosenRoot()
        {
            Msiexec("/i", Package(OffMedia, FatFree, "1.0", "FatFree 1.0"), "INSTALLDIR=/opt/Chosen/FatFree");
            ReadMediaAndInstalled();
            // The chosen root differs in case from the install path and ends with a slash, yet the
            // page is expected to count the product installed under it: 1 product.
            Program.appConfig.destinationFolders.selectedRootFolder32Bits = "/opt/chosen/";
            FormDestinationFolders page = new FormDestinationFolders();
            page.destinationFolderPath32bits.Text = Program.appConfig.destinationFolders.selectedRootFolder32Bits;
            page.destinationFolderPath64bits.Text = Program.appConfig.destinationFolders.selectedRootFolder64Bits;

            Assert.Equal(Program.NextDialog.LicenseConfiguration, Leave(page, "Next >", form =>
            {
                Assert.Equal("path used in 1 installed product", page.label32bitsSelectedFolderStatus.Text);
                // Only the 32-bit root was chosen, so the 64-bit status stays empty.
                Assert.Equal("", page.label64bitsSelectedFolderStatus.Text);
            }));
        }

        [Fact]
        public void TheSplashClosesByItself()
        {
            // The splash measures its time from startUpTimer, so the timer is set just before the
            // splash is shown.
            Program.startUpTimer = DateTime.Now;
            using (FormSplash splash = new FormSplash())
            {
                splash.StartPosition = FormStartPosition.CenterScreen;
                // The empty action presses nothing, so the dialog returns only when the splash
                // closes itself.
                Answer(() => splash.ShowDialog(), form => { });
            }

            // The splash is expected to stay between 2 and 10 seconds after the timer start.
            Assert.InRange((DateTime.Now - Program.startUpTimer).TotalSeconds, 2, 10);
            Assert.Empty(messages);
        }
    }
}
