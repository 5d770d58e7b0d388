/*
 * A folder-selection step in a setup wizard, with one installation root for 32-bit applications
 * and one for 64-bit applications. Back, Next and Cancel each store the next dialog in
 * Program.nextDialog, save the window location and close the form. Each Change button opens a
 * folder browser. The browser starts at the path label's text, and an accepted folder is stored in
 * Program.appConfig.destinationFolders. The folder's status line is then refreshed through
 * DisplayNoOfInstalledProductsUsingThisRoot, which the Load handler also calls for both roots.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WindowsForms_event;

namespace WindowsForms_DestinationFolders
{
    public class FormDestinationFolders : Form
    {
        /// <summary>
        /// InitializeComponent never assigns this, so it stays null and Dispose skips it.
        /// </summary>
        private IContainer components = null;
        private Button buttonBack;
        private Button buttonCancel;
        private Button buttonNext;
        private PictureBox pictureBox1;
        private PictureBox pictureBox2;
        private Label destinationFolderDescription32;
        private Button changeDestFolder32bit;
        public Label dialogBoldDescription;
        public PictureBox pictureBoxDestFolder64bits;
        public Label destinationFolderPath64bits;
        public Button changeDestFolder64bit;
        public Label destinationFolderDescription64;
        public FolderBrowserDialog folderBrowserDestFolder64bits;
        public FolderBrowserDialog folderBrowserDestFolder32bits;
        /// <summary>
        /// Its text seeds the 32-bit folder browser, so whatever it holds before a Change click
        /// becomes the browser's starting folder.
        /// </summary>
        public Label destinationFolderPath32bits;
        public Label dialogDescription;
        public Label label32bitsSelectedFolderStatus;
        public Label label64bitsSelectedFolderStatus;

        public FormDestinationFolders()
        {
            this.InitializeComponent();
        }

        //  –––––– if next/cancel button is clicked the dialog should be hiden and the next showned
        private void buttonNext_Click(object sender, EventArgs e)
        {
            // Next always leads to license configuration, whichever roots were chosen.
            Program.nextDialog = Program.NextDialog.LicenseConfiguration;
            // The location is saved before Close so it records where the form last stood.
            Program.currentDialogPosition = this.Location;
            this.Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Cancel records Finished as the next step instead of leaving the wizard another way.
            Program.nextDialog = Program.NextDialog.Finished;
            Program.currentDialogPosition = this.Location;
            this.Close();
        }

        private void textBox1_TextChanged(object sender, EventArgs e)
        {
        }

        private void FormWelcome_Shown(object sender, EventArgs e)
        {
        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
        }

        //  –––––– if back button is clicked the dialog should be hiden and the proper back (depending of maintenance or not) shown
        private void buttonBack_Click(object sender, EventArgs e)
        {
            // Any count above zero selects maintenance selection, and zero or a negative count
            // selects license agreement.
            if (Program.appConfig.totalNoOfDNVSAppsInstalled > 0)
                Program.nextDialog = Program.NextDialog.MaintenanceSelection;
            else
                Program.nextDialog = Program.NextDialog.LicenseAgreement;
            Program.currentDialogPosition = this.Location;
            this.Close();
        }

        private void changeDestFolder32bit_Click(object sender, EventArgs e)
        {
            this.folderBrowserDestFolder32bits.SelectedPath = this.destinationFolderPath32bits.Text;
            DialogResult dialogResult = this.folderBrowserDestFolder32bits.ShowDialog();
            // On Cancel or any other result, the stored root and both labels keep their previous
            // values.
            if (dialogResult != DialogResult.OK)
                return;

            // FolderBrowserDialog returns a drive root with its trailing separator and any other
            // folder without, so the path is trimmed and one appended; the stored root always
            // ends in a single "\\" and the label below shows that same string.
            Program.appConfig.destinationFolders.selectedRootFolder32Bits = this.folderBrowserDestFolder32bits.SelectedPath.TrimEnd('\\') + "\\";
            this.destinationFolderPath32bits.Text = Program.appConfig.destinationFolders.selectedRootFolder32Bits;
            // The status is recomputed only after the new root is stored, so both queries run
            // against the updated setting.
            this.label32bitsSelectedFolderStatus.Text = FormDestinationFolders.DisplayNoOfInstalledProductsUsingThisRoot(Program.appConfig.destinationFolders.isSelectedRootFolder32BitsDefault(), Program.appConfig.destinationFolders.noOfInstalledProductsUsingSelected32bitsFolder());
        }

        /// <summary>
        /// Example: a default root gives "", 0 gives "path not used in any installed products", 1
        /// gives "path used in 1 installed product" and 3 gives "path used in 3 installed
        /// products". A negative count also falls to the plural branch.
        /// </summary>
        internal static string DisplayNoOfInstalledProductsUsingThisRoot(bool bIsSelectedFolderDefault, int NoOfProductUsingThisFolder)
        {
            if (bIsSelectedFolderDefault == true)
                return "";
            switch (NoOfProductUsingThisFolder)
            {
                case 0:
                    return "path not used in any installed products";
                case 1:
                    return "path used in " + NoOfProductUsingThisFolder + " installed product";
                default:
                    return "path used in " + NoOfProductUsingThisFolder + " installed products";
            }
        }

        private void changeDestFolder64bit_Click(object sender, EventArgs e)
        {
            // This works the same way as the 32-bit handler but uses the 64-bit browser, setting
            // and labels.
            this.folderBrowserDestFolder64bits.SelectedPath = this.destinationFolderPath64bits.Text;
            DialogResult dialogResult = this.folderBrowserDestFolder64bits.ShowDialog();
            if (dialogResult != DialogResult.OK)
                return;

            // The result is trimmed and given a single trailing separator, as with the 32-bit
            // root.
            Program.appConfig.destinationFolders.selectedRootFolder64Bits = this.folderBrowserDestFolder64bits.SelectedPath.TrimEnd('\\') + "\\";
            this.destinationFolderPath64bits.Text = Program.appConfig.destinationFolders.selectedRootFolder64Bits;
            this.label64bitsSelectedFolderStatus.Text = FormDestinationFolders.DisplayNoOfInstalledProductsUsingThisRoot(Program.appConfig.destinationFolders.isSelectedRootFolder64BitsDefault(), Program.appConfig.destinationFolders.noOfInstalledProductsUsingSelected64bitsFolder());
        }

        //  –––––– Function is called when form is loaded. Displays appropriate strings in GUI
        private void FormDestinationFolders_Load(object sender, EventArgs e)
        {
            // Only the status labels are filled here, and the path labels keep whatever text other
            // code has given them.
            this.label32bitsSelectedFolderStatus.Text = FormDestinationFolders.DisplayNoOfInstalledProductsUsingThisRoot(Program.appConfig.destinationFolders.isSelectedRootFolder32BitsDefault(), Program.appConfig.destinationFolders.noOfInstalledProductsUsingSelected32bitsFolder());
            this.label64bitsSelectedFolderStatus.Text = FormDestinationFolders.DisplayNoOfInstalledProductsUsingThisRoot(Program.appConfig.destinationFolders.isSelectedRootFolder64BitsDefault(), Program.appConfig.destinationFolders.noOfInstalledProductsUsingSelected64bitsFolder());
        }

        protected override void Dispose(bool disposing)
        {
            // When disposing is false, only the base class runs, and the managed components are
            // left alone.
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        //  –––––– Code for installer Form

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormDestinationFolders));
            this.buttonBack = new Button();
            this.buttonCancel = new Button();
            this.buttonNext = new Button();
            this.dialogBoldDescription = new Label();
            this.dialogDescription = new Label();
            this.pictureBox2 = new PictureBox();
            this.pictureBox1 = new PictureBox();
            this.destinationFolderDescription32 = new Label();
            this.changeDestFolder32bit = new Button();
            this.folderBrowserDestFolder32bits = new FolderBrowserDialog();
            this.destinationFolderPath32bits = new Label();
            this.destinationFolderPath64bits = new Label();
            this.changeDestFolder64bit = new Button();
            this.destinationFolderDescription64 = new Label();
            this.pictureBoxDestFolder64bits = new PictureBox();
            this.folderBrowserDestFolder64bits = new FolderBrowserDialog();
            this.label32bitsSelectedFolderStatus = new Label();
            this.label64bitsSelectedFolderStatus = new Label();
	    	((ISupportInitialize) this.pictureBox2).BeginInit();
            ((ISupportInitialize) this.pictureBox1).BeginInit();
            ((ISupportInitialize)this.pictureBoxDestFolder64bits).BeginInit();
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
            this.dialogBoldDescription.Size = new Size(107, 13);
            this.dialogBoldDescription.TabIndex = 5;
            this.dialogBoldDescription.Text = "Destination folder";
            //
            // dialogDescription
            //
            this.dialogDescription.AutoSize = true;
            this.dialogDescription.BackColor = SystemColors.Window;
            this.dialogDescription.Location = new Point(42, 32);
            this.dialogDescription.Name = "dialogDescription";
            this.dialogDescription.Size = new Size(238, 13);
            this.dialogDescription.TabIndex = 6;
            this.dialogDescription.Text = "Click Next to install new applications to this folder";
            //
            // pictureBox2
            //
            this.pictureBox2.Image = global::WindowsForms_event.Properties.Resources.DestIcon;
            this.pictureBox2.Location = new Point(45, 87);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new Size(36, 35);
            this.pictureBox2.TabIndex = 7;
            this.pictureBox2.TabStop = false;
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
            // destinationFolderDescription32
            //
            this.destinationFolderDescription32.AutoSize = true;
            this.destinationFolderDescription32.Location = new Point(107, 87);
            this.destinationFolderDescription32.Name = "destinationFolderDescription32";
            this.destinationFolderDescription32.Size = new Size(269, 13);
            this.destinationFolderDescription32.TabIndex = 8;
            this.destinationFolderDescription32.Text = "Install new Sesam (32-bit) applications in this root folder:";
            //
            // changeDestFolder32bit
            //
            this.changeDestFolder32bit.Location = new Point(418, 98);
            this.changeDestFolder32bit.Name = "changeDestFolder32bit";
            this.changeDestFolder32bit.Size = new Size(75, 23);
            this.changeDestFolder32bit.TabIndex = 9;
            this.changeDestFolder32bit.Text = "Change...";
            this.changeDestFolder32bit.UseVisualStyleBackColor = true;
            this.changeDestFolder32bit.Click += new EventHandler(this.changeDestFolder32bit_Click);
            //
            // destinationFolderPath32bits
            //
            this.destinationFolderPath32bits.AutoSize = true;
            this.destinationFolderPath32bits.Location = new Point(110, 108);
            this.destinationFolderPath32bits.Name = "destinationFolderPath32bits";
            this.destinationFolderPath32bits.Size = new Size(35, 13);
            this.destinationFolderPath32bits.TabIndex = 10;
            this.destinationFolderPath32bits.Text = "label1";
            //
            // destinationFolderPath64bits
            //
            this.destinationFolderPath64bits.AutoSize = true;
            this.destinationFolderPath64bits.Location = new Point(110, 192);
            this.destinationFolderPath64bits.Name = "destinationFolderPath64bits";
            this.destinationFolderPath64bits.Size = new Size(35, 13);
            this.destinationFolderPath64bits.TabIndex = 14;
            this.destinationFolderPath64bits.Text = "label1";
            //
            // changeDestFolder64bit
            //
            this.changeDestFolder64bit.Location = new Point(418, 182);
            this.changeDestFolder64bit.Name = "changeDestFolder64bit";
            this.changeDestFolder64bit.Size = new Size(75, 23);
            this.changeDestFolder64bit.TabIndex = 13;
            this.changeDestFolder64bit.Text = "Change...";
            this.changeDestFolder64bit.UseVisualStyleBackColor = true;
            this.changeDestFolder64bit.Click += new EventHandler(this.changeDestFolder64bit_Click);
            //
            // destinationFolderDescription64
            //
            this.destinationFolderDescription64.AutoSize = true;
            this.destinationFolderDescription64.Location = new Point(107, 171);
            this.destinationFolderDescription64.Name = "destinationFolderDescription64";
            this.destinationFolderDescription64.Size = new Size(269, 13);
            this.destinationFolderDescription64.TabIndex = 12;
            this.destinationFolderDescription64.Text = "Install new Sesam (64-bit) applications in this root folder:";
            //
            // pictureBoxDestFolder64bits
            //
            this.pictureBoxDestFolder64bits.Image = global::WindowsForms_event.Properties.Resources.DestIcon;
            this.pictureBoxDestFolder64bits.Location = new Point(45, 171);
            this.pictureBoxDestFolder64bits.Name = "pictureBoxDestFolder64bits";
            this.pictureBoxDestFolder64bits.Size = new Size(36, 35);
            this.pictureBoxDestFolder64bits.TabIndex = 11;
            this.pictureBoxDestFolder64bits.TabStop = false;
            //
            // label32bitsSelectedFolderStatus
            //
            this.label32bitsSelectedFolderStatus.AutoSize = true;
            this.label32bitsSelectedFolderStatus.Font = new Font("Microsoft Sans Serif", 8.25f);
            this.label32bitsSelectedFolderStatus.Location = new Point(110, 125);
            this.label32bitsSelectedFolderStatus.Name = "label32bitsSelectedFolderStatus";
            this.label32bitsSelectedFolderStatus.Size = new Size(35, 13);
            this.label32bitsSelectedFolderStatus.TabIndex = 15;
            this.label32bitsSelectedFolderStatus.Text = "label1";            
            //
            // label64bitsSelectedFolderStatus
            //
            this.label64bitsSelectedFolderStatus.AutoSize = true;
            this.label64bitsSelectedFolderStatus.Location = new Point(110, 209);
            this.label64bitsSelectedFolderStatus.Name = "label64bitsSelectedFolderStatus";
            this.label64bitsSelectedFolderStatus.Size = new Size(35, 13);
            this.label64bitsSelectedFolderStatus.TabIndex = 16;
            this.label64bitsSelectedFolderStatus.Text = "label1";            
            //
            // FormDestinationFolders
            //
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(510, 360);
            this.Controls.Add(this.label64bitsSelectedFolderStatus);
            this.Controls.Add(this.label32bitsSelectedFolderStatus);
            this.Controls.Add(this.destinationFolderPath64bits);
            this.Controls.Add(this.changeDestFolder64bit);
            this.Controls.Add(this.destinationFolderDescription64);
            this.Controls.Add(this.pictureBoxDestFolder64bits);
            this.Controls.Add(this.destinationFolderPath32bits);
            this.Controls.Add(this.changeDestFolder32bit);
            this.Controls.Add(this.destinationFolderDescription32);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.dialogDescription);
            this.Controls.Add(this.dialogBoldDescription);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.buttonBack);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonNext);
            this.Icon = (Icon) resources.GetObject("$this.Icon");
            this.MaximumSize = new Size(526, 398);
            this.MinimumSize = new Size(526, 398);
            this.Name = "FormDestinationFolders";
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "MELVENIX Software Sesam Installer";
            this.Load += new EventHandler(this.FormDestinationFolders_Load);
            ((ISupportInitialize) this.pictureBox2).EndInit();
            ((ISupportInitialize) this.pictureBox1).EndInit();
            ((ISupportInitialize)this.pictureBoxDestFolder64bits).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
