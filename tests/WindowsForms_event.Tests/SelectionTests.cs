/*
 * Drives the product selection page through its real tree view and checks what the job queue holds
 * as groups and products are clicked. Products are put on the media and read first, since the page
 * and the queue are built from that state. Clicks are sent through the tree's protected
 * mouse-click handler, and the dialog is run under Answer so the page can be used while it is
 * modal. The x offset of a click decides whether it toggles a check mark or only selects the node.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using WindowsForms_ApplicationsSelections;
using Xunit;

namespace WindowsForms_event.Tests
{
    public class SelectionTests : InstallerTest
    {
        /// <summary>
        /// A mouse click on a node of the selection tree, x pixels from the tree's left side.
        /// </summary>
        static void Click(TreeNode node, int x)
        {
            // OnNodeMouseClick is protected, so reflection is used to raise NodeMouseClick on the
            // node's own tree. Adding 4 to the node's top Y places the point inside that node's
            // row.
            typeof(TreeView).GetMethod("OnNodeMouseClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(node.TreeView, new object[] { new TreeNodeMouseClickEventArgs(node, MouseButtons.Left, 1, x, node.Bounds.Y + 4) });
        }

        static string[] Queue()
        {
            // Gives the product names of the queued jobs, in queue order, so the tests can compare
            // both membership and order.
            return Program.JobsInQueueQ._jobInQueue.Select(o => o.productName).ToArray();
        }

        [Fact]
        public void EverythingIsPreselectedAndGroupsAndProductsCanBeClicked()
        {
            Package("FatFree", FatFree, "2.0", "FatFree 2.0");
            Package("OS-F101", OSF101, "2.0", "OS-F101 2.0");
            Package("PET", PET, "2.0", "PET 2.0", template: "x64;1033");
            Package("StableLines", StableLines, "2.0", "StableLines 2.0");
            Package("LicenseManager", LicenseManager, "2.0", "MELVENIX Software License Manager");
            Package("VersionManager", VersionManager, "2.0", "MELVENIX Software Application Version Manager");
            ReadMediaAndInstalled();

            using (FormApplicationsSelections page = new FormApplicationsSelections())
            {
                // Every product read from the media is queued as soon as the page is built, even
                // before it is shown.
                Assert.Equal(6, Queue().Length);
                // Positions the page as the wizard does before showing it.
                Program.GetLastDialogPosition(page);
                Answer(() => page.ShowDialog(), form =>
                {
                    TreeNode group = page.treeViewProductList.Nodes[0];
                    Label status = Field<Label>(page, "StatusLabel");
                    Assert.Equal("Status: 6 applications is selected for install/upgrade", status.Text);

                    // A click at x 25 toggles the group's check. The first group holds four of the
                    // six products, so unchecking it leaves only the two in the other group: 6 - 4
                    // = 2.
                    Click(group, 25);
                    Assert.Equal(new[] { "MELVENIX Software License Manager", "MELVENIX Software Application Version Manager" }, Queue());
                    Assert.Equal("Status: 2 applications is selected for install/upgrade", status.Text);
                    Assert.Equal((int)nodePropProduct.iconIndex.unchecked_, group.Nodes[0].StateImageIndex);

                    // Clicking the group again checks it and puts all six products back into the
                    // queue.
                    Click(group, 25);
                    Assert.Equal(6, Queue().Length);
                    Assert.Equal((int)nodePropProduct.iconIndex.checked_, group.StateImageIndex);

                    // At x 100 the click selects the product and fills the description list, and
                    // the queue stays as it is.
                    Click(group.Nodes[0], 100);
                    ListBox description = Field<ListBox>(page, "listBoxDescription");
                    Assert.Equal(new[] { "FatFree 2.0", "      (Not installed)" }, description.Items.Cast<string>().ToArray());

                    ButtonOf(form, "Next >").PerformClick();
                });
            }

            // Next leads to the install run, and the queue stays as it was when the page closed.
            Assert.Equal(Program.NextDialog.RunInstall, Program.nextDialog);
            Assert.Equal(6, Queue().Length);
        }
    }
}
