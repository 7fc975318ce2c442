/*
 * Resource dictionary that maps a static list type to a pair of alternating row styles. Type is
 * static, so one setting applies to every instance, including the ones that
 * ListViewItemStyleSelector creates for each row. ListViewItemStyle1 and ListViewItemStyle2 look
 * up the keyed style for the current type. LT_DEFAULT, and any value without its own case
 * (LT_FILES among them), falls back to the default styles.
 */
using System.Windows;

namespace CMDB.Resources
{
    //to apply these styles to a list view
    //values include CompoundListViewItemStyle1,AnalaysisListViewItemStyle1, and  MethodListViewItemStyle1
    //style ="{StaticResource ListViewResources.ListViewItemStyle1}"
    public partial class ListViewResources : ResourceDictionary
    {
        
        public enum ListType {
            LT_DEFAULT, LT_COMPOUND, LT_ANALYSIS, LT_METHOD, LT_FILES, LT_RETENTION_TIMES
        };
        /// <summary>
        /// Starts as LT_COMPOUND, so rows styled before any code sets Type get the compound styles.
        /// </summary>
        static private ListType listType = ListType.LT_COMPOUND;
        static public ListType Type
        {
            set { listType = value; }
            get { return listType; }
        }


        public ListViewResources()
        {
            // Loads the XAML-defined styles whose keys the properties below look up.
            InitializeComponent();
       }


        public Style ListViewItemStyle1
        {
            get
            {
                Style returnStyle = null;
                // For example, with Type set to LT_ANALYSIS this returns the
                // AnalysisListViewItemStyle1 resource. A key that is missing gives null from the
                // indexer.
                switch(listType) 
                {
                    case ListType.LT_COMPOUND:
                        returnStyle = (Style)this["CompoundListViewItemStyle1"];
                        break;
                    case ListType.LT_ANALYSIS:
                        returnStyle = (Style)this["AnalysisListViewItemStyle1"];
                        break;
                    case ListType.LT_METHOD:
                        returnStyle = (Style)this["MethodListViewItemStyle1"];
                        break;
                    case ListType.LT_RETENTION_TIMES:
                        returnStyle = (Style)this["RetentionTimeListViewItemStyle1"];
                        break;
                    case ListType.LT_DEFAULT:
                    default:
                        returnStyle = (Style)this["DefaultListViewItemStyle1"];
                        break;
                }
                return returnStyle;
            }
        }

        /// <summary>
        /// Same mapping as ListViewItemStyle1, but it uses the Style2 keys for odd-index rows.
        /// </summary>
        public Style ListViewItemStyle2
        {

            get
            {
                Style returnStyle = null;
                switch (listType)
                {
                    case ListType.LT_COMPOUND:
                        returnStyle = (Style)this["CompoundListViewItemStyle2"];
                        break;
                    case ListType.LT_ANALYSIS:
                        returnStyle = (Style)this["AnalysisListViewItemStyle2"];
                        break;
                    case ListType.LT_METHOD:
                        returnStyle = (Style)this["MethodListViewItemStyle2"];
                        break;
                    case ListType.LT_RETENTION_TIMES:
                        returnStyle = (Style)this["RetentionTimeListViewItemStyle2"];
                        break;
                    case ListType.LT_DEFAULT:
                    default:
                        returnStyle = (Style)this["DefaultListViewItemStyle2"];
                        break;
                }
                return returnStyle;
            }
        }

        //Uses a style to force all summary expanders to look the same
        public Style SummaryExpanderStyle()
        {
            // Cast to Style, so the getter throws if that key holds a resource of another type.
            return (Style)this["SummaryExpanderStyle"];
        }
    }
    
}
