// Stand-in for Windows Installer (its COM automation interface), which this machine lacks.
// Packages are read with Debian's msiinfo; installed products are small text files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;

[assembly: InternalsVisibleTo("msiexec")]

namespace WindowsInstaller
{
    public enum MsiInstallState
    {
        msiInstallStateUnknown = -1,
        msiInstallStateLocal = 3,
        msiInstallStateDefault = 5
    }

    public enum MsiOpenDatabaseMode
    {
        msiOpenDatabaseModeReadOnly = 0
    }

    public class Installer
    {
        public Database OpenDatabase(string path, MsiOpenDatabaseMode mode)
        {
            MsiInfo("tables", path, "");
            return new Database(path);
        }

        public Record CreateRecord(int count)
        {
            return new Record(count);
        }

        public StringList get_RelatedProducts(string upgradeCode)
        {
            string folder = Products.Folder;
            StringList list = new StringList();
            list.Items.AddRange((Directory.Exists(folder) ? Directory.GetFiles(folder) : new string[0]).Select(Path.GetFileName)
                .Where(code => upgradeCode.Equals(Products.Get(Products.Read(code), "UpgradeCode"), StringComparison.OrdinalIgnoreCase)));
            return list;
        }

        /// <summary>
        /// An unknown product or attribute throws ArgumentException here; through COM interop,
        /// Windows Installer's own failure arrives as a COMException.
        /// </summary>
        public string get_ProductInfo(string productCode, string attribute)
        {
            Dictionary<string, string> product = Products.Read(productCode);
            if (product == null || !product.ContainsKey(attribute))
            {
                throw new ArgumentException("Unknown product or property");
            }
            return product[attribute];
        }

        public MsiInstallState get_ProductState(string productCode)
        {
            // Only Default or Unknown is returned here, while Windows Installer's ProductState can
            // also report, for example, an advertised product or one installed for another user
            // (Absent).
            return Products.Read(productCode) != null ? MsiInstallState.msiInstallStateDefault : MsiInstallState.msiInstallStateUnknown;
        }

        // Output lines of "msiinfo <command> <msi> [table]"; throws on a non-zero exit.
        internal static string[] MsiInfo(string command, string path, string table)
        {
            // Mono splits Arguments like a POSIX shell, so single quotes keep the path literal.
            // The table name is a plain identifier (see OpenView).
            string quoted = "'" + path.Replace("'", "'\\''") + "'";
            ProcessStartInfo info = new ProcessStartInfo("msiinfo", command + " " + quoted + " " + table);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.StandardOutputEncoding = Encoding.UTF8;
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    throw new IOException("msiinfo cannot read " + path);
                }
                return output.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
            }
        }
    }

    public class Database
    {
        private readonly string package;

        internal Database(string path)
        {
            package = path;
        }

        // Only the form SELECT `Column` FROM `Table` WHERE `Column` = ?
        public View OpenView(string sql)
        {
            Match m = Regex.Match(sql, @"^\s*SELECT\s+`([\w.]+)`\s+FROM\s+`([\w.]+)`\s+WHERE\s+`([\w.]+)`\s*=\s*\?\s*$", RegexOptions.IgnoreCase);
            if (!m.Success)
            {
                throw new NotSupportedException("Unsupported query: " + sql);
            }
            string[] lines = Installer.MsiInfo("export", package, m.Groups[2].Value);
            List<string> columns = new List<string>(lines[0].Split('\t'));
            int select = columns.IndexOf(m.Groups[1].Value);
            int where = columns.IndexOf(m.Groups[3].Value);
            if (select < 0 || where < 0)
            {
                throw new ArgumentException("Unknown column in query: " + sql);
            }
            View view = new View();
            for (int i = 3; i < lines.Length; i++)
            {
                string[] row = lines[i].Split('\t');
                if (row.Length == columns.Count)
                {
                    view.Rows.Add(new[] { row[where], row[select] });
                }
            }
            return view;
        }

        public SummaryInfo get_SummaryInformation(int updateCount)
        {
            // Only the template (7) and the revision number (9) are read, and every other PID
            // gives null here; Windows Installer returns each summary property the package stores.
            SummaryInfo info = new SummaryInfo();
            foreach (string line in Installer.MsiInfo("suminfo", package, ""))
            {
                if (line.StartsWith("Template: "))
                {
                    info.Values[7] = line.Substring(10);
                }
                else if (line.StartsWith("Revision number (UUID): "))
                {
                    info.Values[9] = line.Substring(24);
                }
            }
            return info;
        }
    }

    public class View
    {
        internal readonly List<string[]> Rows = new List<string[]>();
        private readonly Queue<string> results = new Queue<string>();

        public void Execute(Record parameters)
        {
            results.Clear();
            foreach (string[] row in Rows)
            {
                if (row[0] == parameters.get_StringData(1))
                {
                    results.Enqueue(row[1]);
                }
            }
        }

        public Record Fetch()
        {
            if (results.Count == 0)
            {
                return null;
            }
            Record record = new Record(1);
            record.set_StringData(1, results.Dequeue());
            return record;
        }
    }

    public class Record
    {
        private readonly string[] fields;

        internal Record(int count)
        {
            fields = new string[count + 1];
        }

        public string get_StringData(int field)
        {
            return fields[field] ?? "";
        }

        public void set_StringData(int field, string value)
        {
            fields[field] = value;
        }
    }

    public class SummaryInfo
    {
        internal readonly Dictionary<int, string> Values = new Dictionary<int, string>();

        public string this[int pid]
        {
            get { return Values.ContainsKey(pid) ? Values[pid] : null; }
        }
    }

    public class StringList : IEnumerable
    {
        internal readonly List<string> Items = new List<string>();

        public IEnumerator GetEnumerator()
        {
            return Items.GetEnumerator();
        }
    }

    // Installed products: one file per upper-cased product code, with "Key=Value" lines.
    internal static class Products
    {
        internal static string Folder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("WINDOWS_INSTALLER_PRODUCTS");
                return !string.IsNullOrEmpty(folder) ? folder : Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "WindowsInstaller", "Products");
            }
        }

        // Null when the code cannot be a file name.
        internal static string FileOf(string productCode)
        {
            string name = (productCode ?? "").ToUpperInvariant();
            bool ok = name.Trim('.').Length > 0 && name.IndexOfAny(new[] { '/', '\\', '\0' }) < 0;
            return ok ? Path.Combine(Folder, name) : null;
        }

        // Null when the product is not recorded.
        internal static Dictionary<string, string> Read(string productCode)
        {
            string file = FileOf(productCode);
            if (!File.Exists(file))
            {
                return null;
            }
            return File.ReadAllLines(file).Select(line => line.Split(new[] { '=' }, 2))
                .ToDictionary(pair => pair[0], pair => pair.Length > 1 ? pair[1] : "");
        }

        internal static void Write(string productCode, Dictionary<string, string> product)
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllLines(FileOf(productCode), product.Select(pair => pair.Key + "=" + pair.Value));
        }

        internal static string Get(Dictionary<string, string> product, string key)
        {
            return product != null && product.ContainsKey(key) ? product[key] : "";
        }
    }
}
