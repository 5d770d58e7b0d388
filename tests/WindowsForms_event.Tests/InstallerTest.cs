using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WindowsForms_event.Tests
{
    /// <summary>
    /// Each test starts with Program's state as Main sets it up, no installed products and an
    /// empty install media: the folder of the test exe, with the msiexec stand-in on PATH.
    /// </summary>
    public class InstallerTest : IDisposable
    {
        internal static readonly string MediaFolder = Path.GetDirectoryName(Application.ExecutablePath);
        internal const string FatFree = "{DEE569EF-7770-41C5-B356-93C1D2DB0897}";
        internal const string PET = "{12294C49-E33E-4BD9-B027-41FA0C24DDD1}";
        internal const string LicenseManager = "{863B5CA1-1C76-4F82-B093-7BB490712850}";
        internal const string VersionManager = "{7E726F61-5443-43CB-B485-058BCEE36D6D}";
        internal const string OSF101 = "{E41B6B2A-8491-4570-B0B7-894FDF33B7CC}";
        internal const string StableLines = "{4E1A5C54-1A8A-47D0-8C44-448D10B58485}";
        /// <summary>
        /// The messages of the message boxes the test closed.
        /// </summary>
        internal readonly List<string> messages = new List<string>();
        readonly string workFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        readonly List<string> mediaFolders = new List<string>();

        /// <summary>
        /// A folder for packages that are not on the media.
        /// </summary>
        internal string OffMedia
        {
            get { return Path.Combine(workFolder, "OffMedia"); }
        }

        public InstallerTest()
        {
            if (!Environment.GetEnvironmentVariable("PATH").StartsWith(MediaFolder))
            {
                Environment.SetEnvironmentVariable("PATH", MediaFolder + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            }
            // Mono starts an msiexec.exe it finds in the current folder (xunit's is the media) by
            // its relative name, which fails in the package's working folder.
            Environment.CurrentDirectory = Path.GetTempPath();
            Directory.CreateDirectory(workFolder);
            Environment.SetEnvironmentVariable("WINDOWS_INSTALLER_PRODUCTS", Path.Combine(workFolder, "Products"));
            Program.appConfig = new applicationConfigs();
            Program.msinstaller = new WindowsInstaller.Installer();
            Program.JobsInQueueQ = new Program.jobsQueue();
            Program.nextDialog = Program.NextDialog.Splash;
            Program.currentDialogPosition = new Point(-1, -1);
            Program.LicenseAgreementCheckstate = false;
            Program.CommandArguments = new Program.commandArguments(new string[0]);
        }

        public void Dispose()
        {
            foreach (string folder in mediaFolders.Concat(new[] { workFolder }))
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Builds a package with msibuild in a subfolder of the media (Redists for a prerequisite)
        /// and returns its path.
        /// </summary>
        internal string Package(string folder, string upgradeCode, string version, string name, string productCode = null, string packageCode = null, string template = "Intel;1033")
        {
            string mediaFolder = Path.Combine(MediaFolder, folder);
            if (!Directory.Exists(mediaFolder))
            {
                Directory.CreateDirectory(mediaFolder);
                mediaFolders.Add(mediaFolder);
            }
            string idt = Path.Combine(workFolder, "Property.idt");
            File.WriteAllText(idt, "Property\tValue\r\ns72\tl0\r\nProperty\tProperty\r\nProductCode\t" + (productCode ?? Guid.NewGuid().ToString("B").ToUpper())
                + "\r\nUpgradeCode\t" + upgradeCode + "\r\nProductVersion\t" + version + "\r\nProductName\t" + name + "\r\n");
            string msi = Path.Combine(mediaFolder, name + ".msi");
            Run("msibuild", msi, "-i", idt);
            Run("msibuild", msi, "-s", name, "MELVENIX Software", template, packageCode ?? Guid.NewGuid().ToString("B").ToUpper());
            return msi;
        }

        /// <summary>
        /// Installs a package, or removes a product, through the msiexec stand-in.
        /// </summary>
        internal static void Msiexec(params string[] arguments)
        {
            Assert.Equal(0, Run("msiexec.exe", arguments));
        }

        static int Run(string fileName, params string[] arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo(fileName, string.Join(" ", arguments.Select(a => "'" + a + "'")));
            info.UseShellExecute = false;
            using (Process process = Process.Start(info))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        /// <summary>
        /// Reads the media and what is installed, as Main does before the wizard.
        /// </summary>
        internal void ReadMediaAndInstalled()
        {
            Program.appConfig.InitMELVENIXInstallerPackages();
            Program.appConfig.checkInstalledMELVENIXApplications();
        }

        internal static InstallPackages Product(string name)
        {
            return Program.appConfig.MELVENIXInstPkgs.Find(o => o.productName == name);
        }

        /// <summary>
        /// Runs show, which opens modal windows, and hands each window that opens to answer, which
        /// closes it; a message box is closed here and its text kept in messages. After 30 seconds
        /// every window is closed and "timed out" kept, so that a window left open fails the test;
        /// what answer throws closes its window and is thrown again here.
        /// </summary>
        internal void Answer(Action show, Action<Form> answer)
        {
            List<Form> answered = new List<Form>();
            Exception failure = null;
            DateTime deadline = DateTime.Now.AddSeconds(30);
            using (Timer timer = new Timer())
            {
                timer.Interval = 200;
                timer.Tick += (sender, e) =>
                {
                    if (DateTime.Now > deadline)
                    {
                        messages.Add("timed out");
                        Application.OpenForms.Cast<Form>().ToList().ForEach(o => o.Close());
                        return;
                    }
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(o => o.Visible && !answered.Contains(o)).ToList())
                    {
                        answered.Add(form);
                        FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        if (text != null)
                        {
                            messages.Add((string)text.GetValue(form));
                            form.Close();
                        }
                        else
                        {
                            try
                            {
                                answer(form);
                            }
                            catch (Exception exc)
                            {
                                failure = exc;
                                form.Close();
                            }
                        }
                    }
                };
                timer.Start();
                show();
            }
            if (failure != null)
            {
                throw failure;
            }
        }

        internal void Answer(Action show)
        {
            Answer(show, form => form.Close());
        }

        internal static Button ButtonOf(Form form, string text)
        {
            return form.Controls.OfType<Button>().Single(o => o.Text == text);
        }

        internal static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }
    }
}
