using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace CMDB
{
  /// <summary>
  /// New style message window, with a fade in/out animation
  /// </summary>
	public partial class MessageWindow : Window
	{
        #region Result and Type enumerations
        /// <summary>
        /// Result, indicates which button the user clicked
        /// </summary>
        public enum MWResult { MW_OK, MW_YES, MW_NO, MW_CANCEL };
        
        /// <summary>
        /// Type, indicates the panel of buttons to be shown to the user.
        /// </summary>
        public enum MWType { MT_OK, MT_OKCANCEL, MT_YESNO, MT_YESNOCANCEL };
        #endregion

        #region Public Properties

        /// <summary>
        /// DialogType, the button set to be displayed, dependency property used for binding
        /// </summary>
        public static readonly DependencyProperty DialogTypeProperty
          = DependencyProperty.Register("DialogType",
                                         typeof(MessageWindow.MWType),
                                         typeof(MessageWindow),
                                         new PropertyMetadata(MessageWindow.MWType.MT_OK));

        /// <summary>
        /// DialogType accessor
        /// </summary>
        public MessageWindow.MWType DialogType
        {
            // ConfigureLayout runs in the setter as well as the constructor, so the buttons match
            // the type assigned after construction.
            get { return (MessageWindow.MWType)GetValue(DialogTypeProperty); }
            set
            {
                // set value
                SetValue(DialogTypeProperty, value);
                // update ui
                ConfigureLayout();
            }
        }

        /// <summary>
        /// Result accessor
        /// </summary>
        public MessageWindow.MWResult Result
        {
          // Set by ButtonClick; ConfigureLayout first sets it to the dialog's Cancel or No (OK
          // for an OK dialog), which it keeps if the window is closed without a button.
          get { return result; }
        }
        #endregion

        #region Instance variables

        private MWResult result;
        
        /// <summary>
        /// DialogButton class
        /// </summary>
        private class DialogButtons
        {
            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="res">button result</param>
            /// <param name="label">button label</param>
            public DialogButtons(MWResult res, string label)
            {
                dbResult = res;
                dbLabel = label;
            }

            /// <summary>
            /// Result accessor
            /// </summary>
            public MWResult Result
            {
                get { return dbResult; }
            }

            /// <summary>
            /// Label accessor
            /// </summary>
            public string Label
            {
                get { return dbLabel; }
            }

            private MWResult dbResult;
            private string dbLabel;
        }

        /// <summary>
        /// The order must match MWResult, because ConfigureLayout indexes this array by casting an
        /// MWResult to int.
        /// </summary>
        private DialogButtons[] buttons = new DialogButtons[]
        { 
            new DialogButtons(MWResult.MW_OK, "OK"),
            new DialogButtons(MWResult.MW_YES, "Yes"),
            new DialogButtons(MWResult.MW_NO, "No"),
            new DialogButtons(MWResult.MW_CANCEL, "Cancel")
        };
      
        #endregion

        #region Static Functions

        private static readonly DependencyProperty MessageTextroperty
           = DependencyProperty.Register("MessageText", typeof (string), typeof (MessageWindow),
                                         new FrameworkPropertyMetadata(null,
                                              FrameworkPropertyMetadataOptions.Inherits));

        private static readonly DependencyProperty TitleTextroperty
           = DependencyProperty.Register("TitleText", typeof(string), typeof(MessageWindow),
                                         new FrameworkPropertyMetadata(null,
                                              FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Shared by all three Show methods so the result can leave the dispatcher delegate.
        /// Concurrent calls from different threads would overwrite each other's value.
        /// </summary>
        private static MWResult returnedResult = MWResult.MW_CANCEL;

        /// <summary>
        /// Displays a new MessageWindow which is configured to show the 'info' icon
        /// </summary>
        /// <param name="type">window button type</param>
        /// <param name="title">window title</param>
        /// <param name="message">window message</param>
        /// <returns>result, indicates which button the user clicked</returns>
        public static MWResult ShowInfo(MWType type, string title, string message)
        {
            // Dispatcher.Invoke is synchronous, so ShowDialog has returned and returnedResult is
            // set before the return below.
            System.Windows.Application.Current.Dispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                new System.Threading.SendOrPostCallback
                (
                  delegate
                  {
                      // get an instance of the window
                      MessageWindow window = new MessageWindow();
                      // set the message text
                      window.MessageText = message;
                      // set the title text
                      window.TitleText = title;
                      // set the image source
                      window.ImagePath = "Resources\\info.png";
                      // set the button layout
                      window.DialogType = type;
                      // set window owner
                        window.Owner = GlobalObjects.ParentForm;
                      // show the window
                      window.ShowDialog();
                      // return the result
                      returnedResult = (MessageWindow.MWResult)window.Result;
                  }
                ), null);

            return returnedResult;
        }

        /// <summary>
        /// Displays a new MessageWindow which is configured to show the 'error' icon
        /// </summary>
        /// <param name="type">window button type</param>
        /// <param name="title">window title</param>
        /// <param name="message">window message</param>
        /// <returns>result, indicates which button the user clicked</returns>
        public static MWResult ShowError(MWType type, string title, string message)
        {
            // Same flow as ShowInfo, with the stop icon.
            System.Windows.Application.Current.Dispatcher.Invoke(
              System.Windows.Threading.DispatcherPriority.Normal,
              new System.Threading.SendOrPostCallback
              (
                delegate
                {
                    // get an instance of the window
                    MessageWindow window = new MessageWindow();
                    // set the message text
                    window.MessageText = message;
                    // set the title text
                    window.TitleText = title;
                    // set the image source
                    window.ImagePath = "Resources\\Stop.png";
                    // set the button layout
                    window.DialogType = type;
                    // set window owner
                        window.Owner = GlobalObjects.ParentForm;
                    // show the window
                    window.ShowDialog();
                    // return the result
                    returnedResult = (MessageWindow.MWResult)window.Result;
                }
              ), null);

            return returnedResult;
        }

        /// <summary>
        /// Displays a new MessageWindow which is configured to show the 'warning' icon
        /// </summary>
        /// <param name="type">window button type</param>
        /// <param name="title">window title</param>
        /// <param name="message">window message</param>
        /// <returns>result, indicates which button the user clicked</returns>
        public static MWResult ShowWarning(MWType type, string title, string message)
        {
            // Same flow as ShowInfo, with the warning icon.
            System.Windows.Application.Current.Dispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                  new System.Threading.SendOrPostCallback
                  (
                    delegate
                    {
                        // get an instance of the window
                        MessageWindow window = new MessageWindow();
                        // set the message text
                        window.MessageText = message;
                        // set the title text
                        window.TitleText = title;
                        // set the image source
                        window.ImagePath = "Resources\\Warning.png";
                        // set the button layout
                        window.DialogType = type;
                        // set window owner
                        window.Owner = GlobalObjects.ParentForm;
                        // show the window
                        window.ShowDialog();
                        // return the result
                        returnedResult = (MessageWindow.MWResult)window.Result;
                    }
                  ), null);

            return returnedResult;
        }
        #endregion

        #region Instance functions

        /// <summary>
        /// Constructor, configures the window for use.
        /// </summary>
        public MessageWindow()
        {
            InitializeComponent();
            ConfigureLayout();
        }

        /// <summary>
        /// MessageText accessor
        /// </summary>
        public string MessageText
        {
            get
            {
              return (string)GetValue(MessageTextroperty); 
            }
            set
            {
                // Trim throws on null, so the message must not be null.
                SetValue(MessageTextroperty, value.Trim()); 
            }                                     
        }

        /// <summary>
        /// TitleText accessor
        /// </summary>
        public string TitleText
        {
            get { return (string)GetValue(TitleTextroperty); }
            set {   SetValue(TitleTextroperty, value); }
        }

        /// <summary>
        /// Called on completion of the 'fade out' animation
        /// </summary>
        /// <param name="sender">event raiser</param>
        /// <param name="e">arguments</param>
        private void Storyboard_Completed(object sender, EventArgs e)
        {
            // Runs after the fade-out started by any button click. DialogResult can only be set
            // while the modal window is up, active or not; setting it closes the window.
            if (IsVisible)
                DialogResult = true;
        }

        /// <summary>
        /// Sets the icon image for the 'info', 'error' and 'warning' icons
        /// </summary>
        private string ImagePath { set { windowImage.Source = new BitmapImage(new Uri(value, UriKind.Relative)); } }

        /// <summary>
        /// Configures the layout of the window
        /// </summary>
        private void ConfigureLayout()
        {
            // configure the layout based on the initialisation button type for the windows
            switch (DialogType)
            {
                // unknown type, leave the layout unchanged
                default:
                    break;

                // ok dialog
                case MessageWindow.MWType.MT_OK:
                    result = MWResult.MW_OK;
                    button1.Visibility = Visibility.Visible;
                    button1.Content = buttons[(int)MessageWindow.MWResult.MW_OK].Label;
                    // A single OK button sits in the middle of the three equal columns.
                    Grid.SetColumn(button1, (int)buttonsGrid.Resources["middleColumn"]);
                    button2.Visibility = Visibility.Hidden;
                    button3.Visibility = Visibility.Hidden;
                    break;

                // ok, cancel dialog
                case MessageWindow.MWType.MT_OKCANCEL:
                    result = MWResult.MW_CANCEL;
                    button1.Visibility = Visibility.Visible;
                    button1.Content = buttons[(int)MessageWindow.MWResult.MW_OK].Label;
                    Grid.SetColumn(button1, (int)buttonsGrid.Resources["leftColumn"]);
                    // Hidden, not Collapsed, keeps the middle column's space so the outer buttons
                    // stay in place.
                    button2.Visibility = Visibility.Hidden;
                    button3.Visibility = Visibility.Visible;
                    button3.Content = buttons[(int)MessageWindow.MWResult.MW_CANCEL].Label;
                    Grid.SetColumn(button3, (int)buttonsGrid.Resources["rightColumn"]);
                    break;

                // yes, no dialog
                case MessageWindow.MWType.MT_YESNO:
                    result = MWResult.MW_NO;
                    button1.Visibility = Visibility.Visible;
                    button1.Content = buttons[(int)MessageWindow.MWResult.MW_YES].Label;
                    Grid.SetColumn(button1, (int)buttonsGrid.Resources["leftColumn"]);
                    button2.Visibility = Visibility.Hidden;
                    button3.Visibility = Visibility.Visible;
                    button3.Content = buttons[(int)MessageWindow.MWResult.MW_NO].Label;
                    Grid.SetColumn(button3, (int)buttonsGrid.Resources["rightColumn"]);
                    break;
                
                // yes, no, cancel dialog
                case MessageWindow.MWType.MT_YESNOCANCEL:
                    result = MWResult.MW_CANCEL;
                    button1.Visibility = Visibility.Visible;
                    button1.Content = buttons[(int)MessageWindow.MWResult.MW_YES].Label;
                    Grid.SetColumn(button1, (int)buttonsGrid.Resources["leftColumn"]);
                    button2.Visibility = Visibility.Visible;
                    button2.Content = buttons[(int)MessageWindow.MWResult.MW_NO].Label;
                    Grid.SetColumn(button2, (int)buttonsGrid.Resources["middleColumn"]);
                    button3.Visibility = Visibility.Visible;
                    button3.Content = buttons[(int)MessageWindow.MWResult.MW_CANCEL].Label;
                    Grid.SetColumn(button3, (int)buttonsGrid.Resources["rightColumn"]);
                    break;
            }

            return;
        }

        /// <summary>
        /// Called when a form button is clicked
        /// </summary>
        /// <param name="sender">event raiser</param>
        /// <param name="e">event arguments</param>
        private void ButtonClick(object sender, RoutedEventArgs e)
        {
            Button b = sender as Button;
            if (b != null)
            {
                foreach (DialogButtons db in buttons)
                {
                    // Matches on the displayed label, so the labels in the buttons array must be
                    // unique and identical to the button content.
                    if ((b.Content as String).Equals(db.Label))
                    {
                        result = db.Result;
                    }
                }
            }

            return;
        }

        #endregion
    }
}
