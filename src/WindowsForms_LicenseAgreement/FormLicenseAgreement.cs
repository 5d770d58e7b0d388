/*
 * License agreement page of the wizard. Next stays disabled until the acceptance box is checked,
 * and CheckedChanged keeps the two in step however Checked is set. Next picks the following page
 * from the installed app count in Program.appConfig: with none installed it goes to
 * DestinationFolder, with two it goes to MaintenanceSelection. Back returns to the welcome page
 * and Cancel to the finished state, each saving the window location before closing. The text box
 * and check box are public, so code outside the form can fill the text and restore the earlier
 * answer.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WindowsForms_event;

namespace WindowsForms_LicenseAgreement
{
    public class FormLicenseAgreement : Form
    {
        private IContainer components = null;
        private Button buttonBack;
        private Button buttonCancel;
        private Button buttonNext;
        private PictureBox pictureBox1;
        private Label dialogBoldDescription;
        private Label dialogDescription;
        public RichTextBox licenseAgreementText;
        public CheckBox checkBoxAgreeToLicense;

        public FormLicenseAgreement()
        {
            this.InitializeComponent();
        }

        //  –––––– if next/cancel button is clicked the dialog should be hiden and the next showned
        private void buttonNext_Click(object sender, EventArgs e)
        {
            // With any app already installed the user chooses between installing and
            // uninstalling first; FormDestinationFolders' Back mirrors this.
            if (Program.appConfig.totalNoOfDNVSAppsInstalled > 0)
                Program.nextDialog = Program.NextDialog.MaintenanceSelection;
            else
                Program.nextDialog = Program.NextDialog.DestinationFolder;
            Program.currentDialogPosition = this.Location;
            this.Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Program.nextDialog = Program.NextDialog.Finished;
            Program.currentDialogPosition = this.Location;
            this.Close();
        }

        /// <summary>
        /// Back leads to the welcome page whatever the install count.
        /// </summary>
        private void buttonBack_Click(object sender, EventArgs e)
        {
            Program.nextDialog = Program.NextDialog.Welcome;
            Program.currentDialogPosition = this.Location;
            this.Close();
        }

        //  –––––– Next is only possible while the license agreement is accepted
        private void checkBoxAgreeToLicense_CheckedChanged(object sender, EventArgs e)
        {
            // Main sets Checked from the earlier answer before ShowDialog, which also lands here.
            this.buttonNext.Enabled = this.checkBoxAgreeToLicense.Checked;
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
            this.licenseAgreementText = new RichTextBox();
            this.checkBoxAgreeToLicense = new CheckBox();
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
            // Disabled until the license agreement is accepted.
            this.buttonNext.Enabled = false;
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
            this.dialogBoldDescription.Size = new Size(108, 13);
            this.dialogBoldDescription.TabIndex = 5;
            this.dialogBoldDescription.Text = "License Agreement";
            //
            // dialogDescription
            //
            this.dialogDescription.AutoSize = true;
            this.dialogDescription.BackColor = SystemColors.Window;
            this.dialogDescription.Location = new Point(42, 32);
            this.dialogDescription.Name = "dialogDescription";
            this.dialogDescription.Size = new Size(262, 13);
            this.dialogDescription.TabIndex = 6;
            this.dialogDescription.Text = "Please read the following license agreement carefully.";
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
            // licenseAgreementText
            //
            // Read-only keeps the grey control colour by default; the text is shown on white.
            this.licenseAgreementText.BackColor = SystemColors.Window;
            this.licenseAgreementText.Location = new Point(13, 69);
            this.licenseAgreementText.Name = "licenseAgreementText";
            this.licenseAgreementText.ReadOnly = true;
            this.licenseAgreementText.Size = new Size(480, 215);
            this.licenseAgreementText.TabIndex = 7;
            this.licenseAgreementText.Text = "";
            //
            // checkBoxAgreeToLicense
            //
            this.checkBoxAgreeToLicense.AutoSize = true;
            this.checkBoxAgreeToLicense.Location = new Point(13, 294);
            this.checkBoxAgreeToLicense.Name = "checkBoxAgreeToLicense";
            this.checkBoxAgreeToLicense.Size = new Size(246, 17);
            this.checkBoxAgreeToLicense.TabIndex = 0;
            this.checkBoxAgreeToLicense.Text = "I accept the terms in the license agreement";
            this.checkBoxAgreeToLicense.UseVisualStyleBackColor = true;
            this.checkBoxAgreeToLicense.CheckedChanged += new EventHandler(this.checkBoxAgreeToLicense_CheckedChanged);
            //
            // FormLicenseAgreement
            //
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(510, 360);
            this.Controls.Add(this.checkBoxAgreeToLicense);
            this.Controls.Add(this.licenseAgreementText);
            this.Controls.Add(this.dialogDescription);
            this.Controls.Add(this.dialogBoldDescription);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.buttonBack);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonNext);
            this.MaximumSize = new Size(526, 398);
            this.MinimumSize = new Size(526, 398);
            this.Name = "FormLicenseAgreement";
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "MELVENIX Software PipelineTools Installer";
            ((ISupportInitialize) this.pictureBox1).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
