/*
 * Alternates row styles by container position. Even indexes get ListViewItemStyle1 and odd ones
 * get ListViewItemStyle2, both read from a new ListViewResources whose static Type picks the
 * family. For example, row 0 gets style 1 and row 1 gets style 2.
 */
using System.Windows;
using System.Windows.Controls;
//Assign an instance of this to the 
//<ListView ... ItemContainerStyleSelector="{ StaticResource myListViewItemStyleSelector}" ... />
namespace CMDB.Resources
{
    public class ListViewItemStyleSelector : StyleSelector
    {
        public override Style SelectStyle(object item, DependencyObject container)   
        {
            ItemsControl ic = ItemsControl.ItemsControlFromItemContainer(container);
            int itemIndex = ic.ItemContainerGenerator.IndexFromContainer(container);
            Style result;
            if (itemIndex % 2 == 0)
            {
                result = new ListViewResources().ListViewItemStyle1;
            }
            else
            {
                result = new ListViewResources().ListViewItemStyle2;
            }
            return result;
        }
    }
}
