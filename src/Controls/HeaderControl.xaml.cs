using System.Windows;
using System.Windows.Controls;

namespace CMDB.Controls
{
    /// <summary>
    /// Interaction logic for HeaderControl.xaml
    /// This is a <see cref="System.Windows.Controls.UserControl"/> that exposes the header section of the Intelligent Library Manager User Interface.
    /// This includes a <see cref="GlobalButtonControl"/> that can be used to switch between <see cref="MassLynxClassLibrary.ViewMode.Simple"/> and <see cref="MassLynxClassLibrary.ViewMode.Advanced"/>,
    /// a Help button, and a <see cref="Combobox"/> to select a compound library.
    /// This control also handles registering and firing the <see cref="HelpClickEvent"/> and the <see cref="ModeClickEvent"/>.
    /// </summary>
    public partial class HeaderControl : UserControl
    {
        #region Properties
        #region Dependency Properties
        /// <summary>
        /// Defines and registers the dependency property for a <see cref="LibraryName"/>.
        /// </summary>
        private static readonly DependencyProperty LibraryNameProperty = DependencyProperty.Register("LibraryName", typeof(string), typeof(HeaderControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Defines and registers the dependency property for a <see cref="MenuItems"/>.
        /// </summary>
        private static readonly DependencyProperty MenuItemsProperty = DependencyProperty.Register("MenuItems", typeof(object), typeof(HeaderControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Defines and registers the dependency property for a <see cref="IsModeSwitchButtonEnabled"/>.
        /// </summary>
        private static readonly DependencyProperty IsModeSwitchButtonEnabledProperty = DependencyProperty.Register("IsModeSwitchButtonEnabled", typeof(bool), typeof(HeaderControl), new PropertyMetadata(false));

        #endregion

        #region Events
        /// <summary>
        /// Registers a Routed Event for when the Help button state is changed.
        /// </summary>
        public static readonly RoutedEvent HelpClickEvent = EventManager.RegisterRoutedEvent("HelpClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(HeaderControl));

        /// <summary>
        /// Event is fired when the user clicks on the Help button.
        /// </summary>
        public event RoutedEventHandler HelpClick
        {
            // The event bubbles, so ancestors of the header receive it as well as the header
            // itself.
            add { AddHandler(HelpClickEvent, value); }
            remove { RemoveHandler(HelpClickEvent, value); }
        }

        /// <summary>
        /// Raise the HelpClickEvent.
        /// </summary>
        private void RaiseHelpClickEvent()
        {
            RoutedEventArgs helpEventArgs = new RoutedEventArgs(HelpClickEvent);
            RaiseEvent(helpEventArgs);
        }

        /// <summary>
        /// Registers a Routed Event for when the Mode button state is changed.
        /// </summary>
        public static readonly RoutedEvent ModeClickEvent = EventManager.RegisterRoutedEvent("ModeClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(HeaderControl));


        /// <summary>
        /// Event is fired when the user clicks on the Mode button.
        /// </summary>
        public event RoutedEventHandler ModeClick
        {
            // The header subscribes to its own ModeClick. Because bubbling starts at the header,
            // its handler runs first, so ancestor handlers see AdvancedMode already flipped.
            add { AddHandler(ModeClickEvent, value); }
            remove { RemoveHandler(ModeClickEvent, value); }
        }

        /// <summary>
        /// Raise the ModeClickEvent.
        /// </summary>
        private void RaiseModeClickEvent()
        {
            RoutedEventArgs modeEventArgs = new RoutedEventArgs(ModeClickEvent);
            RaiseEvent(modeEventArgs);
        }

        #endregion

        /// <summary>
        /// Gets or sets the name of the Compound Library.<br />
        /// LibraryName: This is a Dependency Property used to get and set the name of the Compound Library to populate the Combobox.
        /// </summary>
        public string LibraryName
        {
            get
            {
                return (string)GetValue(LibraryNameProperty);
            }
            set
            {
                SetValue(LibraryNameProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the MenuItems used to populate the Combobox.<br />
        /// MenuItems: This is a Dependency Property used to get and set the MenuItems in the Combobox.
        /// </summary>
        public object MenuItems
        {
            get
            {
                return GetValue(MenuItemsProperty);
            }
            set
            {
                SetValue(MenuItemsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets whether the Mode button should be hidden.<br />
        /// IsModeSwitchButtonEnabled: This is a Dependency Property used to get and set whether the Mode button should be hidden.
        /// </summary>
        public bool IsModeSwitchButtonEnabled
        {
            get
            {
                return (bool)GetValue(IsModeSwitchButtonEnabledProperty);
            }
            set
            {
                // Only this CLR setter changes the button's visibility. Calling SetValue on the
                // property directly leaves the button as it was. Collapsed also removes the button
                // from layout.
                ModeSwitchButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                SetValue(IsModeSwitchButtonEnabledProperty, value);            
            }
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="HeaderControl"/> class.
        /// The LibraryName property is initialized to "A Test Library" and the Mode Switch button is shown.
        /// The Mode Click event is handled by the ModeClicked method and the ToolTip is updated.
        /// </summary>
        public HeaderControl()
        {
            InitializeComponent();

            // This sets a local value, which takes precedence over any LibraryName inherited from
            // a parent element until it is replaced.
            LibraryName = "A Test Library";

            // This must come after InitializeComponent, because the setter uses ModeSwitchButton,
            // which is not created before then.
            IsModeSwitchButtonEnabled = true;

            //Attach event
            this.ModeClick += new RoutedEventHandler(this.ModeClicked);
            // Sets the first tooltip from the current shared AdvancedMode value.
            UpdateToolTips();
        }

        /// <summary>
        /// Handles what happens when the Help Button is clicked.
        /// Raises the <see cref="HelpClickEvent"/>.
        /// </summary>
        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            // Raises a routed event from the header, so containers handle the header instead of
            // the inner buttons.
            RaiseHelpClickEvent();
        }

        /// <summary>
        /// Handles what happens when the Mode button is clicked.
        /// Raises the <see cref="ModeClickEvent"/>.
        /// </summary>
        private void ModeButton_Click(object sender, RoutedEventArgs e)
        {
            RaiseModeClickEvent();
        }

        /// <summary>
        /// Changes the state of the mode and makes a call for ToolTips to update.
        /// </summary>
        private void ModeClicked(object sender, RoutedEventArgs e)
        {
            // AdvancedMode is static, so the new value is seen by every reader of GlobalObjects,
            // not just this header.
            GlobalObjects.AdvancedMode = !GlobalObjects.AdvancedMode;

            UpdateToolTips();
        }

        /// <summary>
        /// Changes tooltip detail for mode button. Sees the current mode and sets the tooltip
        /// to the opposite of what the mode currently is.
        /// </summary>
        private void UpdateToolTips()
        {
            // The tooltip names the mode that a click will switch to, not the current mode.
            if (GlobalObjects.AdvancedMode)
            {
                ModeSwitchButton.ToolTip = "Switch to basic mode";
            }
            else
            {
                ModeSwitchButton.ToolTip = "Switch to advanced mode";
            }
        }
    }
}
