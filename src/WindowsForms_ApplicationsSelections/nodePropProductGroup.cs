/*
 * Builds a group node with one child per product in the tree view and chooses the group's icon
 * from summary flags about its products. The constructor only builds the nodes and starts the
 * group checked. getIconIndex reads the b... flags as they were last set and tests them in a fixed
 * priority, so the first matching case wins.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace WindowsForms_ApplicationsSelections
{
    /// <summary>
    /// A group node in the selection tree; the form sets the b... flags from the group's products.
    /// </summary>
    class nodePropProductGroup
    {
        internal string productGroupName;
        internal string productGroupDescription;
        internal bool _checked;
        internal bool bAllProductsInstalledOrSelected;
        internal bool bAnyProductsDisabled;
        internal bool bAnyProductsInstalledOrSelected;
        internal bool bAnyProductsMinorUpgrades;
        internal bool bAllProductsInstalled;
        internal bool bEnableToChangeStateForAnyProduct;

        internal nodePropProductGroup(TreeView treeView, string name, string description, List<string> products)
        {
            productGroupName = name;
            productGroupDescription = description;
            // Every application is preselected unless INSTALL_APPLICATION names some: a group starts checked, its first click clears it.
            _checked = true;
            // Each product name becomes a child of this new top-level node; an empty list gives a
            // group with no children.
            TreeNode groupNode = treeView.Nodes.Add(name);
            foreach (string product in products)
            {
                groupNode.Nodes.Add(product);
            }
        }

        internal nodePropProduct.iconIndex getIconIndex()
        {
            // Example: if all products are installed but one can still change state, the installed
            // icon is skipped, and the group shows checked when bAllProductsInstalledOrSelected is
            // set.
            if (bAllProductsInstalled && !bEnableToChangeStateForAnyProduct)
            {
                return nodePropProduct.iconIndex.installed;
            }
            if (bAllProductsInstalledOrSelected)
            {
                return bAnyProductsMinorUpgrades ? nodePropProduct.iconIndex.checkedWarning : nodePropProduct.iconIndex.checked_;
            }
            if (bAnyProductsInstalledOrSelected)
            {
                return bAnyProductsMinorUpgrades ? nodePropProduct.iconIndex.partlyCheckedWarning : nodePropProduct.iconIndex.partlyChecked;
            }
            // Reached only when nothing is installed or selected, so disabled products alone give
            // the partly unchecked icon.
            if (bAnyProductsDisabled)
            {
                return nodePropProduct.iconIndex.partlyUnchecked;
            }
            return bAnyProductsMinorUpgrades ? nodePropProduct.iconIndex.uncheckedWarning : nodePropProduct.iconIndex.unchecked_;
        }
    }
}
