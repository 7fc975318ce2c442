using System.Windows;
using System.Windows.Controls;

namespace CMDB.Controls
{
    /// <summary>
    /// Add Attached properties to the TreeView control for discreet levels of root/non-root items
    /// </summary>
    public static class TreeViewItemProps
    {
        /// <summary>
        /// This is an attached flag for marking tree items as root level. It defaults to false, so
        /// unmarked items count as non-root, and styles or triggers can read it.
        /// </summary>
        public static readonly DependencyProperty IsRootLevelProperty =
            DependencyProperty.RegisterAttached("IsRootLevel", typeof(bool), typeof(TreeViewItemProps), new UIPropertyMetadata(false));

        public static bool GetIsRootLevel(DependencyObject obj)
        {
            return (bool) obj.GetValue(IsRootLevelProperty);
        }


        public static void SetIsRootLevel(DependencyObject obj, bool value)
        {
            obj.SetValue(IsRootLevelProperty, value);
        }
    }
}
