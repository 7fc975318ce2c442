/*
 * Provides a text block that fills in its text from resource identifiers, plus a run type that
 * adds bound text to its parent block. GlobalTextBlockControl looks an identifier up through
 * ResourceMgr.GetString and adds its AppendText suffix, so AppendText must be set before
 * TextFromID to show up. BindableRun, placed inside such a block, adds each new BoundText value
 * onto the end of the block's Text.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using ResourceClassLibrary;

namespace CMDB.Controls
{
    public class BindableRun : Run
    {   
        public static readonly DependencyProperty BoundTextProperty =
            DependencyProperty.Register("BoundText", typeof(string), typeof(BindableRun), new PropertyMetadata(OnBoundTextChanged));
        
        private static void OnBoundTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
           // Nothing is added while the run has no parent.
           if ((d as BindableRun).Parent != null)
            {
                GlobalTextBlockControl block = (d as BindableRun).Parent as GlobalTextBlockControl;
                // Each change appends to whatever text the block already holds rather than
                // replacing an earlier value; e.g. block text "Size" and new value " (MB)" give
                // "Size (MB)".
                block.Text = block.Text + (string)e.NewValue;
            }
        }

        public string BoundText
        {
            get { return (string)GetValue(BoundTextProperty); }
            set { SetValue(BoundTextProperty, value); }
        }
    }
    /// <summary>
    /// Interaction logic for GlobalTextBlockControl.xaml
    /// </summary>
    public partial class GlobalTextBlockControl : TextBlock
    {
        public static readonly DependencyProperty RequiredFieldProperty = DependencyProperty.Register("RequiredField",
            typeof(bool), 
            typeof(GlobalTextBlockControl), new PropertyMetadata(false));

        public static readonly DependencyProperty AppendTextProperty = DependencyProperty.Register(
            "AppendText", 
            typeof(string),
            typeof(GlobalTextBlockControl), new PropertyMetadata(""));

        public bool RequiredField
        {
            get
            {
                return (bool)GetValue(RequiredFieldProperty);
            }
            set
            {
                SetValue(RequiredFieldProperty, value);
            }
        }

        public string AppendText
        {
            get 
            {
                return (string)GetValue(AppendTextProperty);  
            }
            set 
            {
                SetValue(AppendTextProperty, value);
            }
        }
        public GlobalTextBlockControl()
        {
            InitializeComponent();
        }

        #region Public Properties
        public string TextFromID
        {
            get
            {
                return Text;
            }
            set
            {
                // AppendText is read only here, when the identifier is set; e.g. resource text
                // "Name" with AppendText "*" gives "Name*".
                Text = ResourceMgr.GetString(value) + AppendText;
            }
        }

        public string ToolTipTextFromID
        {
            get
            {
                return ToolTip as string;
            }
            set
            {
                ToolTip = ResourceMgr.GetString(value);
            }
        }
        #endregion Public Properties
    }
}
