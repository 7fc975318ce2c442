/*
 * Radio button whose content is set from a resource ID through ResourceMgr.GetString. Reading
 * TextFromID returns the resolved text, and null when Content is not a string.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ResourceClassLibrary;

namespace CMDB.Controls
{
    /// <summary>
    /// Interaction logic for GlobalRadioButtonControl.xaml
    /// </summary>
    public partial class GlobalRadioButtonControl : RadioButton
    {
        public GlobalRadioButtonControl()
        {
            InitializeComponent();
        }


        public string TextFromID
        {
            get { return this.Content as String; }
            set { this.Content = ResourceMgr.GetString(value); }
        }
    }
}
