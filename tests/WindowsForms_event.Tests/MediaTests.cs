/*
 * Checks how the installer reads its install media and the installed products, using packages
 * built by the shared test base. Each test writes packages onto the media with Package or installs
 * them with Msiexec, then calls ReadMediaAndInstalled and inspects the per-product InstallPackages
 * that Product returns. Packages created with OffMedia are installed but absent from the media, so
 * the media can hold a different version of the same product. The assertions cover the package
 * properties, the installed count, the upgrade status text and the node flags that later drive the
 * selection tree.
 */
using System;
using System.IO;
using WindowsInstaller;
using Xunit;

namespace WindowsForms_event.Tests
{
    public class MediaTests : InstallerTest
    {
        [Fact]
        public void PackagesOnTheMediaLandInTheirProducts()
        {
            // The returned path is kept so the test can later match it against MsiSetupFilePath on
            // the package the reader found.
            string fatFree = Package("FatFree", FatFree, "2.0.1", "FatFree 2.0", "{0A000000-0000-0000-0000-000000000001}", "{0B000000-0000-0000-0000-000000000001}");
            Package("LicenseManager", LicenseManager, "3.1", "MELVENIX Software License Manager");

            ReadMediaAndInstalled();

            InstallPackage package = Assert.Single(Product("FatFree").instnewPackage);
            Assert.Equal(new Version(2, 0, 1), package.ProductVersion);
            Assert.Equal("FatFree 2.0", package.ProductNameInThisSetup);
            Assert.Equal("{0A000000-0000-0000-0000-000000000001}", package.ProductCodeInThisSetup);
            Assert.Equal("{0B000000-0000-0000-0000-000000000001}", package.PackageCodeInThisSetup);
            Assert.Equal(fatFree, package.MsiSetupFilePath);
            // Version "3.1" is parsed into a two-part Version, so it must equal new Version(3, 1)
            // and not 3.1.0.
            Assert.Equal(new Version(3, 1), Assert.Single(Product("MELVENIX Software License Manager").instnewPackage).ProductVersion);
            // A product with nothing on the media still has an entry, with an empty instnewPackage
            // list and not a missing one.
            Assert.Empty(Product("PET").instnewPackage);
        }

        [Fact]
        public void AnX64PackageOfA32BitProductIsRefused()
        {
            // Only the template differs from an accepted package; the test expects an x64 template
            // on this product to be reported and dropped.
            Package("OS-F101", OSF101, "1.0", "OS-F101 1.0", template: "x64;1033");

            Answer(ReadMediaAndInstalled);

            Assert.Contains("Product OS-F101 1.0 has incorrect template: x64;1033", messages);
            Assert.Empty(Product("OS-F101").instnewPackage);
        }

        [Fact]
        public void InstalledProductsAreComparedWithTheMedia()
        {
            // Version 1.0 is installed but kept off the media, while 2.0 is placed on it, so one
            // product has an installed package and a newer media package.
            Msiexec("/i", Package(OffMedia, LicenseManager, "1.0", "MELVENIX Software License Manager"));
            Package("LicenseManager", LicenseManager, "2.0", "MELVENIX Software License Manager");
            Msiexec("/i", Package("VersionManager", VersionManager, "1.5", "MELVENIX Software Application Version Manager"));
            Package("StableLines", StableLines, "1.0", "StableLines 1.0");

            ReadMediaAndInstalled();

            InstallPackages licenseManager = Product("MELVENIX Software License Manager");
            InstallPackage installed = Assert.Single(licenseManager.installedPackages);
            Assert.Equal(new Version(1, 0), installed.ProductVersion);
            Assert.Equal(MsiInstallState.msiInstallStateDefault, installed.MsiInstallState);
            // Two products were installed through Msiexec above (license manager 1.0 and version
            // manager 1.5), so the count is 2; the media-only product adds nothing.
            Assert.Equal(2, Program.appConfig.totalNoOfDNVSAppsInstalled);
            Assert.True(licenseManager.nodeProp.thisIsANewerVersion);
            Assert.True(licenseManager.nodeProp.productCanBeInstalled());
            Assert.True(Product("MELVENIX Software Application Version Manager").nodeProp.installed);
            // The version manager on the media has the same version as the installed one, so the
            // test expects it to be unavailable for install.
            Assert.False(Product("MELVENIX Software Application Version Manager").nodeProp.productCanBeInstalled());
            // The status string starts with three spaces; the product is on the media but was
            // never installed.
            Assert.Equal("   (Not installed)", Product("StableLines").upgradeStatusValueString());
        }

        [Fact]
        public void AnOlderInstalledVersionMakesTheMediaANewVersion()
        {
            Msiexec("/i", Package(OffMedia, FatFree, "1.0", "FatFree 1.0"));
            Package("FatFree", FatFree, "2.0", "FatFree 2.0");

            ReadMediaAndInstalled();

            // An installed 1.0 against a 2.0 on the media yields the new-version status, and the
            // product starts checked.
            Assert.Equal("   (New version)", Product("FatFree").upgradeStatusValueString());
            Assert.True(Product("FatFree").nodeProp._checked);
        }

        [Fact]
        public void AProductMissingFromTheMediaIsDisabled()
        {
            Package("FatFree", FatFree, "2.0", "FatFree 2.0");

            ReadMediaAndInstalled();

            // Only one product is on the media, so another known product is disabled and says so
            // in its status.
            Assert.True(Product("PET").nodeProp.disabled);
            Assert.Equal("   (no new packages exist on install media)", Product("PET").upgradeStatusValueString());
            Assert.False(Product("FatFree").nodeProp.disabled);
        }

        [Fact]
        public void MissingPrerequisitesAreInstalled()
        {
            // Each package gets a fresh GUID for its first ID argument, so these two packages do
            // not clash with the fixed product IDs used by other tests.
            Package("Redists", Guid.NewGuid().ToString("B"), "1.0", "Runtime A", "{0C000000-0000-0000-0000-000000000001}");
            // The second runtime is installed beforehand with its own INSTALLDIR, so the test can
            // later see that its install location is unchanged.
            Msiexec("/i", Package("Redists", Guid.NewGuid().ToString("B"), "1.0", "Runtime B", "{0C000000-0000-0000-0000-000000000002}"), "INSTALLDIR=/opt/RuntimeB");

            // A return of 0 is the expected result when the one missing runtime is installed.
            Assert.Equal(0, Program.appConfig.InitMELVENIXRedistPackages());

            Assert.Equal(MsiInstallState.msiInstallStateDefault, Program.msinstaller.get_ProductState("{0C000000-0000-0000-0000-000000000001}"));
            // The already installed runtime still reports the location given at its own install.
            Assert.Equal("/opt/RuntimeB", Program.msinstaller.get_ProductInfo("{0C000000-0000-0000-0000-000000000002}", "InstallLocation"));
        }
    }
}
