// Stand-in for msiexec, which this machine lacks. It only records or removes installed products.
using System;
using System.Collections.Generic;
using System.IO;
using WindowsInstaller;

namespace msiexec
{
    internal static class Program
    {
        // 0 success, 1605 unknown product, 1619 package cannot be opened,
        // 1638 another version of this product is installed, 1639 invalid command line.
        private static int Main(string[] args)
        {
            string mode = args.Length > 1 ? args[0].ToLowerInvariant() : "";
            string installDir = "";
            // Display options such as /qb or /passive, and every PROPERTY=VALUE except INSTALLDIR,
            // are accepted and ignored here; msiexec applies them to the UI level and the
            // installation.
            for (int i = 2; i < args.Length; i++)
            {
                if (args[i].StartsWith("INSTALLDIR="))
                {
                    installDir = args[i].Substring(11);
                }
                else if (!args[i].StartsWith("/") && args[i].IndexOf('=') <= 0)
                {
                    mode = "";
                }
            }
            if (mode == "/x")
            {
                string file = Products.FileOf(args[1]);
                if (!File.Exists(file))
                {
                    return 1605;
                }
                File.Delete(file);
                return 0;
            }
            if (mode == "/i")
            {
                return Install(args[1], installDir);
            }
            Console.Error.WriteLine("usage: msiexec /i <package> [PROPERTY=VALUE ...] | /x <ProductCode>");
            return 1639;
        }

        private static int Install(string package, string installDir)
        {
            Database db;
            try
            {
                db = new Installer().OpenDatabase(package, MsiOpenDatabaseMode.msiOpenDatabaseModeReadOnly);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                return 1619;
            }
            string productCode = GetProperty(db, "ProductCode");
            Dictionary<string, string> product = new Dictionary<string, string>();
            product["UpgradeCode"] = GetProperty(db, "UpgradeCode");
            product["VersionString"] = GetProperty(db, "ProductVersion");
            product["ProductName"] = GetProperty(db, "ProductName");
            product["PackageCode"] = db.get_SummaryInformation(0)[9] ?? "";
            product["InstallLocation"] = installDir;
            if (Products.FileOf(productCode) == null)
            {
                return 1619;
            }
            Dictionary<string, string> installed = Products.Read(productCode);
            if (installed != null && !product["PackageCode"].Equals(Products.Get(installed, "PackageCode"), StringComparison.OrdinalIgnoreCase))
            {
                return 1638;
            }
            Products.Write(productCode, product);
            return 0;
        }

        private static string GetProperty(Database db, string name)
        {
            View view = db.OpenView("SELECT `Value` FROM `Property` WHERE `Property` = ?");
            Record parameters = new Installer().CreateRecord(1);
            parameters.set_StringData(1, name);
            view.Execute(parameters);
            Record row = view.Fetch();
            return row == null ? "" : row.get_StringData(1);
        }
    }
}
