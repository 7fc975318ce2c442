using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using ResourceClassLibrary;

namespace CMDB.Controls
{
    /// <summary>
    /// A command link: a flat button showing an optional image, a bold title and a line of text.
    /// </summary>
    public class CommandButtonControl : Button
    {
        private Image image = new Image();
        private TextBlock title = new TextBlock();
        private TextBlock text = new TextBlock();

        /// <summary>
        /// Creates an empty command link.
        /// </summary>
        public CommandButtonControl()
        {
            HorizontalContentAlignment = HorizontalAlignment.Left;
            image.Width = 16;
            image.Margin = new Thickness(0, 0, 6, 0);
            title.FontWeight = FontWeights.Bold;
            text.TextWrapping = TextWrapping.Wrap;
            StackPanel lines = new StackPanel();
            lines.Children.Add(title);
            lines.Children.Add(text);
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(image, Dock.Left);
            panel.Children.Add(image);
            panel.Children.Add(lines);
            Content = panel;
        }

        /// <summary>
        /// Sets the image from its pack or file URI.
        /// </summary>
        public string Image
        {
            set { image.Source = new BitmapImage(new Uri(value, UriKind.RelativeOrAbsolute)); }
        }

        /// <summary>
        /// Sets the title from a string key, or shows the value itself when no string has that key.
        /// </summary>
        public string TitleFromID
        {
            set { title.Text = ResourceMgr.GetString(value); }
        }

        /// <summary>
        /// Sets the line of text from a string key.
        /// </summary>
        public string TextFromID
        {
            set { text.Text = ResourceMgr.GetString(value); }
        }
    }
}
