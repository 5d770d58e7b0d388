/*
 * Holds what is read from one MSI package on the install media, or recorded for an installed one:
 * product and package codes, name, template, version, file path, folder, install state and
 * location. The owning InstallPackages fills these fields and compares them across packages. The
 * package code and template are read from the MSI summary information through
 * MsiGetSummaryInfoProperty.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using WindowsInstaller;


namespace WindowsForms_event
{
    class InstallPackage
    {
        /// <summary>
        /// Values are Windows Installer summary property IDs, used directly as indexes into
        /// SummaryInfo. Template holds the platform and languages. Revision Number holds the
        /// package code.
        /// </summary>
        public enum SummaryInformationPropertyItem
        {
            Template = 7,
            Revision_number = 9
        }

        public string ProductCodeInThisSetup;
        public string PackageCodeInThisSetup;
        public string ProductNameInThisSetup;
        public string Template;
        public Version ProductVersion;
        public string MsiSetupFilePath;
        public string SetupFolderName;
        public WindowsInstaller.MsiInstallState MsiInstallState;
        public string InstallLocation;

        /// <summary>
        /// Returns the name alone when the group says names carry the version, or when codes are
        /// unique per version and the name contains a dot. Otherwise it appends the version, e.g.
        /// "Tool" with 2.1.0 gives "Tool, 2.1.0".
        /// </summary>
        public string ProductNameInThisSetupIncludingVersion(InstallPackages pck)
        {
            if (pck.uniqueProductCodeInEachVersion && ProductNameInThisSetup.Contains("."))
            {
                return string.Format("{0}",
                    ProductNameInThisSetup);
            }
            if (pck.productNameContainsVersion)
            {
                return string.Format("{0}",
                    ProductNameInThisSetup);
            }
            return string.Format("{0}, {1}",
                ProductNameInThisSetup,
                ProductVersion.ToString());
        }

        public void MsiGetSummaryInfoProperty(Database msiDb,
            SummaryInformationPropertyItem sumInfoProp)
        {
            try
            {
                // A failure or an unhandled property is reported in a message box and leaves the
                // target field as it was, so Template can stay null.
                SummaryInfo info = msiDb.get_SummaryInformation(14);
                switch (sumInfoProp)
                {
                    case SummaryInformationPropertyItem.Revision_number:
                        PackageCodeInThisSetup = info[(int)sumInfoProp];
                        break;
                    case SummaryInformationPropertyItem.Template:
                        Template = info[(int)sumInfoProp];
                        break;
                    default:
                        MessageBox.Show("Save summary information property " + sumInfoProp + " is not implemented!");
                        break;
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
        }
    }
}
