/*
 * Holds the product table, what Windows Installer reports installed for each product, and the
 * user's install choices. InitMELVENIXInstallerPackages must run before
 * checkInstalledMELVENIXApplications, or that method loops over an empty table.
 * checkInstalledMELVENIXApplications reads the media through Program, asks Program.msinstaller for
 * every product related to each upgrade code, and only then works out each package's upgrade
 * status. InitMELVENIXRedistPackages runs msiexec, one package at a time, for each prerequisite
 * not yet installed. destinationRootFolders counts installed products under the chosen roots by
 * reading Program.appConfig. SafeNativeMethods looks up a process's parent through ntdll.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using WindowsInstaller;
using WindowsForms_ApplicationsSelections;

namespace WindowsForms_event
{
    /// <summary>
    /// The products this setup knows, what the media and the PC hold of them, and the user's
    /// choices.
    /// </summary>
    class applicationConfigs
    {
        /// <summary>
        /// Filled only by InitMELVENIXInstallerPackages; checkInstalledMELVENIXApplications adds to
        /// each entry's installedPackages.
        /// </summary>
        public List<InstallPackages> MELVENIXInstPkgs = new List<InstallPackages>();
        public List<string> preselectedProducts = new List<string>();
        /// <summary>
        /// Incremented once for each product code returned for each package's upgrade code, and
        /// never reset, so a second checkInstalledMELVENIXApplications call on the same object
        /// counts again.
        /// </summary>
        public int totalNoOfDNVSAppsInstalled;
        public bool bGetApplicationsPackagesProductCodes;
        public destinationRootFolders destinationFolders = new destinationRootFolders();

        /// <summary>
        /// Read when a command is built, since the command line is parsed after this object is
        /// created.
        /// </summary>
        public string msi_install_displayOption
        {
            // A null option falls back to /qb; for example, a test that sets
            // APPLICATIONS_DISPLAYOPTION=/passive gets /passive here.
            get { return Program.CommandArguments.APPLICATIONS_DISPLAYOPTION ?? "/qb"; }
        }

        public string msi_uninstall_displayOption
        {
            get { return Program.CommandArguments.APPLICATIONS_DISPLAYOPTION ?? "/qb"; }
        }

        /// <summary>
        /// Builds the product table once. InstallPackages' constructor checks it against
        /// Program.appConfig, so it can't be built in this constructor.
        /// </summary>
        public void InitMELVENIXInstallerPackages()
        {
            // Later calls return at once, so GetMELVENIXApplicationPackagesNames and others can
            // call this any number of times without duplicating entries.
            if (MELVENIXInstPkgs.Count > 0)
            {
                return;
            }
            // The GUIDs are upgrade codes: checkInstalledMELVENIXApplications hands them to
            // get_RelatedProducts, and the tests build packages with these as their UpgradeCode
            // property.
            MELVENIXInstPkgs.Add(new InstallPackages("{DEE569EF-7770-41C5-B356-93C1D2DB0897}", "FatFree", true, InstallPackages.prod64bitsProp._32bits));
            MELVENIXInstPkgs.Add(new InstallPackages("{E41B6B2A-8491-4570-B0B7-894FDF33B7CC}", "OS-F101", true, InstallPackages.prod64bitsProp._32bits));
            MELVENIXInstPkgs.Add(new InstallPackages("{12294C49-E33E-4BD9-B027-41FA0C24DDD1}", "PET", true, InstallPackages.prod64bitsProp._64bitsOnly));
            MELVENIXInstPkgs.Add(new InstallPackages("{4E1A5C54-1A8A-47D0-8C44-448D10B58485}", "StableLines", true, InstallPackages.prod64bitsProp._32bits));
            MELVENIXInstPkgs.Add(new InstallPackages("{863B5CA1-1C76-4F82-B093-7BB490712850}", "MELVENIX Software License Manager", false, false, InstallPackages.prod64bitsProp._32bits));
            MELVENIXInstPkgs.Add(new InstallPackages("{7E726F61-5443-43CB-B485-058BCEE36D6D}", "MELVENIX Software Application Version Manager", false, false, InstallPackages.prod64bitsProp._32bits));
        }

        /// <summary>
        /// Every product name followed by the separator, so the list ends with one.
        /// </summary>
        public string GetMELVENIXApplicationPackagesNames(string separator)
        {
            InitMELVENIXInstallerPackages();
            // For example, with separator ";" the result is
            // "FatFree;OS-F101;PET;StableLines;MELVENIX Software License Manager;MELVENIX Software
            // Application Version Manager;".
            string names = "";
            foreach (InstallPackages package in MELVENIXInstPkgs)
            {
                names += package.productName + separator;
            }
            return names;
        }

        /// <summary>
        /// Reads the media, adds what Windows Installer reports installed for each upgrade code,
        /// then sets each product's upgrade status.
        /// </summary>
        public void checkInstalledMELVENIXApplications()
        {
            // The media is read before any installed product is collected or any upgrade status is
            // worked out below.
            Program.GetAllProductPackagesProductCodesFromMedia();
            foreach (InstallPackages package in MELVENIXInstPkgs)
            {
                // Every related product code becomes one installedPackages entry, whatever its
                // version, so one upgrade code can yield several entries.
                foreach (string productCode in Program.msinstaller.get_RelatedProducts(package.upgradeCode))
                {
                    InstallPackage packageInstalled = new InstallPackage();
                    packageInstalled.ProductCodeInThisSetup = productCode.ToUpper();
                    // A VersionString that Version cannot parse, such as an empty one, throws
                    // here; this loop has no catch, unlike the status loop below.
                    packageInstalled.ProductVersion = new Version(Program.msinstaller.get_ProductInfo(productCode, "VersionString"));
                    packageInstalled.ProductNameInThisSetup = Program.msinstaller.get_ProductInfo(productCode, "ProductName");
                    packageInstalled.PackageCodeInThisSetup = Program.msinstaller.get_ProductInfo(productCode, "PackageCode");
                    packageInstalled.InstallLocation = Program.msinstaller.get_ProductInfo(productCode, "InstallLocation");
                    packageInstalled.MsiInstallState = Program.msinstaller.get_ProductState(productCode);
                    package.installedPackages.Add(packageInstalled);
                    totalNoOfDNVSAppsInstalled++;
                }
            }
            // A separate pass, so each getUpgradeStatus call runs only after every package has its
            // full installed list.
            foreach (InstallPackages package in MELVENIXInstPkgs)
            {
                try
                {
                    package.getUpgradeStatus();
                }
                catch (Exception exc)
                {
                    // A failing package only shows its message, and the remaining packages are
                    // still checked.
                    MessageBox.Show(exc.Message, Application.ProductName);
                }
            }
        }

        /// <summary>
        /// Installs each prerequisite in the Redists folder that is not installed yet. Returns the
        /// first non-zero msiexec exit code, else 0.
        /// </summary>
        public int InitMELVENIXRedistPackages()
        {
            // Prerequisites are looked for in a Redists folder beside the running executable.
            DirectoryInfo redists = new DirectoryInfo(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "Redists"));
            if (!redists.Exists)
            {
                // With no Redists folder there is nothing to install, and this counts as success.
                return 0;
            }
            foreach (FileInfo redist in redists.GetFiles("*.msi"))
            {
                // A file that is not a readable package makes OpenDatabase throw, and nothing here
                // catches it.
                string productCode = InstallPackages.MsiGetProperty(redist.FullName, "ProductCode");
                // Only msiInstallStateUnknown is treated as not installed; any other state, such
                // as Default, skips the package.
                if (Program.msinstaller.get_ProductState(productCode) != MsiInstallState.msiInstallStateUnknown)
                {
                    continue;
                }
                // The path is quoted for folders with spaces. INSTALLER_DISPLAYOPTION, not
                // APPLICATIONS_DISPLAYOPTION, sets the UI level, with /qb when it is null.
                ProcessStartInfo info = new ProcessStartInfo("msiexec.exe", "/i \"" + redist.FullName + "\" " + (Program.CommandArguments.INSTALLER_DISPLAYOPTION ?? "/qb"));
                info.UseShellExecute = false;
                using (Process process = Process.Start(info))
                {
                    // Waits for each msiexec to finish, so prerequisites install strictly one
                    // after another in GetFiles order.
                    process.WaitForExit();
                    if (process.ExitCode != 0)
                    {
                        // Stops at the first failure: if the second of three packages exits with
                        // 1619, 1619 is returned and the third is never run.
                        return process.ExitCode;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// With no product named on the command line, every product the selection page shows is
        /// preselected.
        /// </summary>
        internal void preselectAllApplications(FormApplicationsSelections form)
        {
            // When bINSTALL_APPLICATION is set, preselectedProducts is left exactly as it is.
            if (Program.CommandArguments.bINSTALL_APPLICATION)
            {
                return;
            }
            foreach (InstallPackages package in MELVENIXInstPkgs)
            {
                // Only products the page lists are added, and names already present are skipped,
                // so repeated calls add nothing twice.
                if (form.productExistsInApplicationsSelectionsDialog(package.productName) && !preselectedProducts.Contains(package.productName))
                {
                    preselectedProducts.Add(package.productName);
                }
            }
        }

        /// <summary>
        /// The root folders new applications are installed in; a root other than the default is
        /// passed to msiexec as INSTALLDIR.
        /// </summary>
        internal class destinationRootFolders
        {
            internal string selectedRootFolder32Bits = defaultRootFolder32Bits();
            internal string selectedRootFolder64Bits = defaultRootFolder64Bits();

            static string defaultRootFolder32Bits()
            {
                // Both defaults end in a backslash, so the StartsWith test below does not match a
                // sibling such as "...\MELVENIX Software2\".
                return Program.ProgramFilesx86() + "\\MELVENIX Software\\";
            }

            static string defaultRootFolder64Bits()
            {
                // If ProgramW6432 is unset, GetEnvironmentVariable gives null and the root becomes
                // just "\MELVENIX Software\".
                return Environment.GetEnvironmentVariable("ProgramW6432") + "\\MELVENIX Software\\";
            }

            internal bool isSelectedRootFolder32BitsDefault()
            {
                // The comparison ignores case but not a trailing backslash: a root typed without
                // the final "\" is not the default.
                return string.Equals(selectedRootFolder32Bits, defaultRootFolder32Bits(), StringComparison.OrdinalIgnoreCase);
            }

            internal bool isSelectedRootFolder64BitsDefault()
            {
                return string.Equals(selectedRootFolder64Bits, defaultRootFolder64Bits(), StringComparison.OrdinalIgnoreCase);
            }

            internal int noOfInstalledProductsUsingSelected32bitsFolder()
            {
                return noOfInstalledProductsUsingFolder(selectedRootFolder32Bits);
            }

            internal int noOfInstalledProductsUsingSelected64bitsFolder()
            {
                return noOfInstalledProductsUsingFolder(selectedRootFolder64Bits);
            }

            static int noOfInstalledProductsUsingFolder(string rootFolder)
            {
                int noOfProducts = 0;
                // The method is static and reads Program.appConfig, not the object that owns these
                // folders, so it counts 0 until checkInstalledMELVENIXApplications has run on that
                // object.
                foreach (InstallPackages package in Program.appConfig.MELVENIXInstPkgs)
                {
                    foreach (InstallPackage packageInstalled in package.installedPackages)
                    {
                        // Entries with no InstallLocation are skipped; the comparison ignores
                        // case, so "c:\program files (x86)\melvenix software\FatFree" counts under
                        // the default 32-bit root.
                        if (packageInstalled.InstallLocation != null && packageInstalled.InstallLocation.StartsWith(rootFolder, StringComparison.OrdinalIgnoreCase))
                        {
                            noOfProducts++;
                        }
                    }
                }
                return noOfProducts;
            }
        }

        internal static class SafeNativeMethods
        {
            /// <summary>
            /// PROCESS_BASIC_INFORMATION, filled by NtQueryInformationProcess.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            internal struct ParentProcessUtilities
            {
                /// <summary>
                /// The field order and IntPtr sizes follow PROCESS_BASIC_INFORMATION on both 32-
                /// and 64-bit processes, and Marshal.SizeOf passes that size to the call.
                /// </summary>
                internal IntPtr Reserved1;
                internal IntPtr PebBaseAddress;
                internal IntPtr Reserved2_0;
                internal IntPtr Reserved2_1;
                internal IntPtr UniqueProcessId;
                internal IntPtr InheritedFromUniqueProcessId;

                [DllImport("ntdll.dll")]
                private static extern int NtQueryInformationProcess(IntPtr processHandle, int processInformationClass, ref ParentProcessUtilities processInformation, int processInformationLength, out int returnLength);

                internal static Process GetParentProcess(int id)
                {
                    // The queried process is disposed here; the returned parent is a separate
                    // Process that the caller must dispose.
                    using (Process process = Process.GetProcessById(id))
                    {
                        ParentProcessUtilities pbi = new ParentProcessUtilities();
                        int returnLength;
                        // 0 is ProcessBasicInformation.
                        int status = NtQueryInformationProcess(process.Handle, 0, ref pbi, Marshal.SizeOf(pbi), out returnLength);
                        // Any non-zero status is thrown as a Win32Exception carrying that value.
                        if (status != 0)
                        {
                            throw new Win32Exception(status);
                        }
                        try
                        {
                            // GetProcessById throws ArgumentException when no running process has
                            // this id, which the catch turns into null.
                            return Process.GetProcessById(pbi.InheritedFromUniqueProcessId.ToInt32());
                        }
                        catch (ArgumentException)
                        {
                            // The parent has exited.
                            return null;
                        }
                    }
                }
            }
        }
    }
}
