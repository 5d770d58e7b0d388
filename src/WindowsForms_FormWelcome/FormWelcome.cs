/*
 * First page of the installer wizard. Each handled button stores the next page in
 * Program.nextDialog and the window's location in Program.currentDialogPosition, then closes the
 * form, so the following page can be chosen and placed where this one was. Next leads to the
 * license agreement and Cancel to the finished state; Back is disabled and has no handler.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WindowsForms_event;

namespace WindowsForms_FormWelcome
{
    public class FormWelcome : Form
    {
        private IContainer components = null;
        private Button buttonBack;
        private Button buttonCancel;
        private Button buttonNext;
        private PictureBox pictureBox1;
        private Label dialogBoldDescription;
        private Label dialogDescription;
        private Label welcomeText;

        public FormWelcome()
        {
            this.InitializeComponent();
        }

        //  –––––– if next/cancel button is clicked the dialog should be hiden and the next showned
        private void buttonNext_Click(object sender, EventArgs e)
        {
            // Both values are set before Close so they are in place when the dialog returns.
            Program.nextDialog = Program.NextDialog.LicenseAgreement;
            Program.currentDialogPosition = this.Location;
            this.Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Program.nextDialog = Program.NextDialog.Finished;
            Program.currentDialogPosition = this.Location;
            this.Close();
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
            this.welcomeText = new Label();
            ((ISupportInitialize) this.pictureBox1).BeginInit();
            this.SuspendLayout();
            //
            // buttonBack
            //
            // The welcome page is the first page, so there is nothing to go back to.
            this.buttonBack.Enabled = false;
            this.buttonBack.Location = new Point(256, 326);
            this.buttonBack.Name = "buttonBack";
            this.buttonBack.Size = new Size(75, 23);
            this.buttonBack.TabIndex = 3;
            this.buttonBack.Text = "< Back";
            this.buttonBack.UseVisualStyleBackColor = true;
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
            this.dialogBoldDescription.Size = new Size(62, 13);
            this.dialogBoldDescription.TabIndex = 5;
            this.dialogBoldDescription.Text = "Welcome";
            //
            // dialogDescription
            //
            this.dialogDescription.AutoSize = true;
            this.dialogDescription.BackColor = SystemColors.Window;
            this.dialogDescription.Location = new Point(42, 32);
            this.dialogDescription.Name = "dialogDescription";
            this.dialogDescription.Size = new Size(282, 13);
            this.dialogDescription.TabIndex = 6;
            this.dialogDescription.Text = "Welcome to the MELVENIX Software PipelineTools Installer";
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
            // welcomeText
            //
            this.welcomeText.Location = new Point(42, 87);
            this.welcomeText.Name = "welcomeText";
            this.welcomeText.Size = new Size(451, 120);
            this.welcomeText.TabIndex = 7;
            this.welcomeText.Text = "This installer installs, upgrades or uninstalls the MELVENIX Software PipelineTools applications on this computer.\r\n\r\n"
                + "Click Next to continue, or Cancel to exit the installer.";
            //
            // FormWelcome
            //
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(510, 360);
            this.Controls.Add(this.welcomeText);
            this.Controls.Add(this.dialogDescription);
            this.Controls.Add(this.dialogBoldDescription);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.buttonBack);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonNext);
            this.MaximumSize = new Size(526, 398);
            this.MinimumSize = new Size(526, 398);
            this.Name = "FormWelcome";
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "MELVENIX Software PipelineTools Installer";
            ((ISupportInitialize) this.pictureBox1).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
