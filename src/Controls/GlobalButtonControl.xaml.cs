/*
 * Provides a button whose caption and tooltip come from resource identifiers. Each setter passes
 * the identifier to ResourceMgr.GetString and stores the returned text, so reading either property
 * gives back that text rather than the identifier.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using ResourceClassLibrary;

namespace CMDB.Controls
{
    /// <summary>
    /// Interaction logic for GlobalButtonControl.xaml
    /// </summary>
    public partial class GlobalButtonControl : Button
    {
        public GlobalButtonControl()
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

        public string ToolTipTextFromID
        {
            get { return ToolTip as string; }
            set { ToolTip = ResourceMgr.GetString(value); }
        }
        #endregion Public Properties
    }
}
