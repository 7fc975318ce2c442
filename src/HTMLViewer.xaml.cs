/// <summary>
/// HTMLViewer shows a web page in a WPF frame. 
/// exit button closes the frame and returns to the main form.
/// Open lets you specify a file to view
/// </summary>

using System;
using System.Windows;
using System.Windows.Controls;

using System.IO;

namespace CMDB
{
public partial class HTMLViewer : Window
{
    /// <summary>
    /// Shared by every viewer so the static LoadFile can read the outcome after its delegate has
    /// run; it starts true and is only assigned from a viewer's Result.
    /// </summary>
    static private bool returnedResult = true;			// true indicates that all is OK. We no longer reset the result to false

    /// <summary>
    /// Suffix of the window caption; LoadFile puts the file's base name in front of it.
    /// </summary>
    private string title = "Quanpedia HTML Viewer";
    private bool result = true;
    private string fileName = "";
    
    public Boolean Result { get { return result; } }

    #region dependant properties

    /// <summary>
    /// A plain field, not a dependency property; it must be set before the window loads, because
    /// OnLoaded reads it once.
    /// </summary>
    public string FileName { get { return fileName; } set { fileName = value; } }

    /// <summary>
    /// Title text passed to HTMLViewer
    /// </summary>
    private static readonly DependencyProperty HTMLTitleTextProperty =
        DependencyProperty.Register("HTMLTitleText",
                                    typeof(string),
                                    typeof(MessageWindow),
                                    new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));
    public string HTMLTitleText
    {
        get { return (string)GetValue(HTMLTitleTextProperty); }
        set { SetValue(HTMLTitleTextProperty, value); }
    }
    #endregion

    #region Constructors

    public HTMLViewer()
    {
        InitializeComponent();
    }

    #endregion

    #region Window Overrides
    /// <summary>
    /// Setting DialogResult on a window opened with ShowDialog also closes it, so the storyboard
    /// ends the dialog with a true result.
    /// </summary>
    private void Storyboard_Completed(object sender, EventArgs e)
    {
        DialogResult = true;
    }

    /// <summary>
    /// Shows the file named by FileName once the window has loaded; a missing file leaves the
    /// viewer empty with its default caption.
    /// </summary>
    protected void OnLoaded(object sender, RoutedEventArgs args)
    {
        LoadFile();
    }

    #endregion Window Overrides

    private bool LoadFile()
    {
        if (!File.Exists(FileName))
        {
            return false;
        }
        // RelativeOrAbsolute accepts both a full and a relative path; assigning Source makes
        // txtEntry show the page.
        Uri uri = new Uri(fileName, UriKind.RelativeOrAbsolute);
        txtEntry.Source = uri;
        
        // Example: FileName reports\guide.html gives the caption "guide - Quanpedia HTML Viewer".
        Title = String.Format("{0} - {1}", Path.GetFileNameWithoutExtension(FileName), title);
        return true;
       
    }

    #region Event Handlers

    protected void OpenClick(object sender, RoutedEventArgs args)
    {
        // Allows one file and only .html files; on OK the chosen path replaces FileName and the
        // viewer reloads and retitles itself in place.
        System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
        dlg.Multiselect = false;
        dlg.Filter = "HTML Files only|*.html";
        dlg.ReadOnlyChecked = true;
        if (System.Windows.Forms.DialogResult.OK == dlg.ShowDialog())
        {
            FileName = dlg.FileName;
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

    #endregion
    /// <summary>
    /// Loads the viewer being sure to call this on the correct thread
    /// </summary>
    public static bool LoadFile(string title, string fileName)
    {
        // Invoke runs the delegate on the UI thread and blocks the caller until it finishes, and
        // ShowDialog inside blocks until the viewer closes, so returnedResult is set before the
        // return below reads it.
        Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                              (System.Threading.SendOrPostCallback)delegate
                                             {
                                                 HTMLViewer viewer = new HTMLViewer();
                                                 viewer.HTMLTitleText = title;
                                                 viewer.FileName = fileName;
                                                 // The cast requires GlobalObjects.ParentForm to be a
                                                 // WPF Window; as owner it keeps the viewer above the
                                                 // main form.
                                                 viewer.Owner = (Window)GlobalObjects.ParentForm;
                                                 viewer.ShowDialog();
                                                 returnedResult = viewer.Result;
                                             }, 
                                             null);
        return returnedResult;
    }

}
}
