/*
 * Shows a setup page where the user picks applications to install from a tree of product groups
 * and products, with status text for the clicked node in a list beside the tree. Tree nodes are
 * linked to data only through their Text. A node whose text matches a productGroupName in
 * listNodePropProductGroup is handled as a group, and one that matches a productName in
 * Program.appConfig.MELVENIXInstPkgs is handled as a product. Clicks toggle check state stored on
 * those group and package objects, and updateIconOnThisTreeNode then recomputes state icons and
 * tooltips from that state. SaveAllSelectedApplicationsInJobsInQueue rebuilds the shared
 * Program.JobsInQueueQ, the status label and the Next button after every change, and each
 * navigation button stores the following step in Program.nextDialog before closing the form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Text;
using System.Drawing;
using WindowsInstaller;

namespace WindowsForms_ApplicationsSelections
{
    class FormApplicationsSelections : Form
    {

        private IContainer components;
        private PictureBox pictureBox1;
        private Button buttonBack;
        private Button buttonCancel;
        private Button buttonNext;
        private Label StatusLabel;
        private Label label3;
        private Button buttonSelectAll;
        private Button buttonClearAll;
        private System.Windows.Forms.ImageList imageList1;
        private Label label4;
        private ListBox listBoxDescription;
        private PictureBox pictureBox2;
        /// <summary>
        /// Public so other code can reach the heading label and the product tree, for example the
        /// preselection call made in the constructor, which receives this form.
        /// </summary>
        public Label SelectProductDialogDescription;
        public TreeView treeViewProductList;
        /// <summary>
        /// Static, so all instances share one summary; each constructor replaces it, and
        /// setProductListStatusTag resets and refills its counters.
        /// </summary>
        internal static installStatusSummary instStatusSummary;
        /// <summary>
        /// Group descriptors matched to tree nodes by productGroupName; a node whose text appears
        /// here is aggregated from its children instead of being looked up as a package.
        /// </summary>
        internal List<nodePropProductGroup> listNodePropProductGroup;
        /// <summary>
        /// Line separator used by the two-argument WrapText overload.
        /// </summary>
        private const string LabelBreak = "\r\n";

        /// <summary>
        /// Disposes the designer container, which owns imageList1, then lets the base Form dispose
        /// its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. Next starts disabled until SaveAllSelectedApplicationsInJobsInQueue
        /// counts a checked product, Select All and Clear All start hidden, the tree draws its
        /// check icons from imageList1 through StateImageIndex, and Load is wired to
        /// treeViewProductList_Load.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(WindowsForms_ApplicationsSelections.FormApplicationsSelections));
            this.SelectProductDialogDescription = new Label();
            this.buttonBack = new Button();
            this.buttonCancel = new Button();
            this.buttonNext = new Button();
            this.StatusLabel = new Label();
            this.treeViewProductList = new TreeView();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.label3 = new Label();
            this.buttonSelectAll = new Button();
            this.buttonClearAll = new Button();
            this.label4 = new Label();
            this.listBoxDescription = new ListBox();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            base.SuspendLayout();
            this.SelectProductDialogDescription.AutoSize = true;
            this.SelectProductDialogDescription.BackColor = System.Drawing.SystemColors.Window;
            this.SelectProductDialogDescription.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.SelectProductDialogDescription.ForeColor = System.Drawing.SystemColors.ControlText;
            this.SelectProductDialogDescription.Location = new System.Drawing.Point(2, 21);
            this.SelectProductDialogDescription.Name = "SelectProductDialogDescription";
            this.SelectProductDialogDescription.Size = new System.Drawing.Size(289, 13);
            this.SelectProductDialogDescription.TabIndex = 5;
            this.SelectProductDialogDescription.Text = "Select the Sesam applications you want to install.";
            this.buttonBack.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
            this.buttonBack.Location = new System.Drawing.Point(290, 325);
            this.buttonBack.Name = "buttonBack";
            this.buttonBack.Size = new System.Drawing.Size(75, 23);
            this.buttonBack.TabIndex = 6;
            this.buttonBack.Text = "< Back";
            this.buttonBack.UseVisualStyleBackColor = true;
            this.buttonBack.Click += new EventHandler(this.buttonBack_Click);
            this.buttonCancel.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
            this.buttonCancel.Location = new System.Drawing.Point(452, 325);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            this.buttonNext.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
            this.buttonNext.Enabled = false;
            this.buttonNext.Location = new System.Drawing.Point(371, 325);
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.Size = new System.Drawing.Size(75, 23);
            this.buttonNext.TabIndex = 1;
            this.buttonNext.Text = "Next >";
            this.buttonNext.UseVisualStyleBackColor = true;
            this.buttonNext.Click += new EventHandler(this.buttonNext_Click);
            this.StatusLabel.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
            this.StatusLabel.AutoSize = true;
            this.StatusLabel.Location = new System.Drawing.Point(2, 300);
            this.StatusLabel.Name = "StatusLabel";
            this.StatusLabel.Size = new System.Drawing.Size(0, 13);
            this.StatusLabel.TabIndex = 10;
            this.treeViewProductList.Anchor = AnchorStyles.Bottom | AnchorStyles.Top | AnchorStyles.Left;
            this.treeViewProductList.Location = new System.Drawing.Point(5, 105);
            this.treeViewProductList.Name = "treeViewProductList";
            this.treeViewProductList.ShowNodeToolTips = true;
            this.treeViewProductList.Size = new System.Drawing.Size(258, 186);
            this.treeViewProductList.StateImageList = this.imageList1;
            this.treeViewProductList.TabIndex = 3;
            this.treeViewProductList.AfterSelect += new TreeViewEventHandler(this.treeViewProductList_AfterSelect);
            this.treeViewProductList.NodeMouseClick += new TreeNodeMouseClickEventHandler(this.treeView_NodeMouseClick);
            this.treeViewProductList.Click += new EventHandler(this.treeViewProductList_Click);
            this.imageList1.ImageStream = (System.Windows.Forms.ImageListStreamer)resources.GetObject("imageList1.ImageStream");
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "ucheck16x16.ico");
            this.imageList1.Images.SetKeyName(1, "check16x16.ico");
            this.imageList1.Images.SetKeyName(2, "Disable-1.ico");
            this.imageList1.Images.SetKeyName(3, "check16x16-partly.ico");
            this.imageList1.Images.SetKeyName(4, "checked green16x16.ico");
            this.imageList1.Images.SetKeyName(5, "ucheck-Warn.ico");
            this.imageList1.Images.SetKeyName(6, "check16x16-Warn.ico");
            this.imageList1.Images.SetKeyName(7, "check-partly-Warn.ico");
            this.imageList1.Images.SetKeyName(8, "checked green-partly.ico");
            this.imageList1.Images.SetKeyName(9, "uncheck16x16-partly.ico");
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(269, 83);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(60, 13);
            this.label3.TabIndex = 16;
            this.label3.Text = "Description";
            this.buttonSelectAll.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
            this.buttonSelectAll.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.buttonSelectAll.Location = new System.Drawing.Point(12, 325);
            this.buttonSelectAll.Name = "buttonSelectAll";
            this.buttonSelectAll.Size = new System.Drawing.Size(75, 23);
            this.buttonSelectAll.TabIndex = 4;
            this.buttonSelectAll.Text = "Select All";
            this.buttonSelectAll.UseVisualStyleBackColor = true;
            this.buttonSelectAll.Visible = false;
            this.buttonSelectAll.Click += new EventHandler(this.buttonSelectAll_Click);
            this.buttonClearAll.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
            this.buttonClearAll.Location = new System.Drawing.Point(93, 325);
            this.buttonClearAll.Name = "buttonClearAll";
            this.buttonClearAll.Size = new System.Drawing.Size(75, 23);
            this.buttonClearAll.TabIndex = 5;
            this.buttonClearAll.Text = "Clear All";
            this.buttonClearAll.UseVisualStyleBackColor = true;
            this.buttonClearAll.Visible = false;
            this.buttonClearAll.Click += new EventHandler(this.buttonClearAll_Click);
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(2, 83);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(98, 13);
            this.label4.TabIndex = 19;
            this.label4.Text = "Sesam applications";
            this.listBoxDescription.Anchor = AnchorStyles.Bottom | AnchorStyles.Top | AnchorStyles.Left;
            this.listBoxDescription.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.listBoxDescription.FormattingEnabled = true;
            this.listBoxDescription.HorizontalScrollbar = true;
            this.listBoxDescription.Location = new System.Drawing.Point(272, 105);
            this.listBoxDescription.Name = "listBoxDescription";
            this.listBoxDescription.Size = new System.Drawing.Size(256, 186);
            this.listBoxDescription.TabIndex = 20;
            this.listBoxDescription.TabStop = false;
            this.pictureBox2.Image = WindowsForms_event.Properties.Resources.IsDialogBannerDNVS;
            this.pictureBox2.Location = new System.Drawing.Point(23, 0);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(517, 58);
            this.pictureBox2.TabIndex = 21;
            this.pictureBox2.TabStop = false;
            this.pictureBox1.Image = WindowsForms_event.Properties.Resources.IsDialogBannerDNVS;
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(517, 58);
            this.pictureBox1.TabIndex = 4;
            this.pictureBox1.TabStop = false;
            base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new System.Drawing.Size(534, 371);
            base.Controls.Add(this.SelectProductDialogDescription);
            base.Controls.Add(this.pictureBox2);
            base.Controls.Add(this.StatusLabel);
            base.Controls.Add(this.listBoxDescription);
            base.Controls.Add(this.label4);
            base.Controls.Add(this.buttonClearAll);
            base.Controls.Add(this.buttonSelectAll);
            base.Controls.Add(this.label3);
            base.Controls.Add(this.treeViewProductList);
            base.Controls.Add(this.buttonBack);
            base.Controls.Add(this.buttonCancel);
            base.Controls.Add(this.buttonNext);
            base.Controls.Add(this.pictureBox1);
            base.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            this.MaximumSize = new System.Drawing.Size(550, 1000);
            this.MinimumSize = new System.Drawing.Size(526, 398);
            base.Name = "FormApplicationsSelections";
            base.StartPosition = FormStartPosition.Manual;
            this.Text = "MELVENIX Software Sesam Installer";
            base.Load += new EventHandler(this.treeViewProductList_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// The order matters here: the tree must exist and be filled before preselection and the
        /// icon pass. instStatusSummary must be created before setProductListStatusTag, which calls
        /// resetCounters on it.
        /// </summary>
        internal FormApplicationsSelections()
            : base()
        {
            this.InitializeComponent();
            this.listNodePropProductGroup = new List<nodePropProductGroup>();
            this.CreateApplicationSelectionTreeNodes();
            WindowsForms_event.Program.appConfig.preselectAllApplications(this);
            WindowsForms_event.InstallPackages.setCheckStateFromListOfPreselectedApps();
            instStatusSummary = new installStatusSummary();
            this.setProductListStatusTag();
        }

        /// <summary>
        /// Registers the group descriptor in listNodePropProductGroup so later lookups by node text
        /// find it. The two top-level nodes added afterwards have no group entry, so they are
        /// handled as product nodes and take part only if a package with the same name exists.
        /// </summary>
        private void CreateApplicationSelectionTreeNodes()
        {
            this.listNodePropProductGroup.Add(new nodePropProductGroup(this.treeViewProductList, "Pipeline Tools", "For excel based programs such as StableLines, OS-F101 and FatFree, the default save location will be Libraries\\Documents (C:\\Users\\\"<username>\"\\Documents), which is different to the default installation path (C:\\Program Files\\...).  Please be aware of the access permission to write in Program Files of Windows 7. Remember to enable macros in Excel before saving, calculating Etc. For PET users, you may have to double click “More Files” in popup window and open pet_input.pet file to able to use PET for the very first time. ", new List<string>
                {
                    "FatFree",
                    "OS-F101",
                    "PET",
                    "StableLines"
                }));
            this.treeViewProductList.Nodes.Add("MELVENIX Software License Manager");
            this.treeViewProductList.Nodes.Add("MELVENIX Software Application Version Manager");
        }

        /// <summary>
        /// Refreshes every node's icon without changing any state, then totals counts over all
        /// configured packages, not only those shown in the tree. For example, packages with 2, 0
        /// and 1 installed versions give productsInstalled 3 and productNamesNoOf 2. Finally it
        /// appends the general note to the description list.
        /// </summary>
        private void setProductListStatusTag()
        {
            instStatusSummary.resetCounters();
            this.SetAllNodesCheckStateAndCountSelectedApplications(this.treeViewProductList.Nodes);
            foreach (WindowsForms_event.InstallPackages package in WindowsForms_event.Program.appConfig.MELVENIXInstPkgs)
            {
                instStatusSummary.productsInstalled += package.installedPackages.Count;
                instStatusSummary.productsAvailableOnThisMedia += package.instnewPackage.Count;
                if (package.installedPackages.Count > 0)
                {
                    instStatusSummary.productNamesNoOf++;
                }
            }
            this.listBoxDescriptionAddText("You can install more than one version of the individual application on your computer. The applications will be stored in separate folders. Run 'MELVENIX Software Application Version Manager' to set the versions you would like to use as default. This setup does not uninstall any applications.");
            this.listBoxDescriptionAddText(" ");
        }

        /// <summary>
        /// Walks the tree depth first and refreshes each node's icon and tooltip with both flags
        /// false, so no check state changes. Children are processed before their parent. The name
        /// suggests counting, but this method does not count anything.
        /// </summary>
        private void SetAllNodesCheckStateAndCountSelectedApplications(TreeNodeCollection treeViewRoot)
        {
            if (treeViewRoot != null)
            {
                foreach (TreeNode treeNode in treeViewRoot)
                {
                    this.SetAllNodesCheckStateAndCountSelectedApplications(treeNode.Nodes);
                    this.updateIconOnThisTreeNode(treeNode, false, false);
                }
            }
        }

        /// <summary>
        /// Searches only top-level nodes and their direct children, using a case-sensitive exact
        /// match on node text; deeper levels are not searched.
        /// </summary>
        internal bool productExistsInApplicationsSelectionsDialog(string productName)
        {
            foreach (TreeNode treeNode in this.treeViewProductList.Nodes)
            {
                if (treeNode.Text.Equals(productName))
                {
                    return true;
                }
                foreach (TreeNode subNode in treeNode.Nodes)
                {
                    if (subNode.Text.Equals(productName))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Wraps the text at 45 characters per line and adds each piece as a separate list item. An
        /// empty string still adds one blank item, because WrapTextList returns it unchanged.
        /// </summary>
        private void listBoxDescriptionAddText(string addThisText)
        {
            List<string> lines = this.WrapTextList(addThisText, 45);
            foreach (string line in lines)
            {
                this.listBoxDescription.Items.Add(line);
            }
        }

        /// <summary>
        /// Greedy word wrap joined with separator. Text shorter than maxChars is returned
        /// unchanged. A word longer than maxChars is not split and takes a line of its own. Only
        /// single spaces are treated as word breaks.
        /// </summary>
        private string WrapText(string textToWrap, int maxChars, string separator)
        {
            if (textToWrap.Length < maxChars)
            {
                return textToWrap;
            }
            string[] words = textToWrap.Split(new char[]
            {
                ' '
            });
            StringBuilder wrappedText = new StringBuilder("");
            StringBuilder line = new StringBuilder("");
            foreach (string word in words)
            {
                // The first word lands here while line is still empty; with wrappedText also
                // empty, the empty line adds nothing and no separator is written.
                if (line.Length == 0 || line.Length + word.Length + 1 > maxChars)
                {
                    if (wrappedText.Length > 0)
                    {
                        wrappedText.Append(separator);
                    }
                    wrappedText.Append(line);
                    line = new StringBuilder(word);
                }
                else
                {
                    line.Append(" ");
                    line.Append(word);
                }
            }
            // Flushes the last partial line, so the output never ends with a separator.
            if (wrappedText.Length > 0)
            {
                wrappedText.Append(separator);
            }
            wrappedText.Append(line);
            return wrappedText.ToString();
        }

        /// <summary>
        /// Same greedy algorithm as WrapText, but it returns the lines as a list. For example, with
        /// maxChars 10, "aa bbbb cccccc dd" gives "aa bbbb" (2+4+1=7), then "cccccc" starts a new
        /// line because 7+6+1=14&gt;10, and "dd" joins it (6+2+1=9), so the result is ["aa bbbb",
        /// "cccccc dd"].
        /// </summary>
        private List<string> WrapTextList(string textToWrap, int maxChars)
        {
            List<string> lines = new List<string>();
            if (textToWrap.Length < maxChars)
            {
                lines.Add(textToWrap);
                return lines;
            }
            string[] words = textToWrap.Split(new char[]
            {
                ' '
            });
            StringBuilder line = new StringBuilder("");
            foreach (string word in words)
            {
                if (line.Length == 0 || line.Length + word.Length + 1 > maxChars)
                {
                    // Skips the empty builder present before the first word, so no blank leading
                    // line is added.
                    if (line.Length > 0)
                    {
                        lines.Add(line.ToString());
                    }
                    line = new StringBuilder(word);
                }
                else
                {
                    line.Append(" ");
                    line.Append(word);
                }
            }
            if (line.Length > 0)
            {
                lines.Add(line.ToString());
            }
            return lines;
        }

        private string WrapText(string textToWrap, int maxChars)
        {
            return this.WrapText(textToWrap, maxChars, LabelBreak);
        }

        /// <summary>
        /// The horizontal click position decides what happens. Below 19 the click is ignored
        /// entirely. A click from 19 to 35 toggles any node. From 36 to 55 it toggles only nodes
        /// that have a parent. Above 55 it toggles nothing but still shows the description. For
        /// example, X=40 on a top-level node only shows its description, while X=40 on a child node
        /// toggles it and rebuilds the job queue.
        /// </summary>
        private void treeView_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            this.listBoxDescription.Items.Clear();
            if (e.X >= 19)
            {
                if (e.X <= 35 || e.Node.Parent != null)
                {
                    if (e.X <= 55)
                    {
                        this.NodeChangeCheckState(e);
                        this.SaveAllSelectedApplicationsInJobsInQueue();
                    }
                }
                // The list ends up showing what updateProductDescriptionList builds, because that
                // method clears the list again before filling it.
                this.DisplayProductDescription(e.Node, true);
                this.updateProductDescriptionList(e.Node);
            }
        }

        /// <summary>
        /// A node whose text matches no package, such as a group, is toggled and pushes its new
        /// state down to its children. A product node toggles only itself and then has its parent's
        /// aggregate icon recomputed without changing the parent's state.
        /// </summary>
        private void NodeChangeCheckState(TreeNodeMouseClickEventArgs e)
        {
            WindowsForms_event.InstallPackages installPackages = WindowsForms_event.Program.appConfig.MELVENIXInstPkgs.Find((WindowsForms_event.InstallPackages o) => o.productName == e.Node.Text);
            if (installPackages == null)
            {
                this.updateIconOnThisTreeNode(e.Node, true, true);
                return;
            }
            this.updateIconOnThisTreeNode(e.Node, true, false);
            if (e.Node.Parent != null)
            {
                this.updateIconOnThisTreeNode(e.Node.Parent, false, false);
            }
        }


        /// <summary>
        /// Core state and icon routine. For a product node it can toggle the package and mirror the
        /// resulting icon onto every second-level node with the same name. For a group node it can
        /// toggle the group, optionally push that state to its children, and rebuild the group's
        /// aggregate flags from the children before choosing the group icon. In every case it
        /// refreshes the tooltip.
        /// </summary>
        private void updateIconOnThisTreeNode(TreeNode updateIconOnThisNode, bool bChangeStateOnNode, bool bSetNewStateOnSubNodes)
        {
            nodePropProductGroup productGroup = this.listNodePropProductGroup.Find((nodePropProductGroup o) => o.productGroupName == updateIconOnThisNode.Text);
            if (productGroup == null)
            {
                WindowsForms_event.InstallPackages installPackages = WindowsForms_event.Program.appConfig.MELVENIXInstPkgs.Find((WindowsForms_event.InstallPackages o) => o.productName == updateIconOnThisNode.Text);
                if (bChangeStateOnNode && installPackages != null)
                {
                    // setNewState is called with false as its second argument here, while group
                    // propagation and the Select All or Clear All buttons pass true.
                    installPackages.nodeProp.setNewState(!installPackages.nodeProp._checked, false);
                    this.updateCheckstateOnThisProductNodes(updateIconOnThisNode.Text, (int)installPackages.nodeProp.getIconIndex());
                }
                if (installPackages != null)
                {
                    updateIconOnThisNode.StateImageIndex = (int)installPackages.nodeProp.getIconIndex();
                }
            }
            else
            {
                if (bChangeStateOnNode)
                {
                    productGroup._checked = !productGroup._checked;
                }
                // Flags start from neutral values ("all" flags true, "any" flags false) so that
                // each child can only weaken an "all" flag or set an "any" flag. A group with no
                // children keeps these starting values.
                productGroup.bAllProductsInstalledOrSelected = true;
                productGroup.bAnyProductsDisabled = false;
                productGroup.bAnyProductsInstalledOrSelected = false;
                productGroup.bAnyProductsMinorUpgrades = false;
                productGroup.bAllProductsInstalled = true;
                productGroup.bEnableToChangeStateForAnyProduct = false;
                foreach (TreeNode treeNode in updateIconOnThisNode.Nodes)
                {
                    WindowsForms_event.InstallPackages childPackages = WindowsForms_event.Program.appConfig.MELVENIXInstPkgs.Find((WindowsForms_event.InstallPackages o) => o.productName == treeNode.Text);
                    if (childPackages == null)
                    {
                        // A child that matches no package is recursed into with bChangeStateOnNode
                        // set, so if it is itself a group its _checked is flipped during this
                        // pass.
                        this.updateIconOnThisTreeNode(treeNode, true, bSetNewStateOnSubNodes);
                    }
                    else
                    {
                        if (bSetNewStateOnSubNodes)
                        {
                            // Passing the group's new state lets each product apply it through
                            // setNewState. Products that cannot change keep whatever state that
                            // method decides.
                            childPackages.nodeProp.setNewState(productGroup._checked, true);
                        }
                        this.updateCheckstateOnThisProductNodes(treeNode.Text, (int)childPackages.nodeProp.getIconIndex());
                        if (childPackages.nodeProp.disabled)
                        {
                            productGroup.bAnyProductsDisabled = true;
                        }
                        if (childPackages.nodeProp.productMinorUpgrade)
                        {
                            productGroup.bAnyProductsMinorUpgrades = true;
                        }
                        if (childPackages.nodeProp._checked || childPackages.nodeProp.installed)
                        {
                            productGroup.bAnyProductsInstalledOrSelected = true;
                        }
                        // Only products with defaultInheritCheck count against the "all" flags.
                        // For example, with one child installed and another unchecked, uninstalled
                        // and inheriting, bAnyProductsInstalledOrSelected is true but
                        // bAllProductsInstalledOrSelected is false, so the group shows a mixed
                        // icon.
                        if (!childPackages.nodeProp.installed && !childPackages.nodeProp._checked && childPackages.nodeProp.defaultInheritCheck)
                        {
                            productGroup.bAllProductsInstalledOrSelected = false;
                        }
                        if (!childPackages.nodeProp.installed && childPackages.nodeProp.defaultInheritCheck)
                        {
                            productGroup.bAllProductsInstalled = false;
                        }
                        // A disabled child prevents the group from counting as fully installed or
                        // selected, whatever its defaultInheritCheck setting.
                        if (childPackages.nodeProp.disabled)
                        {
                            productGroup.bAllProductsInstalledOrSelected = false;
                        }
                        if (childPackages.nodeProp.productCanBeInstalled())
                        {
                            productGroup.bEnableToChangeStateForAnyProduct = true;
                        }
                        treeNode.StateImageIndex = (int)childPackages.nodeProp.getIconIndex();
                    }
                }
                updateIconOnThisNode.StateImageIndex = (int)productGroup.getIconIndex();
            }
            FormApplicationsSelections.SetTooltipText(updateIconOnThisNode);
        }

        /// <summary>
        /// One product can appear under several groups, so every second-level node with that text
        /// gets the new icon. Top-level nodes are not touched here. Tooltips are refreshed on every
        /// second-level node, whether or not its text matched.
        /// </summary>
        private void updateCheckstateOnThisProductNodes(string productNodeName, int newStateImageIndex)
        {
            foreach (TreeNode treeNode in this.treeViewProductList.Nodes)
            {
                foreach (TreeNode subNode in treeNode.Nodes)
                {
                    if (subNode.Text == productNodeName)
                    {
                        subNode.StateImageIndex = newStateImageIndex;
                    }
                    FormApplicationsSelections.SetTooltipText(subNode);
                }
            }
        }

        /// <summary>
        /// Fills the description list for the clicked node. Group names list their description and
        /// then each child's media and status lines. Specific product names add extra text.
        /// Anything else shows only the product's own details.
        /// </summary>
        private void updateProductDescriptionList(TreeNode eTreeNode)
        {
            this.listBoxDescription.Items.Clear();
            nodePropProductGroup productGroup = this.listNodePropProductGroup.Find((nodePropProductGroup o) => o.productGroupName == eTreeNode.Text);
            switch (eTreeNode.Text)
            {
                // These cases use productGroup without a null check, so each name listed here
                // needs a matching entry in listNodePropProductGroup.
                case "All Sesam Applications":
                case "Nauticus Hull package":
                case "SURF - DeepC package":
                case "Hydrodynamic Analysis - HydroD package":
                case "Structural Analysis - GeniE package":
                case "Pipeline Tools":

                    this.listBoxDescriptionAddText(productGroup.productGroupDescription);
                    this.listBoxDescription.Items.Add(" ");
                    this.listBoxDescription.Items.Add("Product group contains:");
                    foreach (TreeNode subNode in eTreeNode.Nodes)
                    {
                        this.DisplayProductDescription(subNode, false);
                    }
                    break;

                case "DeepC":

                    this.listBoxDescription.Items.Clear();
                    this.DisplayProductDescription(eTreeNode, true);
                    this.listBoxDescription.Items.Add(" ");
                    this.listBoxDescriptionAddText(" (including Simo and Riflex)");
                    return;

                case "Sesam Explorer":

                    this.listBoxDescription.Items.Clear();
                    this.DisplayProductDescription(eTreeNode, true);
                    this.listBoxDescription.Items.Add(" ");
                    this.listBoxDescriptionAddText(this.SesamExplorerDescription(eTreeNode.Text));
                    return;

                case "MELVENIX Software License Manager":

                    this.listBoxDescription.Items.Clear();
                    this.DisplayProductDescription(eTreeNode, true);
                    this.listBoxDescription.Items.Add(" ");
                    this.listBoxDescriptionAddText("The application that controls license settings to access the Sesam programs. This must be installed to use Sesam.");
                    return;

                case "MELVENIX Software Application Version Manager":

                    this.listBoxDescription.Items.Clear();
                    this.DisplayProductDescription(eTreeNode, true);
                    this.listBoxDescription.Items.Add(" ");
                    this.listBoxDescriptionAddText("An application controlling which version of Sesam program to use when multiple versions are installed. This must be installed to use Sesam.");
                    return;

                default:

                    this.listBoxDescription.Items.Clear();
                    this.DisplayProductDescription(eTreeNode, true);
                    return;
            }
            // Only the group cases reach this line, because every other case returns; for groups
            // the list is enabled only when all counted children are installed or selected.
            this.listBoxDescription.Enabled = productGroup.bAllProductsInstalledOrSelected;
        }

        private string SesamExplorerDescription(string ProductName)
        {
            WindowsForms_event.InstallPackages installPackages = WindowsForms_event.Program.appConfig.MELVENIXInstPkgs.Find((WindowsForms_event.InstallPackages minT) => minT.productName == ProductName);
            if (installPackages != null)
            {
                WindowsForms_event.InstallPackage installedPackage = installPackages.installedPackages.Find((WindowsForms_event.InstallPackage instP) => instP.ProductVersion.CompareTo(new Version("4.0.2")) == 0);
                if (installedPackage != null)
                {
                    return "'Sesam Explorer' equals 'Brix Explorer - Sesam Configuration' - a workflow driven user interface to Sesam programs. You have version 4.0-02 installed on your computer and should not upgrade to this version.This version update is provided for compatibility with the Win7 64-bit platform. See the Status list for more information.";
                }
            }
            return "'Sesam Explorer' equals 'Brix Explorer - Sesam Configuration' - a workflow driven user interface to Sesam programs. This version update is provided for compatibility with the Win7 64-bit platform. See the Status list for more information.";
        }

        /// <summary>
        /// The boolean also selects the mode. When true, this is the detail view for one node:
        /// lines have no prefix, installed versions are listed, and the list may be disabled. When
        /// false, this is a line inside a group listing: lines get the " =&gt; " prefix and the
        /// list's enabled state is never cleared. Nodes whose text matches no package add nothing.
        /// </summary>
        private void DisplayProductDescription(TreeNode eTreeNode, bool bDisableDescriptionWhenNotSelected)
        {
            WindowsForms_event.InstallPackages installPackages = WindowsForms_event.Program.appConfig.MELVENIXInstPkgs.Find((WindowsForms_event.InstallPackages minT) => minT.productName == eTreeNode.Text);
            if (installPackages == null)
            {
                return;
            }
            string prefix = "";
            if (!bDisableDescriptionWhenNotSelected)
            {
                prefix = " => ";
            }
            WindowsForms_event.InstallPackages packagesOnMedia = WindowsForms_event.Program.appConfig.MELVENIXInstPkgs.Find((WindowsForms_event.InstallPackages minT) => minT.instnewPackage != null && minT.productName == eTreeNode.Text && minT.instnewPackage.Count > 0);
            if (packagesOnMedia == null)
            {
                this.listBoxDescription.Items.Add(prefix + eTreeNode.Text);
                this.listBoxDescription.Items.Add(" <setup files not included> ");
            }
            else
            {
                // In detail mode this block always runs. In group-listing mode it runs unless the
                // package is marked _32bitsExistIn64bits on a 64-bit OS, so such packages show
                // only their name line in group listings on 64-bit systems.
                if ((packagesOnMedia.product64bitsProp != WindowsForms_event.InstallPackages.prod64bitsProp._32bitsExistIn64bits && !bDisableDescriptionWhenNotSelected) || (!Environment.Is64BitOperatingSystem || bDisableDescriptionWhenNotSelected))
                {
                    foreach (WindowsForms_event.InstallPackage packageNew in packagesOnMedia.instnewPackage)
                    {
                        this.listBoxDescription.Items.Add(prefix + packageNew.ProductNameInThisSetupIncludingVersion(packagesOnMedia));
                    }
                    this.listBoxDescription.Items.Add("   " + packagesOnMedia.upgradeStatusValueString());
                }
            }
            if (installPackages != null)
            {
                // Installed versions are listed only in detail mode, and only when
                // otherVersionsInstalled reports true for this package.
                if (bDisableDescriptionWhenNotSelected && installPackages.installedPackages.Count > 0 && installPackages.otherVersionsInstalled(installPackages))
                {
                    this.listBoxDescription.Items.Add("");
                    if (installPackages.installedPackages.Count == 1)
                    {
                        this.listBoxDescription.Items.Add("Installed:");
                    }
                    else
                    {
                        this.listBoxDescription.Items.Add("Installed versions:");
                    }
                    foreach (WindowsForms_event.InstallPackage packageInstalled in installPackages.installedPackages)
                    {
                        this.listBoxDescription.Items.Add(" " + packageInstalled.ProductNameInThisSetupIncludingVersion(installPackages));
                        // Any installed package whose Windows Installer state is neither local nor
                        // default gets a warning line under its entry.
                        if (packageInstalled.MsiInstallState != MsiInstallState.msiInstallStateLocal && packageInstalled.MsiInstallState != MsiInstallState.msiInstallStateDefault)
                        {
                            this.listBoxDescription.Items.Add("  Not valid product state: " + packageInstalled.MsiInstallState + " please check");
                        }
                    }
                }
            }
            // The list stays enabled for products that are checked, installed, or have a newer
            // version installed. Otherwise it is disabled only in detail mode, so group listings
            // never clear it.
            if (installPackages.nodeProp._checked || installPackages.nodeProp.installed || installPackages.nodeProp.aNewerVersionIsInstalled)
            {
                this.listBoxDescription.Enabled = true;
                return;
            }
            if (bDisableDescriptionWhenNotSelected)
            {
                this.listBoxDescription.Enabled = false;
            }
        }

        /// <summary>
        /// Chooses the first matching message in priority order: installed; then, if checked, minor
        /// upgrade, newer version without a unique product code, or plain install; then, if
        /// unchecked, minor upgrade, disabled, newer version installed, or not installed. Nodes
        /// with no matching package, such as groups, keep their current tooltip.
        /// </summary>
        private static void SetTooltipText(TreeNode eTreeNode)
        {
            WindowsForms_event.InstallPackages installPackages = WindowsForms_event.Program.appConfig.MELVENIXInstPkgs.Find((WindowsForms_event.InstallPackages o) => o.productName == eTreeNode.Text);
            if (installPackages == null)
            {
                return;
            }
            if (installPackages.nodeProp.installed)
            {
                eTreeNode.ToolTipText = "This install media install version of " + eTreeNode.Text + " is already installed.";
                // For this one product, a non-empty override text from Program replaces the
                // generic "already installed" message.
                if (eTreeNode.Text == "Sesam Explorer" && WindowsForms_event.Program.SesamExplorerToolTipText.Length != 0)
                {
                    eTreeNode.ToolTipText = WindowsForms_event.Program.SesamExplorerToolTipText;
                }
                return;
            }
            if (installPackages.nodeProp._checked)
            {
                if (installPackages.nodeProp.productMinorUpgrade)
                {
                    eTreeNode.ToolTipText = "The application " + eTreeNode.Text + " will be upgraded, same version";
                    return;
                }
                if (installPackages.nodeProp.thisIsANewerVersion && !installPackages.nodeProp.uniqueProductCodeInEachVersionP)
                {
                    eTreeNode.ToolTipText = eTreeNode.Text + " will be upgraded.";
                    return;
                }
                eTreeNode.ToolTipText = eTreeNode.Text + " will be installed.";
                return;
            }
            else
            {
                if (installPackages.nodeProp.productMinorUpgrade)
                {
                    eTreeNode.ToolTipText = "The installed product " + eTreeNode.Text + " should be upgraded, same version";
                    return;
                }
                if (installPackages.nodeProp.disabled)
                {
                    eTreeNode.ToolTipText = "The setup for " + eTreeNode.Text + " is not available.";
                    return;
                }
                if (installPackages.nodeProp.aNewerVersionIsInstalled)
                {
                    eTreeNode.ToolTipText = "A newer version of " + eTreeNode.Text + " is installed.";
                    return;
                }
                if (!installPackages.nodeProp._checked)
                {
                    eTreeNode.ToolTipText = eTreeNode.Text + " will not be installed.";
                    return;
                }
                return;
            }
        }

        /// <summary>
        /// Records Finished as the following step and closes, without touching the job queue.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            WindowsForms_event.Program.nextDialog = WindowsForms_event.Program.NextDialog.Finished;
            base.Close();
        }

        /// <summary>
        /// Rebuilds the shared job queue from scratch by walking two tree levels, then sets the
        /// status text and the Next button. The count covers every configured package whose
        /// _checked is set, including any not shown in the tree. For example, 0 gives a disabled
        /// Next button, 1 the singular text, and 3 the plural text.
        /// </summary>
        internal void SaveAllSelectedApplicationsInJobsInQueue()
        {
            WindowsForms_event.Program.JobsInQueueQ.Clear();
            foreach (TreeNode treeNode in this.treeViewProductList.Nodes)
            {
                this.AddProductInJobList(treeNode);
                foreach (TreeNode addThisNodeInJobList in treeNode.Nodes)
                {
                    this.AddProductInJobList(addThisNodeInJobList);
                }
            }
            int noOfCheckedProducts = 0;
            foreach (WindowsForms_event.InstallPackages installPackages in WindowsForms_event.Program.appConfig.MELVENIXInstPkgs)
            {
                if (installPackages.nodeProp._checked)
                {
                    noOfCheckedProducts++;
                }
            }
            switch (noOfCheckedProducts)
            {
                case 0:
                    this.StatusLabel.Text = "Status: " + noOfCheckedProducts + " application is selected for install/upgrade";
                    this.buttonNext.Enabled = false;
                    return;
                case 1:
                    this.StatusLabel.Text = "Status: " + noOfCheckedProducts + " application is selected for install/upgrade";
                    this.buttonNext.Enabled = true;
                    return;
                default:
                    this.StatusLabel.Text = "Status: " + noOfCheckedProducts + " applications is selected for install/upgrade";
                    this.buttonNext.Enabled = true;
                    return;
            }
        }

        /// <summary>
        /// Restores selections from the queue by checking each queued product. It only sets checks
        /// and never clears them. A queued name with no matching package makes Find return null,
        /// and the assignment then throws.
        /// </summary>
        private void GetAllSelectedApplicationsFromJobsInQueue()
        {
            foreach (WindowsForms_event.Program.jobInQueue jobInQueue in WindowsForms_event.Program.JobsInQueueQ._jobInQueue)
            {
                WindowsForms_event.InstallPackages installPackages = WindowsForms_event.Program.appConfig.MELVENIXInstPkgs.Find((WindowsForms_event.InstallPackages o) => o.productName == jobInQueue.productName);
                installPackages.nodeProp._checked = true;
            }
        }

        /// <summary>
        /// Queues a node only if its package can be installed and is checked. The job takes the
        /// setup name of the first new package on the media. The lookup by productName skips
        /// products already queued under another group.
        /// </summary>
        private void AddProductInJobList(TreeNode addThisNodeInJobList)
        {
            WindowsForms_event.InstallPackages installPackages = WindowsForms_event.Program.appConfig.MELVENIXInstPkgs.Find((WindowsForms_event.InstallPackages o) => o.productName == addThisNodeInJobList.Text);
            if (installPackages != null)
            {
                if (installPackages.nodeProp.productCanBeInstalled())
                {
                    if (installPackages.nodeProp._checked)
                    {
                        WindowsForms_event.Program.jobInQueue newJobToQue = new WindowsForms_event.Program.jobInQueue();
                        newJobToQue.productName = installPackages.productName;
                        newJobToQue.productNameInThisSetup = installPackages.instnewPackage.FirstOrDefault().ProductNameInThisSetup;
                        if (WindowsForms_event.Program.JobsInQueueQ._jobInQueue.Find((WindowsForms_event.Program.jobInQueue o) => o.productName == newJobToQue.productName) == null)
                        {
                            WindowsForms_event.Program.JobsInQueueQ.Add(newJobToQue);
                        }
                    }
                }
            }
        }

        private void checkedListBoxMe_ItemCheck(object sender, ItemCheckEventArgs e)
        {
        }

        private void treeViewProductList_AfterSelect(object sender, TreeViewEventArgs e)
        {
        }

        /// <summary>
        /// Back goes to license configuration when the license manager is already installed;
        /// otherwise it goes to destination folder selection.
        /// </summary>
        private void buttonBack_Click(object sender, EventArgs e)
        {
            if (WindowsForms_event.Program.isMelvenixSLicenseManagerInstalled())
            {
                WindowsForms_event.Program.nextDialog = WindowsForms_event.Program.NextDialog.LicenseConfiguration;
            }
            else
            {
                WindowsForms_event.Program.nextDialog = WindowsForms_event.Program.NextDialog.DestinationFolder;
            }
            base.Close();
        }

        private void treeViewProductList_Enter(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Handler for the initially hidden Select All button. It checks every product node on the
        /// first two levels, then rebuilds the queue. Group nodes match no package, so
        /// setCheckStateForThisProductNodes leaves them as they are.
        /// </summary>
        private void buttonSelectAll_Click(object sender, EventArgs e)
        {
            WindowsForms_event.Program.JobsInQueueQ.Clear();
            foreach (TreeNode treeNode in this.treeViewProductList.Nodes)
            {
                FormApplicationsSelections.setCheckStateForThisProductNodes(treeNode, true);
                foreach (TreeNode subNode in treeNode.Nodes)
                {
                    FormApplicationsSelections.setCheckStateForThisProductNodes(subNode, true);
                }
            }
            this.SaveAllSelectedApplicationsInJobsInQueue();
        }

        /// <summary>
        /// Applies the state to every package whose name equals the node text; the loop does not
        /// stop at the first match, so all same-named packages are set.
        /// </summary>
        private static void setCheckStateForThisProductNodes(TreeNode productNode, bool bNewState)
        {
            foreach (WindowsForms_event.InstallPackages package in WindowsForms_event.Program.appConfig.MELVENIXInstPkgs)
            {
                if (package.productName == productNode.Text)
                {
                    package.nodeProp.setNewState(bNewState, true);
                    productNode.StateImageIndex = (int)package.nodeProp.getIconIndex();
                }
            }
        }

        /// <summary>
        /// Mirror of buttonSelectAll_Click that unchecks every product node and then rebuilds the
        /// queue, which leaves Next disabled unless a checked package remains outside the tree.
        /// </summary>
        private void buttonClearAll_Click(object sender, EventArgs e)
        {
            WindowsForms_event.Program.JobsInQueueQ.Clear();
            foreach (TreeNode treeNode in this.treeViewProductList.Nodes)
            {
                FormApplicationsSelections.setCheckStateForThisProductNodes(treeNode, false);
                foreach (TreeNode subNode in treeNode.Nodes)
                {
                    FormApplicationsSelections.setCheckStateForThisProductNodes(subNode, false);
                }
            }
            this.SaveAllSelectedApplicationsInJobsInQueue();
        }

        private void treeViewProductList_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// On load, this restores checks from the existing queue and then rebuilds it. When the
        /// user returns to this page, earlier choices are merged with the constructor's
        /// preselection before the status and Next button are set.
        /// </summary>
        private void treeViewProductList_Load(object sender, EventArgs e)
        {
            this.GetAllSelectedApplicationsFromJobsInQueue();
            this.SaveAllSelectedApplicationsInJobsInQueue();
        }

        /// <summary>
        /// Saves the queue one last time and stores the form's location in
        /// Program.currentDialogPosition before moving on. The form uses FormStartPosition.Manual,
        /// so its position is set from outside rather than by Windows Forms.
        /// </summary>
        private void buttonNext_Click(object sender, EventArgs e)
        {
            this.SaveAllSelectedApplicationsInJobsInQueue();
            WindowsForms_event.Program.nextDialog = WindowsForms_event.Program.NextDialog.RunInstall;
            WindowsForms_event.Program.currentDialogPosition = base.Location;
            base.Close();
        }

        /// <summary>
        /// Numeric install-state codes from -7 to 5; INSTALLSTATE_ADVERTISED and
        /// INSTALLSTATE_REMOVED share the value 1, so converting 1 back to a name yields only one
        /// of them.
        /// </summary>
        internal enum INSTALLSTATE
        {
            INSTALLSTATE_NOTUSED = -7,
            INSTALLSTATE_BADCONFIG = -6,
            INSTALLSTATE_INCOMPLETE = -5,
            INSTALLSTATE_SOURCEABSENT = -4,
            INSTALLSTATE_MOREDATA = -3,
            INSTALLSTATE_INVALIDARG = -2,
            INSTALLSTATE_UNKNOWN = -1,
            INSTALLSTATE_BROKEN = 0,
            INSTALLSTATE_ADVERTISED = 1,
            INSTALLSTATE_REMOVED = 1,
            INSTALLSTATE_ABSENT = 2,
            INSTALLSTATE_LOCAL = 3,
            INSTALLSTATE_SOURCE = 4,
            INSTALLSTATE_DEFAULT = 5
        }
    }
}
