/*
 * Runs a Windows Forms setup wizard that validates the command line and the machine before showing
 * any dialog, then steps through dialogs until one leaves the next step at Finished. Main parses
 * arguments into CommandArguments and stops with a distinct exit code at the first failed check:
 * arguments, OS version, admin rights, a running Windows Installer, or a pending reboot. It then
 * creates the Windows Installer COM object, loads package data into the shared appConfig and runs
 * the dialog loop driven by the static nextDialog field. Dialogs share state through the static
 * fields here, such as the license checkbox, the last window position and the selected destination
 * folders. Helper methods read MSI files from the install media, the registry and running
 * processes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Security.Principal;
using Microsoft.Win32;


namespace WindowsForms_event { 
    /// <summary>
    /// Software to install prerequisites and the applications.
    /// </summary>
    static class Program {
        /// <summary>
        /// Shared package and folder configuration, created when the class is first used; Main and
        /// the dialog code both read and write it.
        /// </summary>
        internal static applicationConfigs appConfig = new applicationConfigs();
        /// <summary>
        /// Windows Installer automation object, created in Main from its COM ProgID only while it
        /// is still null.
        /// </summary>
        internal static WindowsInstaller.Installer msinstaller = null;
        /// <summary>
        /// Queue of jobs, created in Main after the installer packages are initialised.
        /// </summary>
        internal static jobsQueue JobsInQueueQ;
        /// <summary>
        /// Keeps the license checkbox state while the license dialog is closed, so the box shows
        /// the same state when the user returns to that step.
        /// </summary>
        internal static Boolean LicenseAgreementCheckstate = false;
        /// <summary>
        /// Drives the dialog loop in Main; each case sets it to Finished before showing a dialog,
        /// so the wizard continues only if that dialog stores another step.
        /// </summary>
        internal static NextDialog nextDialog;
        /// <summary>
        /// An X of -1 marks that no position has been stored yet; GetLastDialogPosition tests only
        /// X.
        /// </summary>
        internal static Point currentDialogPosition = new Point(-1, -1);
        // Need StartPosition = FormStartPosition.Manual
        internal static commandArguments CommandArguments;
        /// <summary>
        /// Set in Main just before the installer packages are initialised.
        /// </summary>
        internal static DateTime startUpTimer;
        internal static string SesamExplorerToolTipText = "";

        /// <summary>
        /// Read data from product msi files
        /// </summary>
        internal static void GetAllProductPackagesProductCodesFromMedia() {
            try {
                // The flag is set before scanning begins, so the scan runs at most once per
                // process, even if an exception stops it partway.
                if (!appConfig.bGetApplicationsPackagesProductCodes) {
                    appConfig.bGetApplicationsPackagesProductCodes = true;
                    //Get all packages from files
                    string InstallMediaFolder = System.IO.Path.GetDirectoryName(Application.ExecutablePath);
                    // Only the direct subfolders of the executable's folder are searched, one
                    // level deep; MSI files in the executable's own folder or deeper folders are
                    // not read.
                    System.IO.DirectoryInfo folder = new System.IO.DirectoryInfo(InstallMediaFolder);
                    if (folder.Exists) {
                        foreach (var newFolder in folder.GetDirectories()) {
                            // The comparison is exact, so only a folder named "Redists" with this
                            // casing is skipped.
                            if (newFolder.Name.CompareTo("Redists") != 0) { //Do not search the redist folder
                                foreach (var pkgFile in newFolder.GetFiles()) {
                                    // Compares the end of the name, so "a.MSI" matches.
                                    if (pkgFile.Name.ToLower().EndsWith(".msi")) {
                                        // Each MSI's UpgradeCode is read from the file and
                                        // compared without regard to case with every configured
                                        // package. A file whose code matches several packages is
                                        // added to each of them, and a file that matches none is
                                        // ignored.
                                        String upgradeCode = InstallPackages.MsiGetProperty(pkgFile.FullName, "UpgradeCode");
                                        foreach (InstallPackages package in appConfig.MELVENIXInstPkgs) {
                                            if (package.upgradeCode.ToUpper() == upgradeCode.ToUpper()) {
                                                package.AddNewInstallPackage(pkgFile);

                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else {
                        // A missing media folder only shows a message; no packages are added.
                        MessageBox.Show("Folder does not exist:\r\n" + folder.FullName);
                    }
                }

            }
            catch (Exception exc) {
                // Any failure during the scan is shown to the user and the scan stops; because the
                // flag is already set, a later call does not retry.
                MessageBox.Show(exc.Message);
            }
        }


        /// <summary>
        /// Orders jobs by productName with ordinal-free string comparison; comparing with an object
        /// of any other type returns 0, which treats it as equal.
        /// </summary>
        internal class jobInQueue : IComparable {
            internal string productName;
            internal string productNameInThisSetup;

            public int CompareTo(object other) {
                if (other is jobInQueue) {
                    jobInQueue jobOther = other as jobInQueue;
                    return this.productName.CompareTo(jobOther.productName);
                }
                return 0;
            }
        }
        /// <summary>
        /// List of queued jobs that can be sorted with one product moved to the end.
        /// </summary>
        internal class jobsQueue {
            internal List<jobInQueue> _jobInQueue;

            /// <summary>
            /// Sorts by product name, then moves "Sesam Explorer" to the end. Add appends a second
            /// reference, and Remove deletes the first occurrence. For example, [A, Sesam Explorer,
            /// Z] becomes [A, Sesam Explorer, Z, Sesam Explorer] and then [A, Z, Sesam Explorer].
            /// </summary>
            internal void SortAndRearrange() {
                _jobInQueue.Sort();
                jobInQueue oSesamExplorer = _jobInQueue.Find(o => o.productName == "Sesam Explorer");
                if (oSesamExplorer != null) {
                    _jobInQueue.Add(oSesamExplorer);
                    _jobInQueue.Remove(oSesamExplorer);
                }
            }

            internal jobsQueue() {
                _jobInQueue = new List<jobInQueue>();
            }

            internal void Clear() {
                _jobInQueue.Clear();
            }

            internal void Add(jobInQueue newJobInQueue) {
                // Recreates the list if the field was set to null from outside, so Add never fails
                // on a null list.
                if (_jobInQueue == null) { //Need a proper constructor
                    _jobInQueue = new List<jobInQueue>();
                }
                _jobInQueue.Add(newJobInQueue);
            }
        }

        /// <summary>
        /// Wizard steps read by the loop in Main; Finished ends the loop and every other value has
        /// its own case there.
        /// </summary>
        internal enum NextDialog {
            Splash,
            Welcome,
            LicenseAgreement,
            LicenseConfiguration,
            MaintenanceSelection,
            DestinationFolder,
            UninstallApplications,
            ApplicationSelection,
            RunInstall,
            Finished
        }

        /// <summary>
        /// Parses the command line once, from Main, before any other check. Validity and options
        /// are exposed as fields for Main and the dialogs to read.
        /// </summary>
        internal class commandArguments {

            internal String APPLICATIONS_DISPLAYOPTION;
            internal String INSTALLER_DISPLAYOPTION;
            /// <summary>
            /// Starts true and only ever becomes false. Main exits with notValidArguments when it
            /// is false.
            /// </summary>
            internal bool bOnlyValidArguments = true;
            internal bool bDoRebootCheck = true;
            internal bool INSTALL_APPLICATIONS_AND_EXIT;
            internal bool bINSTALL_APPLICATION;
            internal commandArguments(String[] args) {
                int equalSignPosition;
                string argumentValue;
                INSTALL_APPLICATIONS_AND_EXIT = false;

                // Each argument is either a bare KEY or KEY=value, and keys are matched without
                // regard to case.
                foreach (string argumentFull in args) {
                    argumentValue = "";
                    String argument;
                    if (argumentFull.Contains("=")) {
                        // Splits at the first '=' only. For example, "A=B=C" gives the key "A" and
                        // the value "B=C".
                        equalSignPosition = argumentFull.IndexOf("=");
                        argument = argumentFull.Substring(0, equalSignPosition);
                        argumentValue = argumentFull.Substring(equalSignPosition + 1, argumentFull.Length - equalSignPosition - 1);
                    }
                    else {
                        argument = argumentFull;
                    }
                    switch (argument.ToUpperInvariant()) {
                        case "INSTALL_APPLICATIONS_AND_EXIT":
                            INSTALL_APPLICATIONS_AND_EXIT = true;
                            break;
                        case "APPLICATIONS_DISPLAYOPTION":
                            APPLICATIONS_DISPLAYOPTION = argumentValue;
                            break;
                        case "INSTALLER_DISPLAYOPTION":
                            INSTALLER_DISPLAYOPTION = argumentValue;
                            break;
                        case "SKIP_REBOOT_CHECK":
                            bDoRebootCheck = false;
                            break;
                        case "INSTALL_APPLICATION":
                            // The value is split on commas and double quotes. For example, the
                            // value genie,xtract gives "genie" and "xtract". Each name is trimmed
                            // and checked against the configured application package names without
                            // regard to case.
                            String[] parsedNames = argumentValue.Split(new Char[] { ',', '"' });
                            String[] productNamesInSetup = appConfig.GetMELVENIXApplicationPackagesNames(",").Split(new Char[] { ',' });
                            foreach (String parsedName in parsedNames) {
                                if (!productNamesInSetup.Contains(parsedName.Trim(), StringComparer.InvariantCultureIgnoreCase)) {
                                    // One unknown name makes the whole command line invalid, but
                                    // valid names in the same argument are still added to the
                                    // preselected products.
                                    bOnlyValidArguments = false;
                                    argument = argument + "=" + parsedName;
                                }
                                else {
                                    // Set as soon as any name in the list matches a configured
                                    // product.
                                    bINSTALL_APPLICATION = true;
                                    // Stores the name trimmed, as typed otherwise, so the same
                                    // product in another case can be added twice.
                                    if (!appConfig.preselectedProducts.Contains(parsedName.Trim())) {
                                        appConfig.preselectedProducts.Add(parsedName.Trim());
                                    }
                                }
                            }
                            break;
                        default:
                            // Any unrecognised key, including an empty one, marks the command line
                            // invalid.
                            bOnlyValidArguments = false;
                            break;
                    }
                    // After showing the usage text, parsing stops at the first invalid argument,
                    // so later arguments are neither parsed nor reported.
                    if (!bOnlyValidArguments) {
                        MessageBox.Show("Command argument not valid: " + argumentFull + "\n\n Command line options (use space between arguments):\n\n "
                            + " INSTALL_APPLICATIONS_AND_EXIT, install preselected applications and applications listed after INSTALL_APPLICATION and exit\n\n "
                            + " SKIP_REBOOT_CHECK, use this option to ignore that a reboot is required before running these setups\n\n "
                            + " INSTALL_APPLICATION=<app1>,<app2>,....\n  (wehere app.. is one of: " + appConfig.GetMELVENIXApplicationPackagesNames(", ") + ")\n\n"
                            + "Example, install 4 MELVENIX Software application, use command arguments:\nINSTALL_APPLICATION=\"genie,xtract,cutres,presel\" INSTALL_APPLICATIONS_AND_EXIT", Application.ProductName);

                        break;
                    }
                }
            }

        }
        /// <summary>
        /// Holds display-name constants only; the private constructor keeps it from being created
        /// outside the class.
        /// </summary>
        internal sealed class applicationPackageNames {
            public const string HydroD_package = "Hydrodynamic Analysis - HydroD package";
            public const string GeniE_package = "Structural Analysis - GeniE package";
            public const string DeepC_package = "SURF - DeepC package";
            public const string AllSesamApplications = "All Sesam Applications";
            public const string Nauticus_Hull = "Nauticus Hull package";
            public const string PipelineTools = "Pipeline Tools";
            private applicationPackageNames() { }
            public String getDescription() { return this.ToString(); }
        }

        /// <summary>
        /// Exit codes for failed start-up checks. After notValidArguments = 4000 the values count
        /// up, so SystemRequirementCheckFailed is 4001 and rebootIsRequired is 4004.
        /// </summary>
        enum applicationExitCodes {
            success = 0,
            notValidArguments = 4000,
            SystemRequirementCheckFailed,
            isUserAdministratorCheckFailed,
            msiExecIsAlreadyRunning,
            rebootIsRequired
        }

        [STAThread]
        static int Main(string[] cmdArgs) {

            int returnCode;
            try {
                // Arguments are parsed first, so an invalid command line returns 4000 before the
                // OS, admin, installer or reboot checks run.
                CommandArguments = new commandArguments(cmdArgs);
                if (!CommandArguments.bOnlyValidArguments) {
                    return (int)applicationExitCodes.notValidArguments;
                }
                if (!bSystemRequirementCheck()) {
                    return (int)applicationExitCodes.SystemRequirementCheckFailed;
                }
                // Under UAC an unelevated admin token does not report the Administrator role, so
                // the setup has to be started elevated to pass this check.
                if (!IsUserAdministrator()) {
                    System.Windows.Forms.MessageBox.Show(
                        "To run this application you need local admin rights!"
                        , WindowsForms_event.Properties.Settings.Default.ProductNameX);
                    return (int)applicationExitCodes.isUserAdministratorCheckFailed;
                }

                // Any message for this case is shown inside isMsiexec_running; Main only maps the
                // result to an exit code.
                if (isMsiexec_running()) {
                    return (int)applicationExitCodes.msiExecIsAlreadyRunning;
                }

                // SKIP_REBOOT_CHECK on the command line turns this check off.
                if (CommandArguments.bDoRebootCheck) {
                    if (CheckIfRebootIsRequired()) {
                        MessageBox.Show("A reboot is required.\r\nPlease reboot and try again!", Application.ProductName);
                        return (int)applicationExitCodes.rebootIsRequired;
                    }
                }

                // Runs on every start that passes the checks above, before any package data is
                // loaded.
                CheckWscriptRegistrySettings();

                if (msinstaller == null) {
                    Type msi = Type.GetTypeFromProgID("WindowsInstaller.Installer");
                    msinstaller = (WindowsInstaller.Installer)Activator.CreateInstance(msi);
                }

                // A nonzero result from the redistributable set-up is passed straight out as the
                // process exit code.
                returnCode = appConfig.InitMELVENIXRedistPackages();
                if (returnCode != 0) {
                    return returnCode;
                }

                startUpTimer = DateTime.Now;
                appConfig.InitMELVENIXInstallerPackages();
                JobsInQueueQ = new jobsQueue();

                // Installed-application state is read before any dialog opens, so dialogs can rely
                // on it.
                appConfig.checkInstalledMELVENIXApplications();

                System.Windows.Forms.Application.EnableVisualStyles();
                System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);

                nextDialog = Program.NextDialog.Splash;
                // Each pass shows one modal dialog. The dialog itself has to set nextDialog to
                // move on, because each case first sets it to Finished, except Splash, which picks
                // the next step itself.
                while (nextDialog != Program.NextDialog.Finished) {
                    switch (nextDialog) {
                        case Program.NextDialog.Splash:
                            nextDialog = Program.NextDialog.Welcome;
                            using (WindowsForms_FormSplash.FormSplash myDialog = new WindowsForms_FormSplash.FormSplash()) {
                                // With INSTALL_APPLICATIONS_AND_EXIT the wizard goes from the
                                // splash screen straight to the install step and skips every
                                // selection dialog.
                                if (CommandArguments.INSTALL_APPLICATIONS_AND_EXIT) {
                                    //Just start installing applications
                                    nextDialog = Program.NextDialog.RunInstall;
                                }
                                else {
                                    nextDialog = Program.NextDialog.Welcome;
                                }
                                // The splash screen is always centred and does not use the stored
                                // position.
                                myDialog.StartPosition = FormStartPosition.CenterScreen;
                                myDialog.ShowDialog();
                            };
                            break;
                        case Program.NextDialog.Welcome:
                            nextDialog = Program.NextDialog.Finished;
                            using (WindowsForms_FormWelcome.FormWelcome myDialog = new WindowsForms_FormWelcome.FormWelcome()) {
                                GetLastDialogPosition(myDialog);
                                myDialog.ShowDialog();
                            }
                            break;
                        case Program.NextDialog.LicenseAgreement:
                            nextDialog = Program.NextDialog.Finished;
                            using (WindowsForms_LicenseAgreement.FormLicenseAgreement myDialog = new WindowsForms_LicenseAgreement.FormLicenseAgreement()) {
                                GetLastDialogPosition(myDialog);
                                // The license text is read from an RTF file next to the
                                // executable.
                                System.IO.DirectoryInfo licenseAgreementFile = new System.IO.DirectoryInfo(System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\MELVENIX Software - LicenseAgreementText.rtf");
                                if (!System.IO.File.Exists(licenseAgreementFile.FullName)) {
                                    MessageBox.Show("Unable to find license agreement!");
                                    // This break leaves the switch while nextDialog is still
                                    // Finished, so a missing license file ends the wizard after
                                    // the message.
                                    break;
                                }
                                myDialog.licenseAgreementText.LoadFile(licenseAgreementFile.FullName);
                                myDialog.licenseAgreementText.ZoomFactor = 0.8F;
                                myDialog.checkBoxAgreeToLicense.Checked = LicenseAgreementCheckstate;
                                myDialog.ShowDialog();
                                // The checkbox state is saved however the dialog was closed, so
                                // going back and forth keeps the user's choice.
                                LicenseAgreementCheckstate = myDialog.checkBoxAgreeToLicense.Checked;
                            }
                            break;

                        case Program.NextDialog.DestinationFolder:
                            nextDialog = Program.NextDialog.Finished;
                            using (WindowsForms_DestinationFolders.FormDestinationFolders myDialog = new WindowsForms_DestinationFolders.FormDestinationFolders()) {
                                myDialog.destinationFolderPath32bits.Text = appConfig.destinationFolders.selectedRootFolder32Bits;
                                myDialog.destinationFolderPath64bits.Text = appConfig.destinationFolders.selectedRootFolder64Bits;
                                Boolean has64bitsOnlyProducts = false;
                                // The 64-bit folder controls stay visible only on a 64-bit OS when
                                // at least one package is marked 64-bit only; in every other case
                                // they are hidden below.
                                if (Environment.Is64BitOperatingSystem) {
                                    foreach (InstallPackages package in appConfig.MELVENIXInstPkgs) {
                                        if (package.product64bitsProp == InstallPackages.prod64bitsProp._64bitsOnly) {
                                            has64bitsOnlyProducts = true;
                                        }
                                    }
                                    if (has64bitsOnlyProducts) {
                                        myDialog.dialogBoldDescription.Text = "Destination folders";
                                        myDialog.dialogDescription.Text = "Click Next to install new applications to these folders";
                                    }
                                }

                                if (!has64bitsOnlyProducts) {
                                    myDialog.pictureBoxDestFolder64bits.Visible = false;
                                    myDialog.destinationFolderDescription64.Visible = false;
                                    myDialog.destinationFolderPath64bits.Visible = false;
                                    myDialog.changeDestFolder64bit.Visible = false;
                                    myDialog.label64bitsSelectedFolderStatus.Visible = false;
                                }

                                GetLastDialogPosition(myDialog);
                                myDialog.ShowDialog();

                                // Both folder texts are copied back after the dialog closes,
                                // including the hidden 64-bit text, and whatever button closed it.
                                appConfig.destinationFolders.selectedRootFolder32Bits = myDialog.destinationFolderPath32bits.Text;
                                appConfig.destinationFolders.selectedRootFolder64Bits = myDialog.destinationFolderPath64bits.Text;

                            }
                            break;

                        case Program.NextDialog.LicenseConfiguration:
                            nextDialog = Program.NextDialog.Finished;
                            using (WindowsForms_LicenseManagerConfig.LicenseManagerConfig myDialog = new WindowsForms_LicenseManagerConfig.LicenseManagerConfig()) {
                                SetDNVSLicenseManagerUpgradeStatusInLicenseDialog(myDialog);
                                GetLastDialogPosition(myDialog);
                                myDialog.ShowDialog();
                            }
                            break;

                        case Program.NextDialog.MaintenanceSelection:
                            nextDialog = Program.NextDialog.Finished;
                            using (WindowsForms_Maintenance.FormMaintenance myDialog = new WindowsForms_Maintenance.FormMaintenance()) {
                                GetLastDialogPosition(myDialog);
                                myDialog.ShowDialog();
                            }
                            break;

                        case Program.NextDialog.UninstallApplications:
                            nextDialog = Program.NextDialog.Finished;
                            using (WindowsForms_Uninstall.FormUninstall myDialog = new WindowsForms_Uninstall.FormUninstall()) {
                                GetLastDialogPosition(myDialog);
                                myDialog.ShowDialog();
                            }
                            break;

                        case Program.NextDialog.ApplicationSelection:
                            nextDialog = Program.NextDialog.Finished;
                            using (WindowsForms_ApplicationsSelections.FormApplicationsSelections myDialog = new WindowsForms_ApplicationsSelections.FormApplicationsSelections()) {
                                GetLastDialogPosition(myDialog);
                                myDialog.ShowDialog();
                            }
                            break;

                        case Program.NextDialog.RunInstall:
                            nextDialog = Program.NextDialog.Finished;
                            using (WindowsForms_ReadyToInstall.FormReadyToInstall myDialog = new WindowsForms_ReadyToInstall.FormReadyToInstall()) {
                                GetLastDialogPosition(myDialog);
                                myDialog.ShowDialog();
                                myDialog.Select();
                            }
                            break;
                    }
                }

            }
            catch (Exception exc) {
                // Any unhandled exception during the checks or the wizard is shown with this
                // method's name as the caption, and the process returns -1.
                System.Windows.Forms.MessageBox.Show(exc.Message, System.Reflection.MethodBase.GetCurrentMethod().Name);
                return -1;
            }
            // Also returned when the wizard ends normally or is closed early, so 0 does not prove
            // that anything was installed.
            return 0;
        }

        /// <summary>
        /// Gives every wizard dialog the same title. It uses the last stored position when there is
        /// one, and otherwise lets Windows choose.
        /// </summary>
        internal static void GetLastDialogPosition(Form thisForm) {
            thisForm.Text = "MELVENIX Software PipelineTools Installer";
            // Only X is tested against the -1 sentinel. Manual start position is required, or
            // Location would be ignored when the form is shown.
            if (currentDialogPosition.X == -1) {
                thisForm.StartPosition = FormStartPosition.WindowsDefaultLocation;
                return;
            }
            thisForm.StartPosition = FormStartPosition.Manual;
            thisForm.Location = currentDialogPosition;
        }


        /// <summary>
        /// Read the existing version of license manager package and insert information into text boxes in LicenseManagerConfig dialog.
        /// </summary>
        /// <param name="formlicenseManagerConfig"></param>
        internal static void SetDNVSLicenseManagerUpgradeStatusInLicenseDialog(WindowsForms_LicenseManagerConfig.LicenseManagerConfig formlicenseManagerConfig) {
            InstallPackages oMELVENIXLicenseManager;

            // The license manager is looked up by its exact product name. When it is missing or
            // has no installed package, the label shows "Not installed" and an update is reported
            // as required.
            oMELVENIXLicenseManager = appConfig.MELVENIXInstPkgs.Find(o => o.productName == "MELVENIX Software License Manager");
            if (oMELVENIXLicenseManager != null && oMELVENIXLicenseManager.installedPackages.Count > 0) {
                // Shows the version of the first installed package only and loads the license
                // servers into the dialog from the registry.
                formlicenseManagerConfig.labelInstalledVersionMELVENIXSlLicman.Text = oMELVENIXLicenseManager.installedPackages.FirstOrDefault().ProductVersion.ToString();
                formlicenseManagerConfig.getMELVENIXLicserversFromRegistry();
                // An update is reported when the package is a newer version or a minor upgrade of
                // the installed one.
                if (oMELVENIXLicenseManager.nodeProp.thisIsANewerVersion || oMELVENIXLicenseManager.nodeProp.productMinorUpgrade) {
                    formlicenseManagerConfig.labelUpdateRequiredDNVSLicman.Text = "Yes";
                }
                else {
                    formlicenseManagerConfig.labelUpdateRequiredDNVSLicman.Text = "No";
                }
            }
            else {
                formlicenseManagerConfig.labelInstalledVersionMELVENIXSlLicman.Text = "Not installed";
                formlicenseManagerConfig.labelUpdateRequiredDNVSLicman.Text = "Yes";
            }
        }

        /// <summary>
        /// Returns true and tells the user when another Windows Installer session seems active; it
        /// returns false otherwise. The check is based on msiexec processes whose parent is also
        /// msiexec.
        /// </summary>
        internal static bool isMsiexec_running() {
            System.Diagnostics.Process pCurrent = System.Diagnostics.Process.GetCurrentProcess();
            bool bLauchedFromMsiexec = false;
            bool bOnlyOne = false;
            // First finds out whether this setup was itself started by msiexec, since in that case
            // one msiexec child is expected.
            using (System.Diagnostics.Process procParent = applicationConfigs.SafeNativeMethods.ParentProcessUtilities.GetParentProcess(pCurrent.Id)) {
                if (procParent != null && procParent.ProcessName == "msiexec") {
                    bLauchedFromMsiexec = true;
                }
            }

            System.Diagnostics.Process[] pMsiexec = System.Diagnostics.Process.GetProcessesByName("msiexec");
            foreach (System.Diagnostics.Process pm in pMsiexec) {
                System.Diagnostics.Process procParent = applicationConfigs.SafeNativeMethods.ParentProcessUtilities.GetParentProcess(pm.Id);
                // The parent is looked up again by id to read its name.
                if (procParent != null && System.Diagnostics.Process.GetProcessById(procParent.Id).ProcessName == "msiexec") {
                    // When this setup was started by msiexec, the first matching msiexec child is
                    // tolerated. A second match, or any match when it was not started this way,
                    // stops the scan and returns true.
                    if (bLauchedFromMsiexec && !bOnlyOne) {
                        bOnlyOne = true;
                    }
                    else {
                        System.Windows.Forms.MessageBox.Show("Microsoft Windows Installer is running.\n You have to wait until it has finished\n Please try again later", Application.ProductName);
                        return true;
                    }
                }

            }
            return false;
        }


        internal static void CheckWscriptRegistrySettings() {
            //Fjern wscript association if it has changed.
            //http://superuser.com/questions/409045/inaccessible-file-association-for-vbe-and-other-non-executables
            // This setup changes values in registry which are not restored!
            //----------------------
            string[] registryNodes = { @"SOFTWARE\Classes\Wow6432Node\CLSID\", @"SOFTWARE\Classes\CLSID\" };
            foreach (String registryNode in registryNodes) {
                using (RegistryKey clsidKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(registryNode)) {
                    // If the current user's CLSID key named here exists, its whole subtree is
                    // deleted; this handle is closed before the delete.
                    RegistryKey wscriptKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(registryNode + "{B54F3741-5B07-11CF-A4B0-00AA004A55E8}");
                    if (wscriptKey != null) {
                        wscriptKey.Close();
                        Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(registryNode + "{B54F3741-5B07-11CF-A4B0-00AA004A55E8}");
                    }
                }
            }
            //----------------------
            // It seems like wscript steals the association when jscript is installed.changing
            //regsvr32 -s vbscript.dll
            System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo();
            psi.FileName = "regsvr32.exe";
            psi.WorkingDirectory = Environment.GetFolderPath(Environment.SpecialFolder.SystemX86);
            psi.Arguments = "-s vbscript.dll";
            psi.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
            // Waits for each regsvr32 run to finish, so later steps do not start while
            // registration is still going on.
            System.Diagnostics.Process.Start(psi).WaitForExit();

            // On a 64-bit OS, SystemX86 and SystemDirectory are different folders, so the
            // registration is run once for each.
            if (Environment.Is64BitOperatingSystem) {
                psi.WorkingDirectory = Environment.SystemDirectory;

                System.Diagnostics.Process.Start(psi).WaitForExit();

            }
        }

        internal static bool IsUserAdministrator() {
            //https://msdn.microsoft.com/en-us/library/system.security.principal.windowsprincipal.isinrole(v=vs.110).aspx
            bool isAdmin;
            try {
                WindowsIdentity user = WindowsIdentity.GetCurrent();
                WindowsPrincipal principal = new WindowsPrincipal(user);
                isAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch (UnauthorizedAccessException) {
                isAdmin = false;
            }
            catch (Exception) {
                isAdmin = false;
            }
            return isAdmin;
        }

        /// <summary>
        /// Returns the 32-bit Program Files folder for both 32-bit and 64-bit processes.
        /// </summary>
        internal static String ProgramFilesx86() {
            //http://stackoverflow.com/questions/263964/64-bit-programfiles-directory-in-c-sharp
            if (8 == IntPtr.Size || (!String.IsNullOrEmpty(Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432")))) {
                return Environment.GetEnvironmentVariable("ProgramFiles(x86)");
            }
            return Environment.GetEnvironmentVariable("ProgramFiles");
        }



        internal static bool isMelvenixSLicenseManagerInstalled() {
            // Expects the package list to contain an entry with this exact product name.
            InstallPackages oMELVENIXLicenseManager = appConfig.MELVENIXInstPkgs.Find((minT) => minT.productName == "MELVENIX Software License Manager");
            // Exactly one installed license manager returns true and none returns false. More than
            // one throws, so callers must be ready for an exception.
            if (oMELVENIXLicenseManager.installedPackages.Count == 1) {
                return true;
            }
            if (oMELVENIXLicenseManager.installedPackages.Count > 1) {
                throw new Exception("Error: More than one MELVENIX License Manager is installed!");
            }
            return false;
        }

        /// <summary>
        /// Shows a message and returns false unless the OS is Windows NT based at version 5.1 or
        /// higher.
        /// </summary>
        internal static bool bSystemRequirementCheck() {
            //http://www.codeproject.com/Questions/212044/Use-the-PlatformID-enumeration
            OperatingSystem os = Environment.OSVersion;
            PlatformID     pid = os.Platform;
            if (pid == PlatformID.Win32NT) {
                // Version 5.1 passes only with the exact service pack text "Service Pack 3". For
                // example, 5.1 with "Service Pack 2" is rejected, while 6.1 passes with any
                // service pack. Anything below 5.1 is always rejected.
                if (os.Version.CompareTo(new Version("5.1")) < 0     //Windows XP supports .Net 4 only as from sp3
                    || ((os.Version.Major == 5 && os.Version.Minor == 1) && os.ServicePack != "Service Pack 3")
                ) {
                    MessageBox.Show("You need to upgrade your computer.\nThis setup application is for Windows XP sp3, Vista, Windows 7 or later versions only!", "Sesam Installer");
                    return false;
                }
                else {
                    return true;
                }
            }
            MessageBox.Show("This setup application is for Windows XP sp3, Vista, Windows 7 or later versions only!", "Sesam Installer");
            return false;
        }


        /// <summary>
        /// http://stackoverflow.com/questions/30575153/check-if-reboot-required-in-c-sharp
        /// </summary>
        /// <returns>bool CheckIfRebootIsRequired </returns>
        /// 
        public static bool CheckIfRebootIsRequired() {
            try {
                // A pending reboot is detected only by the PendingFileRenameOperations value under
                // Session Manager; other reboot markers are not checked.
                RegistryKey baseKey = Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\Control\Session Manager");

                string[] valueNames = baseKey.GetValueNames();
                foreach (string valueName in valueNames) {
                    if (valueName == "PendingFileRenameOperations") {
                        return true;
                    }
                }
                return false;
            }
            catch {
                // Any failure, including a missing key, counts as no reboot needed, so this check
                // never blocks the setup on an error.
                return false;
            }
        }
    }
}
