/*
 * Uninstall page of the wizard. The constructor adds every installed package of every configured
 * package group to a checked list box, and it keeps two parallel lists so that each item index
 * maps back to its group and its package. The Uninstall button stays disabled until at least one
 * item is checked. A click then runs the uninstall command for each checked item in turn and logs
 * its exit code or error message. Afterwards the list, Back and Cancel are disabled and the button
 * becomes Finish. Finish, Cancel and Back each record the next dialog and the form's location in
 * Program's static fields and close the form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using WindowsForms_event;

namespace WindowsForms_Uninstall
{
    internal class FormUninstall : Form
    {
        private IContainer components = null;
        private Button buttonBack;
        private Button buttonCancel;
        private Button buttonNext;
        private PictureBox pictureBox1;
        private Label dialogBoldDescription;
        private Label dialogDescription;
        private Label labelInstalledApplications;
        private Label labelResults;
        private CheckedListBox checkedListBoxInstalledApplications;
        private ListBox listBoxResults;
        // Same order as the items of checkedListBoxInstalledApplications.
        private List<InstallPackages> itemPackages = new List<InstallPackages>();
        /// <summary>
        /// Parallel to itemPackages: index i in both lists and in the list box describes the same
        /// entry.
        /// </summary>
        private List<InstallPackage> itemInstalledPackages = new List<InstallPackage>();
        private bool bUninstallFinished = false;

        internal FormUninstall()
        {
            this.InitializeComponent();
            // Adds one item per installed package. A group with three installed packages adds
            // three items, all pointing to the same InstallPackages in itemPackages.
            foreach (InstallPackages packages in Program.appConfig.MELVENIXInstPkgs)
            {
                foreach (InstallPackage installedPackage in packages.installedPackages)
                {
                    this.itemPackages.Add(packages);
                    this.itemInstalledPackages.Add(installedPackage);
                    this.checkedListBoxInstalledApplications.Items.Add(installedPackage.ProductNameInThisSetupIncludingVersion(packages));
                }
            }
        }

        //  –––––– Uninstall removes the checked packages; after that the same button is Finish
        private void buttonNext_Click(object sender, EventArgs e)
        {
            if (!this.bUninstallFinished)
            {
                this.RunUninstall();
                return;
            }
            Program.nextDialog = Program.NextDialog.Finished;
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
            Program.nextDialog = Program.NextDialog.MaintenanceSelection;
            Program.currentDialogPosition = this.Location;
            this.Close();
        }

        private void checkedListBoxInstalledApplications_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // ItemCheck comes before the item's state changes, so the new value is counted here.
            int noOfChecked = this.checkedListBoxInstalledApplications.CheckedIndices.Count;
            // Example: two items are checked and the user unchecks one. Count is still 2,
            // CurrentValue Checked lowers it to 1, NewValue Unchecked adds nothing, so the button
            // stays enabled.
            if (e.CurrentValue == CheckState.Checked)
                noOfChecked--;
            if (e.NewValue == CheckState.Checked)
                noOfChecked++;
            this.buttonNext.Enabled = noOfChecked > 0;
        }

        //  –––––– Runs msiexec /x for each checked package, one at a time
        private void RunUninstall()
        {
            // CheckedIndices are list box indices, which is why the two parallel lists must keep
            // the same order as the items.
            foreach (int index in this.checkedListBoxInstalledApplications.CheckedIndices)
            {
                InstallPackages packages = this.itemPackages[index];
                InstallPackage installPackage = this.itemInstalledPackages[index];
                string name = this.checkedListBoxInstalledApplications.Items[index].ToString();
                try
                {
                    // The group's command object is used for the program to start, but its
                    // Arguments are replaced on the next line.
                    ProcessStartInfo command = packages.GetMsiCommandObj(installPackage);
                    // With a product code P and display option Q this gives: /x "P" Q.
                    command.Arguments = "/x \"" + installPackage.ProductCodeInThisSetup + "\" " + Program.appConfig.msi_uninstall_displayOption;
                    using (Process process = Process.Start(command))
                    {
                        process.WaitForExit();
                        this.listBoxResults.Items.Add(name + ": exit code " + process.ExitCode);
                    }
                }
                catch (Exception exc)
                {
                    // A package msiexec cannot be started for is reported and the next one is tried.
                    this.listBoxResults.Items.Add(name + ": " + exc.Message);
                }
                this.listBoxResults.Refresh();
            }
            // Set whatever the outcomes were, so a second click closes the page instead of
            // uninstalling again.
            this.bUninstallFinished = true;
            // Nothing is left to choose, go back to or cancel once msiexec has run.
            this.checkedListBoxInstalledApplications.Enabled = false;
            this.buttonBack.Enabled = false;
            this.buttonCancel.Enabled = false;
            this.buttonNext.Text = "Finish";
            this.dialogDescription.Text = "Click Finish to exit the installer";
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
            this.labelInstalledApplications = new Label();
            this.checkedListBoxInstalledApplications = new CheckedListBox();
            this.labelResults = new Label();
            this.listBoxResults = new ListBox();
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
            this.buttonNext.Enabled = false;
            this.buttonNext.Location = new Point(337, 326);
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.Size = new Size(75, 23);
            this.buttonNext.TabIndex = 1;
            this.buttonNext.Text = "Uninstall";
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
            this.dialogBoldDescription.Size = new Size(130, 13);
            this.dialogBoldDescription.TabIndex = 5;
            this.dialogBoldDescription.Text = "Uninstall applications";
            //
            // dialogDescription
            //
            this.dialogDescription.AutoSize = true;
            this.dialogDescription.BackColor = SystemColors.Window;
            this.dialogDescription.Location = new Point(42, 32);
            this.dialogDescription.Name = "dialogDescription";
            this.dialogDescription.Size = new Size(292, 13);
            this.dialogDescription.TabIndex = 6;
            this.dialogDescription.Text = "Check the applications to remove and click Uninstall";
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
            // labelInstalledApplications
            //
            this.labelInstalledApplications.AutoSize = true;
            this.labelInstalledApplications.Location = new Point(12, 68);
            this.labelInstalledApplications.Name = "labelInstalledApplications";
            this.labelInstalledApplications.Size = new Size(110, 13);
            this.labelInstalledApplications.TabIndex = 7;
            this.labelInstalledApplications.Text = "Installed applications:";
            //
            // checkedListBoxInstalledApplications
            //
            this.checkedListBoxInstalledApplications.CheckOnClick = true;
            this.checkedListBoxInstalledApplications.FormattingEnabled = true;
            this.checkedListBoxInstalledApplications.Location = new Point(15, 84);
            this.checkedListBoxInstalledApplications.Name = "checkedListBoxInstalledApplications";
            this.checkedListBoxInstalledApplications.Size = new Size(478, 94);
            this.checkedListBoxInstalledApplications.TabIndex = 0;
            this.checkedListBoxInstalledApplications.ItemCheck += new ItemCheckEventHandler(this.checkedListBoxInstalledApplications_ItemCheck);
            //
            // labelResults
            //
            this.labelResults.AutoSize = true;
            this.labelResults.Location = new Point(12, 188);
            this.labelResults.Name = "labelResults";
            this.labelResults.Size = new Size(45, 13);
            this.labelResults.TabIndex = 8;
            this.labelResults.Text = "Results:";
            //
            // listBoxResults
            //
            this.listBoxResults.FormattingEnabled = true;
            this.listBoxResults.HorizontalScrollbar = true;
            this.listBoxResults.Location = new Point(15, 204);
            this.listBoxResults.Name = "listBoxResults";
            this.listBoxResults.Size = new Size(478, 108);
            this.listBoxResults.TabIndex = 9;
            this.listBoxResults.TabStop = false;
            //
            // FormUninstall
            //
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(510, 360);
            this.Controls.Add(this.listBoxResults);
            this.Controls.Add(this.labelResults);
            this.Controls.Add(this.checkedListBoxInstalledApplications);
            this.Controls.Add(this.labelInstalledApplications);
            this.Controls.Add(this.dialogDescription);
            this.Controls.Add(this.dialogBoldDescription);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.buttonBack);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonNext);
            this.MaximumSize = new Size(526, 398);
            this.MinimumSize = new Size(526, 398);
            this.Name = "FormUninstall";
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "MELVENIX Software Sesam Installer";
            ((ISupportInitialize) this.pictureBox1).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
