using WindowsInstaller;

namespace WindowsForms_event
{
    partial class InstallPackages
    {
        /// <summary>
        /// Opens the package read-only and reads one property from it.
        /// </summary>
        public static string MsiGetProperty(string msiFile, string property)
        {
            Database msiDb = Program.msinstaller.OpenDatabase(msiFile, MsiOpenDatabaseMode.msiOpenDatabaseModeReadOnly);
            return MsiGetProperty(msiDb, property);
        }

        /// <summary>
        /// Reads the Property table; "" when the package has no such property.
        /// </summary>
        public static string MsiGetProperty(Database msiDb, string property)
        {
            View view = msiDb.OpenView("SELECT `Value` FROM `Property` WHERE `Property` = ?");
            Record parameters = Program.msinstaller.CreateRecord(1);
            parameters.set_StringData(1, property);
            view.Execute(parameters);
            Record row = view.Fetch();
            if (row == null)
            {
                return "";
            }
            return row.get_StringData(1);
        }
    }
}
