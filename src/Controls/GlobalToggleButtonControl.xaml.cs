/*
 * Wraps a toggle button whose content shows a title and an optional message, both looked up from
 * resource identifiers through ResourceMgr.GetString. Setting either property stores the looked-up
 * text and rebuilds the content from both, so the two can be set in any order. Clicks on the inner
 * button are raised again as this control's own bubbling Click event, and IsSelected reads and
 * writes the inner button's checked state.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using ResourceClassLibrary;

namespace CMDB.Controls
{
    /// <summary>
    /// Interaction logic for GlobalToggleButtonControl.xaml
    /// </summary>
    public partial class GlobalToggleButtonControl : UserControl
    {
        private string titleFromID = "";
        private string messageFromID = "";

        public GlobalToggleButtonControl()
        {
            InitializeComponent();
        }

        #region Public Properties
        public string TitleFromID
        {
            get
            {
                // Returns the looked-up text, not the identifier that was set.
                return titleFromID;
            }
            set
            {

                titleFromID = ResourceMgr.GetString(value);
                ShowText();
            }
        }

        public string MessageFromID
        {
            get
            {
                return messageFromID;
            }
            set
            {
                messageFromID = ResourceMgr.GetString(value);
                ShowText();
            }
        }
        #endregion Public Properties

        /// <summary>
        /// Shows the title, with the message on a line below it, in the toggle button.
        /// </summary>
        private void ShowText()
        {
            // E.g. title "Backup" with message "Daily" shows "Backup" with "Daily" on the next
            // line; with no message, only "Backup" shows.
            toggleButtonName.Content = string.IsNullOrEmpty(messageFromID) ? titleFromID : titleFromID + System.Environment.NewLine + messageFromID;
        }

        #region Control Events
        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent
           ("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(GlobalToggleButtonControl));

        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        void RaiseClickEvent()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(GlobalToggleButtonControl.ClickEvent);
            RaiseEvent(newEventArgs);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The event is raised with this control as its source, so listeners on this control or
            // on its ancestors receive it.
            RaiseClickEvent();
        }

        #endregion Control Events

        public bool IsSelected
        {
            get
            {
                return toggleButtonName.IsChecked.Value;
            }
            set
            {
                toggleButtonName.IsChecked = value;
            }
        }
    }
}
