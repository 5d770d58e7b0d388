/*
 * Holds one product's flags in the selection tree and turns them into a check decision and an
 * icon. setNewState changes _checked only while productCanBeInstalled holds, and a change that
 * comes from the group also needs defaultInheritCheck. getIconIndex tests disabled, then
 * installed, then _checked, so the first true flag decides the icon.
 */
namespace WindowsForms_ApplicationsSelections
{
    /// <summary>
    /// The state of one product in the selection tree.
    /// </summary>
    class nodePropProduct
    {
        /// <summary>
        /// The indexes of imageList1's images in FormApplicationsSelections.
        /// </summary>
        internal enum iconIndex
        {
            unchecked_ = 0,
            checked_ = 1,
            disabled = 2,
            partlyChecked = 3,
            installed = 4,
            uncheckedWarning = 5,
            checkedWarning = 6,
            partlyCheckedWarning = 7,
            partlyInstalled = 8,
            partlyUnchecked = 9
        }

        internal bool _checked;
        internal bool disabled;
        internal bool installed;
        internal bool productMinorUpgrade;
        internal bool thisIsANewerVersion;
        internal bool aNewerVersionIsInstalled;
        internal bool uniqueProductCodeInEachVersionP;
        /// <summary>
        /// Whether the product follows its group's check state.
        /// </summary>
        internal bool defaultInheritCheck;

        internal bool productCanBeInstalled()
        {
            return !disabled && !installed && !aNewerVersionIsInstalled;
        }

        /// <summary>
        /// Example: with defaultInheritCheck false, setNewState(false, true) from a group click
        /// leaves _checked as it was, while setNewState(false, false) from a direct click clears
        /// it; an installed product ignores both.
        /// </summary>
        internal void setNewState(bool newState, bool fromGroup)
        {
            if (productCanBeInstalled() && (!fromGroup || defaultInheritCheck))
            {
                _checked = newState;
            }
        }

        internal iconIndex getIconIndex()
        {
            if (disabled)
            {
                return iconIndex.disabled;
            }
            if (installed)
            {
                return iconIndex.installed;
            }
            if (_checked)
            {
                return productMinorUpgrade ? iconIndex.checkedWarning : iconIndex.checked_;
            }
            // An unchecked product also warns when a newer version is installed; a checked one
            // warns only for a minor upgrade.
            return productMinorUpgrade || aNewerVersionIsInstalled ? iconIndex.uncheckedWarning : iconIndex.unchecked_;
        }
    }
}
