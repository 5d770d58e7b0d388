/*
 * Groups everything known about one product, identified by upgrade code and name: the MSI packages
 * found on the install media (instnewPackage) and the packages already installed
 * (installedPackages). The expected flow is construction, then AddNewInstallPackage for each MSI
 * file, then getUpgradeStatus, which sets flags on nodeProp. upgradeStatusValueString and
 * setupCommands then read those flags. uniqueProductCodeInEachVersion picks one of two comparison
 * strategies throughout: one keyed on version against the single setup, the other on matching
 * product and package codes per installed package. setupCommands turns the result into ordered
 * msiexec (or setup.exe) launch descriptions, and setCheckStateFromListOfPreselectedApps queues
 * preselected products through the shared Program state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using WindowsInstaller;
using WindowsForms_ApplicationsSelections;
using System.Reflection;

namespace WindowsForms_event
{
    partial class InstallPackages : IComparable<InstallPackages>
    {
        /// <summary>
        /// Selects the branch taken in getUpgradeStatus, setupCommands, otherVersionsInstalled and
        /// InstallPackage.ProductNameInThisSetupIncludingVersion.
        /// </summary>
        public bool uniqueProductCodeInEachVersion;
        public bool productNameContainsVersion { get; set; }
        /// <summary>
        /// Filled by AddNewInstallPackage. Most methods expect exactly one entry and throw or
        /// disable the product otherwise.
        /// </summary>
        public List<InstallPackage> instnewPackage;
        public List<InstallPackage> installedPackages;

        /// <summary>
        /// _64bitsOnly disables the product on a 32-bit OS and selects the 64-bit root folder in
        /// getInstalldir. _32bitsExistIn64bits clears defaultInheritCheck on a 64-bit OS.
        /// </summary>
        public enum prod64bitsProp
        {
            _32bits = 0,
            _64bitsOnly,
            _32bitsExistIn64bits
        }

        public string upgradeCode { get; set; }
        public prod64bitsProp product64bitsProp { get; set; }
        public string productName { get; set; }
        public nodePropProduct nodeProp;

        /// <summary>
        /// Returns null when the list is null or empty, because the loop does not run. With more
        /// than one setup, the node is disabled before the throw, so a caller that catches the
        /// exception still finds the product unselectable.
        /// </summary>
        public Version get_productVersionInThisSetup()
        {
            if (instnewPackage == null)
            {
                return null;
            }

            if (instnewPackage.Count > 1)
            {
                nodeProp.disabled = true;
                throw new Exception("ERROR: More than one setup for product \"" + productName + "\" exists in installation media subfolders." + 
                    "\n\nIf you continue, this product will not be available for selection!");
            }
            else
            {
                // Count is 0 or 1 here, so this returns the only package's version.
                foreach (InstallPackage packageNew in instnewPackage)
                {
                    return packageNew.ProductVersion;
                }
            }
            return null;
        }

        public int get_no_Of_InstalledPackages()
        {
            if (installedPackages != null)
            {
                return installedPackages.Count;
            }
            return 0;
        }

        /// <summary>
        /// Requires exactly one new package and throws otherwise. Any uninstall entries are added
        /// before the install entry. Example: with unique codes and a minor upgrade, an installed
        /// package with the same product code but package code A, and a new package with code B,
        /// give "/x "{product}"" followed by "/i "path" INSTALLDIR=… options".
        /// </summary>
        public List<ProcessStartInfo> setupCommands()
        {
            List<ProcessStartInfo> setupCommands = new List<ProcessStartInfo>();

            if (instnewPackage == null)
            {
                throw new Exception("No setup exists!");
            }
            if (instnewPackage.Count == 0)
            {
                throw new Exception("No setup exists!");
            }
            if (instnewPackage.Count > 1)
            {
                throw new Exception("More than on setup exists!");
            }
            foreach (InstallPackage packageNew in instnewPackage)
            {
                if (uniqueProductCodeInEachVersion)
                {
                    // Outside a minor upgrade nothing is uninstalled here, and the install runs
                    // over whatever is present.
                    if (this.nodeProp.productMinorUpgrade)
                    {
                        foreach (InstallPackage packageInstalled in installedPackages)
                        {
                            if (packageInstalled.PackageCodeInThisSetup != packageNew.PackageCodeInThisSetup && 
                                packageInstalled.ProductCodeInThisSetup == packageNew.ProductCodeInThisSetup)
                            {
                                ProcessStartInfo uninstallInfo = GetMsiCommandObj(packageNew);
                                uninstallInfo.Arguments = "/x \"" + packageInstalled.ProductCodeInThisSetup + "\" " + Program.appConfig.msi_uninstall_displayOption;
                                setupCommands.Add(uninstallInfo);
                            }
                        }
                    }

                    ProcessStartInfo info = GetMsiCommandObj(packageNew);
                    info.Arguments = "/i \"" + packageNew.MsiSetupFilePath + "\" " + getInstalldir() + getmsiInstallCommandArgs();
                    setupCommands.Add(info);
                }
                else
                {
                    // This product is installed by the setup.exe next to its MSI rather than
                    // through msiexec, and no uninstall entries are produced for it.
                    if (productName == "Sesam Explorer")
                    {
                        ProcessStartInfo info = new ProcessStartInfo();
                        info.FileName = System.IO.Path.GetDirectoryName(packageNew.MsiSetupFilePath) + "\\setup.exe";
                        info.WorkingDirectory = packageNew.SetupFolderName;
                        info.Verb = productName;
                        info.UseShellExecute = false;
                        info.Arguments = "/v/qb";
                        setupCommands.Add(info);
                    }
                    else
                    {
                        // Every installed package whose package code differs from the new one is
                        // removed first, whatever its version. An identical package code is left
                        // alone, and the install entry is still added.
                        foreach (InstallPackage packageInstalled in installedPackages)
                        {
                            if (packageInstalled.PackageCodeInThisSetup != packageNew.PackageCodeInThisSetup)
                            {
                                ProcessStartInfo uninstallInfo = GetMsiCommandObj(packageNew);
                                uninstallInfo.Arguments = "/x \"" + packageInstalled.ProductCodeInThisSetup + "\" " + Program.appConfig.msi_uninstall_displayOption;
                                setupCommands.Add(uninstallInfo);
                            }
                        }

                        ProcessStartInfo info = GetMsiCommandObj(packageNew);
                        info.Arguments = "/i \"" + packageNew.MsiSetupFilePath + "\" " + getInstalldir() + getmsiInstallCommandArgs();
                        setupCommands.Add(info);
                    }
                }
                return setupCommands;
            }
            return null;
        }

        /// <summary>
        /// Preselectes all packages in the preselectedProductList
        /// - Adds job in queue
        /// - Cecks only one product per selected product!
        /// </summary>
        public static void setCheckStateFromListOfPreselectedApps()
        {
            foreach (InstallPackages packages in Program.appConfig.MELVENIXInstPkgs)
            {
                if (Program.appConfig.preselectedProducts.Contains(packages.productName, StringComparer.InvariantCultureIgnoreCase))
                {
                    packages.nodeProp.setNewState(true, false);
                    if (packages.nodeProp.productCanBeInstalled() && packages.nodeProp._checked)
                    {
                        Program.jobInQueue newJobInQueue = new Program.jobInQueue();
                        newJobInQueue.productName = packages.productName;
                        // Uses the first new package's name. The preceding checks are expected to
                        // ensure one exists.
                        newJobInQueue.productNameInThisSetup = packages.instnewPackage.FirstOrDefault().ProductNameInThisSetup;

                        // Prevent multiple instances of the same product to be added
                        if (Program.JobsInQueueQ._jobInQueue
                            .Find(o => o.productName == newJobInQueue.productName) == null)
                        {
                            Program.JobsInQueueQ.Add(newJobInQueue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The leading space keeps the options apart from the preceding INSTALLDIR text. For
        /// "GeniE", ADDLOCAL=ALL asks msiexec to install all features.
        /// </summary>
        public string getmsiInstallCommandArgs()
        {
            switch (productName)
            {
                case "GeniE":
                    return " " + Program.appConfig.msi_install_displayOption + " ADDLOCAL=ALL";
                default:
                    return " " + Program.appConfig.msi_install_displayOption;
            }
        }

        /// <summary>
        /// Returns an empty string when the default root folder is selected, so msiexec keeps the
        /// package's own default location. Otherwise it returns INSTALLDIR="X" for selected folder
        /// X. Only _64bitsOnly products use the 64-bit root; both other values use the 32-bit root.
        /// </summary>
        public string getInstalldir()
        {
            string dir;
            if (product64bitsProp == prod64bitsProp._64bitsOnly)
            {
                if (Program.appConfig.destinationFolders.isSelectedRootFolder64BitsDefault())
                {
                    return "";
                }
                dir = Program.appConfig.destinationFolders.selectedRootFolder64Bits;
            }
            else
            {
                if (Program.appConfig.destinationFolders.isSelectedRootFolder32BitsDefault())
                {
                    return "";
                }
                dir = Program.appConfig.destinationFolders.selectedRootFolder32Bits;
            }
            return "INSTALLDIR=\"" + dir + "\"";
        }

        /// <summary>
        /// Creates a msiexec.exe ProcessStartInfo Object
        /// </summary>
        public ProcessStartInfo GetMsiCommandObj(InstallPackage installPkgCurrent)
        {
            ProcessStartInfo info = new ProcessStartInfo
            {
                FileName = "msiexec.exe",
                WorkingDirectory = installPkgCurrent.SetupFolderName,
                Verb = productName,
                UseShellExecute = false
            };
            return info;
        }

        /// <summary>
        /// True when an installed version differs from a new one, or when nothing new exists but
        /// something is installed. Example: new 2.0 with installed 1.0 gives true, and new 2.0 with
        /// installed 2.0 gives false. The branch and, in the else branch, the installed count come
        /// from installPkgs, while the loops use this object's lists.
        /// </summary>
        public bool otherVersionsInstalled(InstallPackages installPkgs)
        {
            if (installPkgs.uniqueProductCodeInEachVersion)
            {
                if(installedPackages.Count == 0)
                {
                    return false;
                }
                if (instnewPackage.Count == 0 && installedPackages.Count > 0)
                {
                    return true;
                }
                foreach (InstallPackage packageNew in instnewPackage)
                {
                    foreach (InstallPackage packageInst in installedPackages)
                    {
                        if (packageNew.ProductVersion != packageInst.ProductVersion)
                        {
                            return true;
                        }
                    }
                }
            }
            else
            {
                if (instnewPackage.Count == 0)
                {
                    if (installPkgs.installedPackages.Count > 0)
                        return true;
                }
                else
                {
                    foreach (InstallPackage packageNew in instnewPackage)
                    {
                        foreach (InstallPackage packageInst in installedPackages)
                        {
                            if (packageNew.ProductVersion != packageInst.ProductVersion)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Asks Windows Installer, through its COM ProgID, for every product related to the upgrade
        /// code, and returns the highest VersionString. Version compares fields numerically, so
        /// 1.10 beats 1.2. Returns null when the ProgID is not registered or nothing is related.
        /// Any exception, such as an unparsable version, is shown in a message box titled with the
        /// method name, and null is returned.
        /// </summary>
        static Version getInstalledVersions(string UpgradeCode)
        {
            Version ret = null;
            try
            {
                Type t = Type.GetTypeFromProgID("WindowsInstaller.Installer");

                if (t == null)
                {
                    return null;
                }

                Installer objMsi = (Installer)Activator.CreateInstance(t);

                StringList lstRelatedProducts = objMsi.get_RelatedProducts(UpgradeCode);

                foreach (string productCode in lstRelatedProducts)
                {
                    Version version = new Version(objMsi.get_ProductInfo(productCode, "VersionString"));
                    if (version != null)
                    {
                        if (ret == null)
                        {
                            ret = version;
                        }
                        else if (ret.CompareTo(version) < 0)
                        {
                            ret = version;
                        }
                    }
                }
                return ret;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, MethodBase.GetCurrentMethod().Name);
                return null;
            }
        }

        /// <summary>
        /// Checks run in a fixed priority: installed, disabled, minor upgrade, 64-bit duplicate,
        /// then newer-version flags. An earlier flag hides every later one. Anything unmatched
        /// reads "(Not installed)", including a product with unique codes that is not a newer
        /// version.
        /// </summary>
        public string upgradeStatusValueString()
        {
            if (nodeProp.installed)
            {
                switch (productName)
                {
                    case "Sesam Explorer":
                        // The tooltip text is set only by getUpgradeStatus for this product, so
                        // the special text appears after that method has found a related installed
                        // version.
                        if (Program.SesamExplorerToolTipText.Length > 0)
                        {
                            return "(This is the current Sesam install version. For more information see readme.pdf found on the install media)";
                        }
                        break;
                }
                return "   (Installed)";
            }
            else if (nodeProp.disabled)
            {
                return "   (no new packages exist on install media)";
            }
            else if (nodeProp.productMinorUpgrade)
            {
                return "   (Upgrade, same version)";
            }
            else if (this.nodeProp.defaultInheritCheck == false)
            {
                return "   (New version, exists in 64 bits version)";
            }
            else if (this.uniqueProductCodeInEachVersion == true)
            {
                if ( nodeProp.thisIsANewerVersion == true)
                {
                    return "   (New version)";
                }
            }
            else
            {
                if (nodeProp.aNewerVersionIsInstalled)
                {
                    return "   (A newer version is installed on this PC)";
                }
            }
            return "   (Not installed)";
        }

        /// <summary>
        /// Flags on nodeProp are only ever set to true here, never cleared, so calling this twice
        /// on changed lists can leave stale flags.
        /// </summary>
        public void getUpgradeStatus()
        {
            // A product with no setup, or a 64-bit-only product on a 32-bit OS, is disabled but
            // still evaluated below.
            if (instnewPackage.Count == 0 ||
                (Environment.Is64BitOperatingSystem == false && this.product64bitsProp.CompareTo(prod64bitsProp._64bitsOnly)==0))
            {
                this.nodeProp.disabled = true;
            }

            // The early return applies only when the installed list is null and exactly one setup
            // exists. Other null cases continue into the loops.
            if (installedPackages == null)
            {
                if (instnewPackage.Count == 1)
                {//*** All new packages
                    this.nodeProp.installed = false;
                    return;
                }
            }

            if (uniqueProductCodeInEachVersion)
            {
                foreach (InstallPackage packageNew in instnewPackage)
                {
                    foreach (InstallPackage packageInstalled in installedPackages)
                    {
                        if (packageNew.PackageCodeInThisSetup == packageInstalled.PackageCodeInThisSetup)
                        {
                            this.nodeProp.installed = true;
                        }
                    }

                    this.nodeProp.uniqueProductCodeInEachVersionP = true;

                    bool oldVersionExists = false;
                    bool thisIsANewerVersion = false;
                    // This can throw when more than one setup exists, and the exception leaves
                    // this method.
                    Version versionInThisSetup = this.get_productVersionInThisSetup();
                    foreach (InstallPackage packageInstalled in installedPackages)
                    {
                        // Same version with a different package code marks a minor upgrade, which
                        // is preselected.
                        if (packageNew.ProductVersion == packageInstalled.ProductVersion &&
                              packageNew.PackageCodeInThisSetup != packageInstalled.PackageCodeInThisSetup)
                        {
                            this.nodeProp.productMinorUpgrade = true;
                            this.nodeProp._checked = true;
                        }
                        // The local thisIsANewerVersion records that an installed version is above
                        // the setup's. oldVersionExists records one below it.
                        if (packageInstalled.ProductVersion.CompareTo(versionInThisSetup) > 0)
                        {
                            thisIsANewerVersion = true;
                        }
                        if (packageInstalled.ProductVersion.CompareTo(versionInThisSetup) < 0)
                        {
                            oldVersionExists = true;
                        }
                    }
                    // Marked as newer and preselected only if some installed version is older and
                    // none is newer. Example: setup 2.0 with installed 1.0 qualifies, but with
                    // installed 1.0 and 3.0 it does not.
                    if (oldVersionExists && !thisIsANewerVersion)
                    {
                        this.nodeProp.thisIsANewerVersion = true;
                        this.nodeProp._checked = true;
                    }
                }
            }
            else
            {                
                // Each installed package is compared with all new packages. Flags set for one
                // installed package stay set for the rest.
                foreach (InstallPackage installedPackageCurrent in installedPackages)
                {
                    // Counts as installed only when both package code and product code match.
                    InstallPackage findPackages =
                        instnewPackage.Find(o => (o.PackageCodeInThisSetup == installedPackageCurrent.PackageCodeInThisSetup) &&
                                                    o.ProductCodeInThisSetup == installedPackageCurrent.ProductCodeInThisSetup);
                    if (findPackages != null)
                    {
                        nodeProp.installed = true;
                    }

                    findPackages = instnewPackage.Find(o =>
                        o.PackageCodeInThisSetup != installedPackageCurrent.PackageCodeInThisSetup &&
                        o.ProductVersion == installedPackageCurrent.ProductVersion &&
                        o.ProductCodeInThisSetup == installedPackageCurrent.ProductCodeInThisSetup);
                    // Same product code and version with a different package code is a minor
                    // upgrade. Unlike the other branch, this does not preselect it.
                    if (findPackages != null)
                    {
                        nodeProp.productMinorUpgrade = true;
                    }

                    foreach (InstallPackage packageNew in instnewPackage)
                    {
                        if (installedPackageCurrent.ProductVersion.CompareTo(packageNew.ProductVersion) > 0)
                        {
                            this.nodeProp.aNewerVersionIsInstalled = true;
                        }      
                    }

                    // The newer-version test is skipped once any installed package is found to be
                    // newer than a setup.
                    if (nodeProp.aNewerVersionIsInstalled == false)
                    {
                        foreach (InstallPackage packageNew in instnewPackage)
                        {
                            if (installedPackageCurrent.ProductVersion.CompareTo(packageNew.ProductVersion) < 0)
                            {
                                this.nodeProp.thisIsANewerVersion = true;
                            }
                        }
                    }

                    // This product always shows as installed when a related version exists. It is
                    // preselected only when a setup has exactly the installed version.
                    if (productName == "Sesam Explorer")
                    {
                        if (nodeProp.aNewerVersionIsInstalled)
                        {
                            Program.SesamExplorerToolTipText = "A newer version of Sesam Explorer is already installed.";
                            nodeProp.installed = true;
                        }
                        else if (nodeProp.thisIsANewerVersion)
                        {
                            Program.SesamExplorerToolTipText = "One version of Sesam Explorer is already installed. Upgrade is not possible.";
                            nodeProp.installed = true;
                            findPackages = instnewPackage.Find(o =>
                                o.ProductVersion == installedPackageCurrent.ProductVersion);
                            if (findPackages != null)
                            {
                                Program.SesamExplorerToolTipText = "Same version of Sesam Explorer is already installed. Check for upgrade";
                                nodeProp._checked = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Defaults ProductNameContainsVersion to true.
        /// </summary>
        public InstallPackages(string UpgradeCode,
            string ProductName,
            bool UniqueProductCodeInEachVersion,
            prod64bitsProp Prod64bitsProp): this(UpgradeCode,
            ProductName,
            UniqueProductCodeInEachVersion,
            true,
            Prod64bitsProp) {}

        /// <summary>
        /// Throws when an entry in Program.appConfig.MELVENIXInstPkgs with a non-null new-package
        /// list already has this name or upgrade code. The constructor does not add itself to that
        /// list.
        /// </summary>
        public InstallPackages(string UpgradeCode,
            string ProductName,
            bool UniqueProductCodeInEachVersion,
            bool ProductNameContainsVersion,
            prod64bitsProp Prod64bitsProp)
        {
            upgradeCode = UpgradeCode;
            productName = ProductName;
            uniqueProductCodeInEachVersion = UniqueProductCodeInEachVersion;
            productNameContainsVersion = ProductNameContainsVersion;
            product64bitsProp = Prod64bitsProp;

            if (instnewPackage == null)
            {
                instnewPackage = new List<InstallPackage>();
            }
            if (installedPackages == null)
            {
                installedPackages = new List<InstallPackage>();
            }
            if (nodeProp == null)
            {
                nodeProp = new nodePropProduct();
            }

            InstallPackages installPkgOnSameName = Program.appConfig.MELVENIXInstPkgs.
                Find(minT => minT.instnewPackage != null && minT.productName == ProductName);
            if (installPkgOnSameName != null)
            {
                throw new Exception("ProductName " + productName + " already exists");
            }

            InstallPackages installPkgOnSameUpgCode = Program.appConfig.MELVENIXInstPkgs.
                Find(minT => minT.instnewPackage != null && minT.upgradeCode == UpgradeCode);
            if (installPkgOnSameUpgCode != null)
            {
                throw new Exception("UpgradeCode " + UpgradeCode + " already exists");
            }

            nodeProp = new nodePropProduct();
            // defaultInheritCheck is false only for _32bitsExistIn64bits on a 64-bit OS.
            // upgradeStatusValueString then reports "(New version, exists in 64 bits version)".
            if (Environment.Is64BitOperatingSystem == true)
            {
                if (product64bitsProp.CompareTo(prod64bitsProp._32bitsExistIn64bits) == 0)
                {
                    nodeProp.defaultInheritCheck = false;
                }
                else
                {
                    nodeProp.defaultInheritCheck = true;
                }
            }
            else
            {
                nodeProp.defaultInheritCheck = true;
            }
        }
        
        /// <summary>
        /// Orders groups by product name using culture-sensitive string comparison.
        /// </summary>
        public int CompareTo(InstallPackages other)
        {
            return this.productName.CompareTo(other.productName);
        }


        /// <summary>
        /// Opens the MSI read-only and ignores a file whose ProductCode property comes back empty.
        /// </summary>
        public void AddNewInstallPackage(FileInfo msiFile)
        {
            InstallPackage packageNew = new InstallPackage();
            WindowsInstaller.Database msiDB = Program.msinstaller.OpenDatabase(msiFile.FullName, MsiOpenDatabaseMode.msiOpenDatabaseModeReadOnly);
            string productCode = MsiGetProperty(msiDB, "ProductCode");

            if (productCode != "")
            {
                // The product code is stored uppercased, so later == comparisons with other
                // packages do not depend on its case here.
                packageNew.ProductCodeInThisSetup = productCode.ToUpper();
                // new Version throws on a ProductVersion that is not a dotted number.
                packageNew.ProductVersion = new Version(MsiGetProperty(msiDB, "ProductVersion"));
                packageNew.ProductNameInThisSetup = MsiGetProperty(msiDB, "ProductName");
                packageNew.MsiGetSummaryInfoProperty(msiDB, InstallPackage.SummaryInformationPropertyItem.Revision_number);
                packageNew.MsiGetSummaryInfoProperty(msiDB, InstallPackage.SummaryInformationPropertyItem.Template);
                // The Template is "platform;languages". For example, "x64;1033" splits into "x64"
                // and "1033", so the package is 64-bit. Such a package is rejected with an
                // exception unless the product is declared _64bitsOnly.
                string[] templates = packageNew.Template.Split(';');
                bool is64bitTemplate = templates.Contains("x64");
                if (is64bitTemplate && product64bitsProp != prod64bitsProp._64bitsOnly)
                {
                    throw new Exception("Product " + packageNew.ProductNameInThisSetup + " has incorrect template: "+ packageNew.Template);
                }
                packageNew.MsiSetupFilePath = msiFile.FullName;
                packageNew.SetupFolderName = msiFile.Directory.FullName;

                // Only packages that passed the checks above are added, so a rejected file leaves
                // the list unchanged.
                instnewPackage.Add(packageNew);
            }
        }
    }
}
