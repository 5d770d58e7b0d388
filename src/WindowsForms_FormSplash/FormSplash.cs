/*
 * Shows the installer banner and title at start-up and closes itself once two seconds have passed
 * since Program.startUpTimer. A 100 ms timer, enabled in InitializeComponent, checks the elapsed
 * time on each tick. Example: if reading the media took 1.5 s, the splash stays for about 0.5 s;
 * if it took over 2 s, it closes on the first tick.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WindowsForms_event;

namespace WindowsForms_FormSplash
{
    public class FormSplash : Form
    {
        private IContainer components = null;
        private PictureBox pictureBox1;
        private Label dialogBoldDescription;
        private System.Windows.Forms.Timer timerSplash;

        public FormSplash()
        {
            this.InitializeComponent();
        }

        //  –––––– the splash closes itself; Main has already set nextDialog, so it is not touched here
        private void timerSplash_Tick(object sender, EventArgs e)
        {
            // Counted from Program.startUpTimer, not from when the splash opened, so the time
            // spent reading the media already counts towards the two seconds.
            if (DateTime.Now - Program.startUpTimer < TimeSpan.FromSeconds(2))
                return;
            // Stopped first so no further tick calls Close again.
            this.timerSplash.Stop();
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            // The timer belongs to the designer container, so it is disposed with it.
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        //  –––––– Code for installer Form

        private void InitializeComponent()
        {
            this.components = new Container();
            this.pictureBox1 = new PictureBox();
            this.dialogBoldDescription = new Label();
            this.timerSplash = new System.Windows.Forms.Timer(this.components);
            ((ISupportInitialize) this.pictureBox1).BeginInit();
            this.SuspendLayout();
            //
            // dialogBoldDescription
            //
            this.dialogBoldDescription.AutoSize = true;
            this.dialogBoldDescription.BackColor = SystemColors.Window;
            this.dialogBoldDescription.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, (byte) 0);
            this.dialogBoldDescription.Location = new Point(13, 8);
            this.dialogBoldDescription.Name = "dialogBoldDescription";
            this.dialogBoldDescription.Size = new Size(262, 13);
            this.dialogBoldDescription.TabIndex = 5;
            this.dialogBoldDescription.Text = "MELVENIX Software PipelineTools Installer";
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
            // timerSplash
            //
            this.timerSplash.Enabled = true;
            this.timerSplash.Interval = 100;
            this.timerSplash.Tick += new EventHandler(this.timerSplash_Tick);
            //
            // FormSplash
            //
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(510, 360);
            this.Controls.Add(this.dialogBoldDescription);
            this.Controls.Add(this.pictureBox1);
            this.MaximumSize = new Size(526, 398);
            this.MinimumSize = new Size(526, 398);
            this.Name = "FormSplash";
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.StartPosition = FormStartPosition.Manual;
            // Main shows the splash without GetLastDialogPosition, so the title is set here.
            this.Text = "MELVENIX Software PipelineTools Installer";
            ((ISupportInitialize) this.pictureBox1).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
