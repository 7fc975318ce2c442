// Stand-in for the outside library UtilityClassLibrary: the list of summary items that CMDB's
// summary pages fill and its SummaryViewer shows.
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace UtilityClassLibrary
{
    /// <summary>
    /// An ordered list of summary items.
    /// </summary>
    public class SummaryBuilder
    {
        private List<SummaryItem> items = new List<SummaryItem>();

        /// <summary>
        /// The items in the order they were added.
        /// </summary>
        public List<SummaryItem> Items
        {
            get
            {
                return items;
            }
        }

        /// <summary>
        /// Adds an item showing content.
        /// </summary>
        public void AddItem(string content)
        {
            items.Add(new SummaryItem(content));
        }

        /// <summary>
        /// Adds an item that shows content under header.
        /// </summary>
        public void AddItem(string content, string header)
        {
            items.Add(new SummaryItem(content) { Header = header });
        }

        /// <summary>
        /// One block of summary text, with optional coloured or styled regions.
        /// </summary>
        public class SummaryItem
        {
            /// <summary>
            /// Styles a region may carry; they combine.
            /// </summary>
            [Flags]
            public enum FontStyle
            {
                None = 0,
                Italic = 1,
                Bold = 2
            }

            /// <summary>
            /// The characters fromIdx to toIdx (both included) of the content, drawn in colourVal
            /// with style.
            /// </summary>
            public class FormattedRegion
            {
                public int fromIdx;
                public int toIdx;
                public Color colourVal;
                public FontStyle style;
            }

            private string content;
            private string header;
            private List<FormattedRegion> regions = new List<FormattedRegion>();

            /// <summary>
            /// Creates an item showing content.
            /// </summary>
            public SummaryItem(string content)
            {
                this.content = content;
            }

            /// <summary>
            /// The text of the item.
            /// </summary>
            public string Content
            {
                get
                {
                    return content;
                }
            }

            /// <summary>
            /// The header of an expandable item.
            /// </summary>
            public string Header
            {
                get
                {
                    return header;
                }
                set
                {
                    header = value;
                }
            }

            /// <summary>
            /// True when the item has a header and shows its content in an expander.
            /// </summary>
            public bool IsExpandable
            {
                get
                {
                    return header != null;
                }
            }

            /// <summary>
            /// The formatted regions of the content.
            /// </summary>
            public List<FormattedRegion> Regions
            {
                get
                {
                    return regions;
                }
            }
        }
    }
}
