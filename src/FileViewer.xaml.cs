/*
 * Shows a plain text file in a window, with a menu to open another .txt file or close the window.
 * The static LoadFile runs on the UI dispatcher, builds a viewer, sets its title text and file
 * name, shows it modally and returns the viewer's Result. The file is read in the Loaded handler,
 * so FileName must be set before the window loads, and the open dialog reloads it through the same
 * private LoadFile.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.Windows.Threading;
using CMDB.Resources;
using System.Windows.Media.Animation;
using System.Windows.Interop;

namespace CMDB
{
    /// <summary>
    /// File Viewer
    /// </summary>
    public partial class FileViewer : Window
    {
        #region Fields

        private string title = "Quanpedia Text File Viewer";
        /// <summary>
        /// The Inherits flag lets the title value flow down to child elements that read this
        /// property.
        /// </summary>
        private static readonly DependencyProperty ViewerTitleTextProperty = DependencyProperty.Register(
            "ViewerTitleText", typeof(string), typeof(MessageWindow), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));
        private bool result = true;
        /// <summary>
        /// Static so the dispatcher delegate can pass the modal window's result back out of the
        /// static LoadFile; every viewer shown that way writes the same field.
        /// </summary>
        private static bool returnedResult = true;
        private string fileName = "";

        #endregion

        #region Constructors

        /// <summary>
        /// Parametered Constructor
        /// </summary>
        public FileViewer(string fileName)
        {
            // Only stored here; nothing is read until Loaded fires.
            FileName = fileName;
            InitializeComponent();
        }

        /// <summary>
        /// Parameterless Constructor
        /// </summary>
        public FileViewer()
            : this("")
        {
        }

        #endregion

        #region Properties

        public bool Result { get { return result; } }
        public string FileName { get { return fileName; } set { fileName = value; } }
        #endregion

        #region Methods

        /// <summary>
        /// Viewer Title Text property
        /// </summary>
        public string ViewerTitleText
        {
            get { return (string)GetValue(ViewerTitleTextProperty); }
            set { SetValue(ViewerTitleTextProperty, value); }
        }
        
        /// <summary>
        /// Message Story Board Complete
        /// </summary>
        /// <param name="sender">the sender</param>
        /// <param name="e">event arguments</param>
        private void Storyboard_Completed(object sender, EventArgs e)
        {
            // Setting DialogResult on a window shown with ShowDialog closes it and makes
            // ShowDialog return true.
            this.DialogResult = true;
        }


        /// <summary>
        /// Loaded event handler
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="args">Event arguments</param>
        protected void OnLoaded(object sender, RoutedEventArgs args)
        {
            //load the text file
            txtStatus.Text = String.Format("Welcome to {0}", title);
            // A missing file leaves the text box as declared in markup, with just the welcome
            // status showing.
            LoadFile();
        }

        protected void OpenClick(object sender, RoutedEventArgs args)
        {
            System.Windows.Forms.OpenFileDialog dlgOpenFile = new System.Windows.Forms.OpenFileDialog();
            dlgOpenFile.Multiselect = false;
            dlgOpenFile.Filter = "Text Files only|*.txt";
            dlgOpenFile.ReadOnlyChecked = true;
            // On cancel, FileName and the shown text stay as they were.
            if (System.Windows.Forms.DialogResult.OK == dlgOpenFile.ShowDialog())
            {
                FileName = dlgOpenFile.FileName;
                LoadFile();
            }
        }

        protected void ExitClick(object sender, RoutedEventArgs args)
        {
            Close();
        }

        protected void AboutClick(object sender, RoutedEventArgs args)
        {
        }

        private bool LoadFile()
        {
            // A missing or unreadable file returns false and leaves the text and title as they
            // were, which includes the empty name from the parameterless constructor.
            if (!File.Exists(FileName))
            {
                return false;
            }

            try
            {
                using (StreamReader sr = new StreamReader(FileName))
                {
                    txtEntry.Text = sr.ReadToEnd();
                    // For a file named notes.txt the caption becomes "notes - Quanpedia Text File
                    // Viewer".
                    this.Title = string.Format("{0} - {1}", System.IO.Path.GetFileNameWithoutExtension(FileName), title);
                }
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }

            return true;
        }

        public static bool LoadFile(string title, string fileName)
        {
            // Invoke is synchronous, so the caller, even on a worker thread, waits until the modal
            // viewer closes before returnedResult is read below.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (SendOrPostCallback)delegate
            {
                 FileViewer fileViewer = new FileViewer();
                fileViewer.ViewerTitleText = title;
                fileViewer.FileName = fileName;
                fileViewer.Owner = (Window)GlobalObjects.ParentForm;
                fileViewer.ShowDialog();
                returnedResult = fileViewer.Result;
            }, null);

            return returnedResult;
        }
        #endregion
    }
}
