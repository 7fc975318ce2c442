/*
 * Lets the user browse drives and folders and pick a folder whose path contains ".raw". Drives
 * become tree roots when the window loads. Each tree node reads its subfolders only when first
 * expanded, and ".raw" folders are kept out of the tree. Selecting a node fills the list with that
 * node's ".raw" subfolders instead. OK is enabled only while a list entry is selected; either
 * button closes the window, after which the caller reads Succeeded and SelectedRawFile.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.IO;

namespace CMDB.Controls
{
    ///<summary>
    ///Dialog for browsing the drives and folders and selecting a raw data folder
    ///</summary>
    public partial class RawFileDialog : Window
    {
        /// <summary>
        /// Placeholder child put under every unexpanded node so the tree shows an expander;
        /// folder_Expanded recognises a node not yet loaded by its having exactly this one child.
        /// </summary>
        private readonly object _dummyNode = null;
        private class RawFileContext
        {
            private string rawFilePath = "";

            public RawFileContext() { }

            public string RawFileName
            {
                get
                {
                    string result = "";
                    // Takes the text after the last directory separator, so "C:\data\run1.raw"
                    // gives "run1.raw"; an empty path, or one with no separator, gives an empty
                    // string.
                    if (rawFilePath.Length > 0)
                    {
                        int index = rawFilePath.LastIndexOf(Path.DirectorySeparatorChar);
                        if (index >= 0)
                        {
                            result = rawFilePath.Substring(index + 1);
                        }
                    }
                    return result;
                }
            }

            public string RawFilePath
            {
                get
                {
                    return rawFilePath;
                }
                set
                {
                    rawFilePath = value;
                }
            }
        }

        private string dirPath = "";
        private bool succeeded = false;

        public string DirPath
        {
            get { return dirPath; }
            set { dirPath = value; }
        }

        public string SelectedRawFile
        {
            get
            {
                string selected = "";
                // Empty string when nothing is selected, the entry's full path otherwise.
                RawFileContext item = fileList.SelectedItem as RawFileContext;
                if (item != null)
                {
                    selected = item.RawFilePath;
                }
                return selected;
            }
            set { }
        }

        public bool Succeeded
        {
            get { return succeeded; }
        }

        public RawFileDialog()
        {
            InitializeComponent();
            Loaded += new RoutedEventHandler(RawFileDialog_Loaded);
        }

        //------------------------------------------------------------------------------
        private void Storyboard_Completed(object sender, EventArgs e)
        {
        }
        
        private void RawFileDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // Starts with no selection and OK disabled; the handler hooked up next keeps OK in
            // step with the list.
            fileList.SelectedIndex = -1;
            okButton.IsEnabled = false;
            fileList.SelectionChanged += new SelectionChangedEventHandler(fileList_SelectionChanged);
            // add all the drives
            TreeViewItem item;
            foreach (string s in Directory.GetLogicalDrives())
            {
                item = new TreeViewItem();
                item.Header = s;
                item.Tag = s;
                // The placeholder makes the drive expandable before any of its folders are read.
                item.Items.Add(_dummyNode);
                item.Expanded += new RoutedEventHandler(folder_Expanded);
                item.Selected += new RoutedEventHandler(item_Selected);

                // Only drive nodes are marked as root level; subfolder nodes built in
                // folder_Expanded are not.
                TreeViewItemProps.SetIsRootLevel(item, true);
                foldersTree.Items.Add(item);
            }
        }

        private void fileList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            okButton.IsEnabled = (fileList.SelectedIndex > -1);
        }

        private void item_Selected(object sender, RoutedEventArgs e)
        {
            // Selected bubbles, so selecting a subfolder also runs this handler on its ancestors;
            // reading the tree's SelectedItem rather than sender makes every run list the same
            // folder.
            TreeViewItem folder = foldersTree.SelectedItem as TreeViewItem;
            if (folder != null)
            {
                fileList.Items.Clear();
                try
                {
                    RawFileContext rawFile;
                    // Only subfolders whose full path contains ".raw", matched case-insensitively,
                    // are listed; a folder that cannot be read throws here and the catch leaves
                    // the list empty.
                    foreach (string d in Directory.GetDirectories(folder.Tag as string))
                    {
                        if (d.ToLower().Contains(".raw"))
                        {
                            rawFile = new RawFileContext();
                            rawFile.RawFilePath = d;
                            fileList.Items.Add(rawFile);
                        }
                    }
                }
                catch (Exception) { }
            }
        }

        private void folder_Expanded(object sender, RoutedEventArgs e)
        {
            TreeViewItem item = (TreeViewItem)sender;
            // Only the first expansion reads the disk; later expansions keep the children already
            // built.
            if (item.Items.Count == 1 && item.Items[0] == _dummyNode)
            {
                item.Items.Clear();
                try
                {
                    TreeViewItem folder;
                    foreach (string d in Directory.GetDirectories(item.Tag as string))
                    {
                        // Raw folders are left out of the tree; they appear only in the list
                        // filled by item_Selected.
                        if (!d.ToLower().Contains(".raw"))
                        {
                            folder = new TreeViewItem();
                            // The header shows just the folder name, while Tag keeps the full path
                            // used by the next GetDirectories call.
                            folder.Header = new DirectoryInfo(d).Name;
                            folder.Tag = d;

                            folder.Items.Add(_dummyNode);
                            folder.Expanded += new RoutedEventHandler(folder_Expanded);
                            folder.Selected +=new RoutedEventHandler(item_Selected);
                            item.Items.Add(folder);
                        }
                    }
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Clicking either of the buttons causes the window to be closed.
        /// </summary>
        private void ButtonClick(object sender, RoutedEventArgs e)
        {
            //Whether successful or not, this window is to be closed
            succeeded = (sender == okButton);
            Close();
        }
    }
}
