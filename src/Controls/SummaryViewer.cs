/*
 * Shows a list of read-only rich text boxes built from summary items or plain strings. Coloured,
 * bold and italic regions of each item become separate runs, and line breaks in the text become
 * line-break elements. Expandable items are wrapped in an Expander, and every box that is created
 * is also kept in `texts`. After filling, loading or resizing, SetWidths fits each box to the
 * grid's width, and AdjustHeight then adds up the boxes' measured heights to set the list's
 * height.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections;
using System.Windows.Documents;
using System.Windows.Media;
using CMDB.Resources;
using System.Windows.Ink;
using System.Windows.Input;
using System.Globalization;

namespace CMDB.Controls
{
    public partial class SummaryViewer
    {
        /// <summary>
        /// Sorts regions by start index, ascending. Regions with the same start compare equal, and
        /// List.Sort is not stable, so their order after sorting is not fixed.
        /// </summary>
        private class FormattedRegionComparer : IComparer<UtilityClassLibrary.SummaryBuilder.SummaryItem.FormattedRegion>
        {
            #region IComparer<Regions> implementation

            int IComparer<UtilityClassLibrary.SummaryBuilder.SummaryItem.FormattedRegion>.Compare(UtilityClassLibrary.SummaryBuilder.SummaryItem.FormattedRegion regionA, UtilityClassLibrary.SummaryBuilder.SummaryItem.FormattedRegion regionB)
            {
                // For example, starts of 7 and 2 give 1 here, so the region starting at 2 is
                // placed first.
                if (regionA.fromIdx > regionB.fromIdx)
                {
                    //greater
                    return 1;
                }
                else if (regionA.fromIdx < regionB.fromIdx)
                {
                    //less
                    return -1;
                }
                //must be equal
                return 0;
            }

            #endregion
        }


        public string Summary
        {
            get { return (string)GetValue(SummaryProperty); }
            // Each assignment stores the string and also appends a new plain-text box, so setting
            // it twice shows two boxes. Line breaks are not converted, because false is passed.
            set 
            { 
                SetValue(SummaryProperty, value);
                RichTextBox tf = CreateRichTextBox(value, false);
                // GetStringHeight already adds one default font size, and this line adds the box's
                // font size again, which gives two font sizes of padding.
                tf.Height = GetStringHeight(value) + tf.FontSize;
                summaryList.Items.Add(tf);
            }
        }

        /// <summary>
        /// Holds every box made by CreateRichTextBox, including those inside Expanders, which are
        /// not direct list items, so SetWidths can reach them all.
        /// </summary>
        private List<RichTextBox> texts = new List<RichTextBox>();
        public static readonly DependencyProperty SummaryProperty = DependencyProperty.Register("Summary", typeof(string), typeof(SummaryViewer), new UIPropertyMetadata(""));
        /// <summary>
        /// Because the check is count &gt; MAX_ERRORS, items at counts 0 to 100 are shown, which is
        /// 101 items. With 150 items, the 102nd gives "A further 49 errors were found." and the
        /// loop stops.
        /// </summary>
        private static int MAX_ERRORS = 100;
        private double fontSize = 12;

        public SummaryViewer()
        {
            InitializeComponent();
            // The list cannot take focus, and any selection is undone at once, so it only displays
            // items.
            summaryList.Focusable = false;
            summaryList.SelectionChanged += new SelectionChangedEventHandler(summaryList_SelectionChanged);
            
        }

        void summaryList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            summaryList.SelectedIndex = -1;
        }

        public void ClearSummary()
        {
            summaryList.Items.Clear();
            texts.Clear();
        }

        public void SetSummary(UtilityClassLibrary.SummaryBuilder summaryBuilder)
        {
            // A null builder leaves the current items as they are. Nothing is cleared and no sizes
            // are updated.
            if (summaryBuilder == null)
            {
                return;
            }

            int count = 0;
            foreach (UtilityClassLibrary.SummaryBuilder.SummaryItem item in summaryBuilder.Items)
            {
                if(count > SummaryViewer.MAX_ERRORS)
                {
                    string leftErrors = String.Format("A further {0} errors were found.", summaryBuilder.Items.Count - count);
                    this.summaryList.Items.Add(this.CreateRichTextBox(new UtilityClassLibrary.SummaryBuilder.SummaryItem(leftErrors)));
                    break;
                }

                if (item.IsExpandable)
                {
                    Expander ex = new Expander();
                    ex.Expanded += new RoutedEventHandler(ex_Expanded);
                    ex.Collapsed += new RoutedEventHandler(ex_Collapsed);
                    ex.FontSize = this.fontSize;
                    ex.Style = new ListViewResources().SummaryExpanderStyle();
                    ex.Header = item.Header;
                    RichTextBox tf = CreateRichTextBox(item);
                    // NaN lets the box size itself to its content inside the Expander.
                    tf.Height = double.NaN;
                    ex.Content = tf;
                    summaryList.Items.Add(ex);

                }
                else
                {
                    RichTextBox tf = CreateRichTextBox(item);
                    summaryList.Items.Add(tf);
                }

                count++;
            }
            // Sizes are recomputed once after all items are added, so widths and heights match the
            // new content.
            UpdatedSizes();
        }

        void ex_Collapsed(object sender, RoutedEventArgs e)
        {
            // Setting 0 and then NaN makes the height really change, which replaces any explicit
            // height from AdjustHeight with automatic sizing for the new expanded state.
            summaryList.Height = 0;
            summaryList.Height = double.NaN;
        }

        void ex_Expanded(object sender, RoutedEventArgs e)
        {
            summaryList.Height = 0;
            summaryList.Height = double.NaN;
        }

        /// <summary>
        /// Adjust the height of the ListView to better fit the text within its items
        /// </summary>
        public void AdjustHeight()
        {
            // Starts from 30 units of padding. ActualHeight is 0 for boxes that have not been laid
            // out yet, so this sum is only accurate after layout.
            double verticalSpace = 30;
            foreach (object item in summaryList.Items)
            {
                if (item is RichTextBox)
                {
                    verticalSpace += (item as RichTextBox).ActualHeight;
                    continue;
                }

                // An expanded Expander counts its header and content. A collapsed one counts only
                // its header. Items of any other type add nothing.
                if(item is Expander)
                {
                    Expander ex = item as Expander;
                    if (ex.IsExpanded)
                    {
                        verticalSpace += (ex.Content as RichTextBox).ActualHeight;
                        verticalSpace += GetStringHeight(ex.Header as string);
                    }
                    else
                    {
                        verticalSpace += GetStringHeight(ex.Header as string);
                    }
                    continue;
                }
            }
            summaryList.Height = verticalSpace;
        }

        /// <summary>
        /// Measures the text at this control's fontSize, using the default typeface of a new
        /// RichTextBox, and adds that box's default font size as padding.
        /// </summary>
        private double GetStringHeight(string value)
        {
            RichTextBox rtb = new RichTextBox();
            Typeface tf = new Typeface(rtb.FontFamily, rtb.FontStyle, rtb.FontWeight, rtb.FontStretch, rtb.FontFamily);
            FormattedText formattedText = new FormattedText(value,
                                        CultureInfo.CurrentCulture,
                                        FlowDirection.LeftToRight,
                                        tf,
                                        fontSize,
                                        summaryList.Foreground);
            return formattedText.Height + rtb.FontSize ;
        }

        private RichTextBox CreateRichTextBox(UtilityClassLibrary.SummaryBuilder.SummaryItem item)
        {
            // Starts as a plain box without line-break conversion. Its document is replaced only
            // when the item has regions.
            RichTextBox rtbNew = CreateRichTextBox(item.Content, false);


            List<UtilityClassLibrary.SummaryBuilder.SummaryItem.FormattedRegion> regions = item.Regions;
            // Sorting changes the item's own Regions list in place. Region indices are inclusive
            // at both ends.
            regions.Sort(new FormattedRegionComparer());

            if (regions.Count > 0)
            {
                string txt = item.Content;
                Paragraph paragraph = new Paragraph();

                UtilityClassLibrary.SummaryBuilder.SummaryItem.FormattedRegion first = regions[0];

                //Add text before first format if there is any
                if (first.fromIdx > 0)
                {
                    Run initialRun = new Run();
                    initialRun.Text = txt.Substring(0, first.fromIdx);
                    paragraph.Inlines.Add(initialRun);
                }

                int toIdx = -1;
                foreach (UtilityClassLibrary.SummaryBuilder.SummaryItem.FormattedRegion region in regions)
                {
                    //Add text if there is any between regions
                    if (toIdx > -1 && toIdx != region.fromIdx - 1)
                    {
                        Run interRun = new Run();
                        string betweenText = txt.Substring(toIdx + 1, region.fromIdx - toIdx - 1);
                        interRun.Text = betweenText;
                        paragraph.Inlines.Add(interRun);
                    }

                    //Add formatted region
                    Run formattedRun = new Run();
                    formattedRun.Foreground = new SolidColorBrush(region.colourVal);
                    string regionText = txt.Substring(region.fromIdx, region.toIdx - region.fromIdx + 1);
                    formattedRun.Text = regionText;
                   
                    // Style is a flag set, so a region can be both italic and bold.
                    if ((region.style & UtilityClassLibrary.SummaryBuilder.SummaryItem.FontStyle.Italic) > 0)
                    {
                        formattedRun.FontStyle = FontStyles.Italic;
                    }
                    if ((region.style & UtilityClassLibrary.SummaryBuilder.SummaryItem.FontStyle.Bold) > 0)
                    {
                        formattedRun.FontWeight = FontWeights.Bold;
                    }
                    paragraph.Inlines.Add(formattedRun);
                    toIdx = region.toIdx;
                }
                
                //Add final text
                Run final = new Run();
                final.Text = txt.Substring(toIdx + 1);
                paragraph.Inlines.Add(final);

                //Add new lines
                this.AddNewLines(paragraph);

                FlowDocument doc = new FlowDocument(paragraph);
                rtbNew.Document = doc;
            } 

            return rtbNew;
        }

        /// <summary>
        /// Every box made here is added to `texts` and gets the same read-only, transparent,
        /// scroll-bar-free setup at the current fontSize.
        /// </summary>
        private RichTextBox CreateRichTextBox(string value, bool formatNewLines)
        {
            FlowDocument doc = new FlowDocument();
            Paragraph paragraph = new Paragraph();
            paragraph.Inlines.Add(new Run(value));

            if (formatNewLines)
            {
                AddNewLines(paragraph);
            }

            doc.Blocks.Add(paragraph);
            RichTextBox rtb = new RichTextBox(doc);
            texts.Add(rtb);
            rtb.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            rtb.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            rtb.PreviewMouseDoubleClick += new MouseButtonEventHandler(tf_PreviewMouseDoubleClick);
            rtb.SelectionChanged += new RoutedEventHandler(tf_SelectionChanged);
            rtb.PreviewMouseWheel += new MouseWheelEventHandler(tf_PreviewMouseWheel);
            rtb.IsReadOnly = true;
            rtb.FontSize = this.fontSize;
            rtb.Background = Brushes.Transparent;
            rtb.BorderBrush = Brushes.Transparent;
            return rtb;
        }

        void tf_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Handling the wheel event stops the box from scrolling its own content, and it is put
            // back at the top.
            RichTextBox rtb = sender as RichTextBox;
            rtb.ScrollToHome();
            e.Handled = true;
        }

        void tf_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // Selecting text can scroll the box, so it is sent back to the top.
            RichTextBox rtb = sender as RichTextBox;
            rtb.ScrollToHome();
        }

        void tf_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double click can scroll the box, so it is sent back to the top.
            RichTextBox rtb = sender as RichTextBox;
            rtb.ScrollToHome();
        }

        private void AddNewLines(Paragraph p)
        {
            bool complete = false;
            while (complete == false)
            {
                // The break after editing the Inlines is required. Changing the collection during
                // enumeration would invalidate the foreach. Each pass splits one run, and the
                // passes go on until no run holds a line break.
                complete = true;
                foreach (Run run in p.Inlines.OfType<Run>())
                {
                    //only one is allowed at a time
                    String newline = "";
                    // "\r\n" is checked first, so it gives one line break, then "\r" before "\n".
                    if (run.Text.Contains("\r\n"))
                    {
                        newline = "\r\n";
                    }
                    else if (run.Text.Contains("\r"))
                    {
                        newline = "\r";
                    }
                    else if (run.Text.Contains("\n"))
                    {
                        newline = "\n";
                    }
                    if (newline.Length > 0)
                    {
                        // Example: "ab\r\ncd" becomes "ab", a LineBreak, and "cd". The next pass
                        // finds no more breaks and ends.
                        int newIdx = run.Text.IndexOf(newline, 0);
                        Run needBefore = null;
                        if (newIdx > 0)
                        {
                            needBefore = new Run(run.Text.Substring(0, newIdx));
                        }
                        else
                        {
                            // A break at index 0 still gets an empty run before it, so each split
                            // makes the same three pieces.
                            needBefore = new Run("");
                        }
                        Run needAfter = new Run(run.Text.Substring(newIdx + newline.Length));
                        // The pieces take the run's place, so the text keeps its order.
                        p.Inlines.InsertBefore(run, needBefore);
                        p.Inlines.InsertBefore(run, new LineBreak());
                        p.Inlines.InsertBefore(run, needAfter);
                        p.Inlines.Remove(run);
                        complete = false;
                        break;
                    }
                }
            }
        }

        #region summary viewer resize

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Actual widths are known once the control has loaded, so sizes are set here.
            UpdatedSizes();
        }

        protected void OnSizeChanged(object sender, SizeChangedEventArgs args)
        {
            // Any resize changes wrapping, so widths and heights are worked out again.
            UpdatedSizes();
        }

        /// <summary>
        /// Update the width of the ListView and RichTextBoxes
        /// </summary>
        private void SetWidths()
        {
            // The list takes the grid's width. Each box is 30 narrower, for example 400 gives 370.
            // A list 30 wide or less gives its boxes its full width.
            summaryList.Width = summaryGrid.ActualWidth;
            foreach (RichTextBox rtb in texts)
            {
                rtb.Width = summaryList.Width > 30 ? summaryList.Width - 30 : summaryList.Width;
                rtb.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                // Forcing layout here makes each box's ActualHeight reflect its new wrapping
                // before AdjustHeight reads it.
                rtb.UpdateLayout();
            }
        }

        /// <summary>
        /// Update the width and height of the ListView and RichTextBoxes
        /// </summary>
        private void UpdatedSizes()
        {
            // Widths must be set first, because AdjustHeight measures heights at the current
            // widths.
            SetWidths();
            AdjustHeight();
        }

        #endregion
    }
}
