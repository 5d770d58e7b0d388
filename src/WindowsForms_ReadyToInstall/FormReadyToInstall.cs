/*
 * Last page of the install wizard. On Load it sorts Program.JobsInQueueQ and lists each queued
 * product. Install then runs every product's setup commands in queue order and adds each exit code
 * or exception message to the results list. After that run Back and Cancel are disabled and the
 * Install button becomes Finish, so bInstallFinished decides whether a click installs or closes
 * the page. Leaving the page records the next dialog and the form's location in Program's static
 * fields before Close. In unattended mode the Shown handler queues, lists, installs and closes by
 * itself, without waiting for a click.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using WindowsForms_event;
using WindowsForms_ApplicationsSelections;

namespace WindowsForms_ReadyToInstall
{
    internal class FormReadyToInstall : Form
    {
        private IContainer components = null;
        private Button buttonBack;
        private Button buttonCancel;
        private Button buttonNext;
        private PictureBox pictureBox1;
        private Label labelQueuedProducts;
        private Label labelResults;
        private Label dialogBoldDescription;
        private Label dialogDescription;
        private ListBox listBoxQueuedProducts;
        private ListBox listBoxResults;
        /// <summary>
        /// Set only by RunInstall; from then on buttonNext closes the wizard instead of running the
        /// setups.
        /// </summary>
        private bool bInstallFinished = false;

        internal FormReadyToInstall()
        {
            this.InitializeComponent();
        }

        //  –––––– Install runs the queued setups; after that the same button is Finish
        private void buttonNext_Click(object sender, EventArgs e)
        {
            if (!this.bInstallFinished)
            {
                this.RunInstall();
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
            Program.nextDialog = Program.NextDialog.ApplicationSelection;
            Program.currentDialogPosition = this.Location;
            this.Close();
        }

        private void FormReadyToInstall_Load(object sender, EventArgs e)
        {
            this.ListJobsInQueue();
        }

        //  –––––– Unattended (INSTALL_APPLICATIONS_AND_EXIT): queue, list, install and close without a user
        private void FormReadyToInstall_Shown(object sender, EventArgs e)
        {
            if (!Program.CommandArguments.INSTALL_APPLICATIONS_AND_EXIT)
                return;
            // The selection page is never shown in this mode; its constructor preselects the
            // applications and queues them, which is all that is needed here.
            using (new FormApplicationsSelections())
            {
            }
            // Load listed the queue before the selection form above filled it, so it is listed
            // again here.
            this.ListJobsInQueue();
            // Paint the list before the setups block the message loop.
            this.Refresh();
            // RunInstall also turns the buttons into Finish, but the Close that follows means they
            // are never clicked in this mode.
            this.RunInstall();
            Program.nextDialog = Program.NextDialog.Finished;
            Program.currentDialogPosition = this.Location;
            this.Close();
        }

        private void ListJobsInQueue()
        {
            // Items are cleared before they are added, so a second call from the Shown handler
            // does not list any product twice.
            Program.JobsInQueueQ.SortAndRearrange();
            this.listBoxQueuedProducts.Items.Clear();
            foreach (Program.jobInQueue job in Program.JobsInQueueQ._jobInQueue)
                this.listBoxQueuedProducts.Items.Add(job.productNameInThisSetup);
        }

        //  –––––– Runs each queued product's msiexec commands in queue order, one at a time
        private void RunInstall()
        {
            foreach (Program.jobInQueue job in Program.JobsInQueueQ._jobInQueue)
            {
                // Find returns null when no configured package has a matching productName; the
                // call on it below then throws inside the try and is reported as that product's
                // message.
                InstallPackages packages = Program.appConfig.MELVENIXInstPkgs.Find(o => o.productName == job.productName);
                try
                {
                    foreach (ProcessStartInfo command in packages.setupCommands())
                    {
                        // WaitForExit keeps the commands strictly one after another, and the UI
                        // thread waits with them.
                        using (Process process = Process.Start(command))
                        {
                            process.WaitForExit();
                            this.listBoxResults.Items.Add(job.productNameInThisSetup + ": exit code " + process.ExitCode);
                        }
                    }
                }
                catch (Exception exc)
                {
                    // A product that cannot be set up is reported and the next one is tried.
                    this.listBoxResults.Items.Add(job.productNameInThisSetup + ": " + exc.Message);
                }
                // Repaints after each product, because the message loop does not run while the
                // setups are being waited on.
                this.listBoxResults.Refresh();
            }
            // Set even when some products failed, so the page cannot run the queue a second time.
            this.bInstallFinished = true;
            // Nothing is left to go back to or cancel once the setups have run.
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
            this.labelQueuedProducts = new Label();
            this.listBoxQueuedProducts = new ListBox();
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
            this.buttonNext.Location = new Point(337, 326);
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.Size = new Size(75, 23);
            this.buttonNext.TabIndex = 1;
            this.buttonNext.Text = "Install";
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
            this.dialogBoldDescription.Size = new Size(169, 13);
            this.dialogBoldDescription.TabIndex = 5;
            this.dialogBoldDescription.Text = "Ready to install the applications";
            //
            // dialogDescription
            //
            this.dialogDescription.AutoSize = true;
            this.dialogDescription.BackColor = SystemColors.Window;
            this.dialogDescription.Location = new Point(42, 32);
            this.dialogDescription.Name = "dialogDescription";
            this.dialogDescription.Size = new Size(203, 13);
            this.dialogDescription.TabIndex = 6;
            this.dialogDescription.Text = "Click Install to install these applications";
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
            // labelQueuedProducts
            //
            this.labelQueuedProducts.AutoSize = true;
            this.labelQueuedProducts.Location = new Point(12, 68);
            this.labelQueuedProducts.Name = "labelQueuedProducts";
            this.labelQueuedProducts.Size = new Size(135, 13);
            this.labelQueuedProducts.TabIndex = 7;
            this.labelQueuedProducts.Text = "Applications to be installed:";
            //
            // listBoxQueuedProducts
            //
            this.listBoxQueuedProducts.FormattingEnabled = true;
            this.listBoxQueuedProducts.Location = new Point(15, 84);
            this.listBoxQueuedProducts.Name = "listBoxQueuedProducts";
            this.listBoxQueuedProducts.Size = new Size(478, 95);
            this.listBoxQueuedProducts.TabIndex = 8;
            this.listBoxQueuedProducts.TabStop = false;
            //
            // labelResults
            //
            this.labelResults.AutoSize = true;
            this.labelResults.Location = new Point(12, 188);
            this.labelResults.Name = "labelResults";
            this.labelResults.Size = new Size(45, 13);
            this.labelResults.TabIndex = 9;
            this.labelResults.Text = "Results:";
            //
            // listBoxResults
            //
            this.listBoxResults.FormattingEnabled = true;
            this.listBoxResults.HorizontalScrollbar = true;
            this.listBoxResults.Location = new Point(15, 204);
            this.listBoxResults.Name = "listBoxResults";
            this.listBoxResults.Size = new Size(478, 108);
            this.listBoxResults.TabIndex = 10;
            this.listBoxResults.TabStop = false;
            //
            // FormReadyToInstall
            //
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(510, 360);
            this.Controls.Add(this.listBoxResults);
            this.Controls.Add(this.labelResults);
            this.Controls.Add(this.listBoxQueuedProducts);
            this.Controls.Add(this.labelQueuedProducts);
            this.Controls.Add(this.dialogDescription);
            this.Controls.Add(this.dialogBoldDescription);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.buttonBack);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonNext);
            this.MaximumSize = new Size(526, 398);
            this.MinimumSize = new Size(526, 398);
            this.Name = "FormReadyToInstall";
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "MELVENIX Software Sesam Installer";
            this.Load += new EventHandler(this.FormReadyToInstall_Load);
            this.Shown += new EventHandler(this.FormReadyToInstall_Shown);
            ((ISupportInitialize) this.pictureBox1).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
