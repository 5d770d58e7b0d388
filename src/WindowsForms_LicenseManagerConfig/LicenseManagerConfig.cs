/*
 * Wizard page showing the state of the license manager. Two public labels are filled from outside
 * with the installed version and whether an update is needed. getMELVENIXLicserversFromRegistry
 * fills the read-only server list from the local machine registry; the form itself never calls it,
 * so the list stays empty until someone does. Next leads to application selection, Back to the
 * destination folder page and Cancel to the finished state, each saving the window location before
 * closing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using WindowsForms_event;

namespace WindowsForms_LicenseManagerConfig
{
    public class LicenseManagerConfig : Form
    {
        private IContainer components = null;
        private Button buttonBack;
        private Button buttonCancel;
        private Button buttonNext;
        private PictureBox pictureBox1;
        private Label dialogBoldDescription;
        private Label dialogDescription;
        private Label labelInstalledVersion;
        private Label labelUpdateRequired;
        private Label labelLicenseServers;
        private TextBox textBoxLicenseServers;
        public Label labelInstalledVersionMELVENIXSlLicman;
        public Label labelUpdateRequiredDNVSLicman;

        public LicenseManagerConfig()
        {
            this.InitializeComponent();
        }

        //  –––––– if next/cancel button is clicked the dialog should be hiden and the next showned
        private void buttonNext_Click(object sender, EventArgs e)
        {
            Program.nextDialog = Program.NextDialog.ApplicationSelection;
            Program.currentDialogPosition = this.Location;
            this.Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Program.nextDialog = Program.NextDialog.Finished;
            Program.currentDialogPosition = this.Location;
            this.Close();
        }

        private void buttonBack_Click(object sender, EventArgs e)
        {
            Program.nextDialog = Program.NextDialog.DestinationFolder;
            Program.currentDialogPosition = this.Location;
            this.Close();
        }

        //  –––––– Shows the license servers the license manager keeps in the registry
        public void getMELVENIXLicserversFromRegistry()
        {
            string licenseServers = "";
            // OpenSubKey opens the key read-only and gives null when it does not exist; using
            // disposes the key, and a null key is allowed in using.
            using (RegistryKey licenseManagerKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\MELVENIX Software\License Manager"))
            {
                // A missing key or value leaves the box empty.
                object value = licenseManagerKey == null ? null : licenseManagerKey.GetValue("LicenseServers");
                // A multi-string value is shown one server a line.
                if (value is string[])
                    licenseServers = string.Join("\r\n", (string[]) value);
                else if (value != null)
                    licenseServers = value.ToString();
            }
            // Example: a multi-string value holding a and b shows as two lines, and a plain string
            // shows as it is; setting Text replaces any earlier list, so a second call refreshes
            // it.
            this.textBoxLicenseServers.Text = licenseServers;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        //  –––––– Code for installer Form

        private void InitializeComponent()
        {
            this.buttonBack = new Button();
            this.buttonCancel = new Button();
            this.buttonNext = new Button();
            this.dialogBoldDescription = new Label();
            this.dialogDescription = new Label();
            this.pictureBox1 = new PictureBox();
            this.labelInstalledVersion = new Label();
            this.labelInstalledVersionMELVENIXSlLicman = new Label();
            this.labelUpdateRequired = new Label();
            this.labelUpdateRequiredDNVSLicman = new Label();
            this.labelLicenseServers = new Label();
            this.textBoxLicenseServers = new TextBox();
            ((ISupportInitialize) this.pictureBox1).BeginInit();
            this.SuspendLayout();
            //
            // buttonBack
            //
            this.buttonBack.Location = new Point(256, 326);
            this.buttonBack.Name = "buttonBack";
            this.buttonBack.Size = new Size(75, 23);
            this.buttonBack.TabIndex = 3;
            this.buttonBack.Text = "< Back";
            this.buttonBack.UseVisualStyleBackColor = true;
            this.buttonBack.Click += new EventHandler(this.buttonBack_Click);
            //
            // buttonCancel
            //
            this.buttonCancel.Location = new Point(418, 326);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            //
            // buttonNext
            //
            this.buttonNext.Location = new Point(337, 326);
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.Size = new Size(75, 23);
            this.buttonNext.TabIndex = 1;
            this.buttonNext.Text = "Next >";
            this.buttonNext.UseVisualStyleBackColor = true;
            this.buttonNext.Click += new EventHandler(this.buttonNext_Click);
            //
            // dialogBoldDescription
            //
            this.dialogBoldDescription.AutoSize = true;
            this.dialogBoldDescription.BackColor = SystemColors.Window;
            this.dialogBoldDescription.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, (byte) 0);
            this.dialogBoldDescription.Location = new Point(13, 8);
            this.dialogBoldDescription.Name = "dialogBoldDescription";
            this.dialogBoldDescription.Size = new Size(180, 13);
            this.dialogBoldDescription.TabIndex = 5;
            this.dialogBoldDescription.Text = "License Manager configuration";
            //
            // dialogDescription
            //
            this.dialogDescription.AutoSize = true;
            this.dialogDescription.BackColor = SystemColors.Window;
            this.dialogDescription.Location = new Point(42, 32);
            this.dialogDescription.Name = "dialogDescription";
            this.dialogDescription.Size = new Size(290, 13);
            this.dialogDescription.TabIndex = 6;
            this.dialogDescription.Text = "Status of the MELVENIX Software License Manager";
            //
            // pictureBox1
            //
            this.pictureBox1.Image = global::WindowsForms_event.Properties.Resources.IsDialogBannerDNVS;
            this.pictureBox1.InitialImage = null;
            this.pictureBox1.Location = new Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(518, 57);
            this.pictureBox1.TabIndex = 4;
            this.pictureBox1.TabStop = false;
            //
            // labelInstalledVersion
            //
            this.labelInstalledVersion.AutoSize = true;
            this.labelInstalledVersion.Location = new Point(45, 87);
            this.labelInstalledVersion.Name = "labelInstalledVersion";
            this.labelInstalledVersion.Size = new Size(89, 13);
            this.labelInstalledVersion.TabIndex = 7;
            this.labelInstalledVersion.Text = "Installed version:";
            //
            // labelInstalledVersionMELVENIXSlLicman
            //
            // Filled by Program.SetDNVSLicenseManagerUpgradeStatusInLicenseDialog.
            this.labelInstalledVersionMELVENIXSlLicman.AutoSize = true;
            this.labelInstalledVersionMELVENIXSlLicman.Location = new Point(160, 87);
            this.labelInstalledVersionMELVENIXSlLicman.Name = "labelInstalledVersionMELVENIXSlLicman";
            this.labelInstalledVersionMELVENIXSlLicman.Size = new Size(0, 13);
            this.labelInstalledVersionMELVENIXSlLicman.TabIndex = 8;
            //
            // labelUpdateRequired
            //
            this.labelUpdateRequired.AutoSize = true;
            this.labelUpdateRequired.Location = new Point(45, 110);
            this.labelUpdateRequired.Name = "labelUpdateRequired";
            this.labelUpdateRequired.Size = new Size(89, 13);
            this.labelUpdateRequired.TabIndex = 9;
            this.labelUpdateRequired.Text = "Update required:";
            //
            // labelUpdateRequiredDNVSLicman
            //
            this.labelUpdateRequiredDNVSLicman.AutoSize = true;
            this.labelUpdateRequiredDNVSLicman.Location = new Point(160, 110);
            this.labelUpdateRequiredDNVSLicman.Name = "labelUpdateRequiredDNVSLicman";
            this.labelUpdateRequiredDNVSLicman.Size = new Size(0, 13);
            this.labelUpdateRequiredDNVSLicman.TabIndex = 10;
            //
            // labelLicenseServers
            //
            this.labelLicenseServers.AutoSize = true;
            this.labelLicenseServers.Location = new Point(45, 140);
            this.labelLicenseServers.Name = "labelLicenseServers";
            this.labelLicenseServers.Size = new Size(84, 13);
            this.labelLicenseServers.TabIndex = 11;
            this.labelLicenseServers.Text = "License servers:";
            //
            // textBoxLicenseServers
            //
            this.textBoxLicenseServers.Location = new Point(48, 158);
            this.textBoxLicenseServers.Multiline = true;
            this.textBoxLicenseServers.Name = "textBoxLicenseServers";
            this.textBoxLicenseServers.ReadOnly = true;
            this.textBoxLicenseServers.ScrollBars = ScrollBars.Vertical;
            this.textBoxLicenseServers.Size = new Size(445, 120);
            this.textBoxLicenseServers.TabIndex = 12;
            //
            // LicenseManagerConfig
            //
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(510, 360);
            this.Controls.Add(this.textBoxLicenseServers);
            this.Controls.Add(this.labelLicenseServers);
            this.Controls.Add(this.labelUpdateRequiredDNVSLicman);
            this.Controls.Add(this.labelUpdateRequired);
            this.Controls.Add(this.labelInstalledVersionMELVENIXSlLicman);
            this.Controls.Add(this.labelInstalledVersion);
            this.Controls.Add(this.dialogDescription);
            this.Controls.Add(this.dialogBoldDescription);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.buttonBack);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonNext);
            this.MaximumSize = new Size(526, 398);
            this.MinimumSize = new Size(526, 398);
            this.Name = "LicenseManagerConfig";
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "MELVENIX Software PipelineTools Installer";
            ((ISupportInitialize) this.pictureBox1).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
