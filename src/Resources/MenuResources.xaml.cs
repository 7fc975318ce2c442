/*
 * Code-behind for a resource dictionary. Its constructor adds no logic of its own, so all content
 * comes from the XAML.
 */
using System.Windows;
using System.Windows.Controls;

using CMDB.WizardFramework;
using CMDB.Controls;

namespace CMDB.Resources
{
    public partial class MenuResources : ResourceDictionary
    {
        #region Constructors

        public MenuResources()
        {
        }

        #endregion
    }
}
