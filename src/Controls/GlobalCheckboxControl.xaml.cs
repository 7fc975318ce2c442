/*
 * Provides a check box whose label is set from a resource identifier: the setter looks the
 * identifier up through ResourceMgr.GetString and puts the text in Content, which the getter
 * returns.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using ResourceClassLibrary;

namespace CMDB.Controls
{
    /// <summary>
    /// Interaction logic for GlobalCheckBoxControl.xaml
    /// </summary>
    public partial class GlobalCheckBoxControl : CheckBox
    {
        public GlobalCheckBoxControl()
        {
            InitializeComponent();
        }

        #region Public Properties
        public string TextFromID
        {
            get
            {
                return Content as string;
            }
            set
            {
                Content = ResourceMgr.GetString(value);
            }
        }
        #endregion Public Properties
    }
}
