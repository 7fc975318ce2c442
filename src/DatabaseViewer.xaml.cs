/*
 * A WPF window that fills one dataset object per kind of record from a CompoundDatabase and shows
 * each dataset's values in its own ListView. The constructor stores the database and calls
 * InitialiseDatasets. For every dataset, that method fills it from the database, sets the matching
 * list's DataContext to the dataset's Dic.Values, and attaches OnHeaderClicked to
 * Button.ClickEvent on that list. One handler serves every list: it sorts whichever list raised
 * the click by the clicked column's bound property, and the sort is kept in that list's default
 * collection view.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using CompoundDatabaseClassLibrary;

namespace CMDB
{
    /// <summary>
    /// Interaction logic for DatabaseViewer.xaml
    /// </summary>
    public partial class DatabaseViewer : Window
    {
        /// <summary>
        /// Assigned once in the constructor and read only by InitialiseDatasets, which passes it to
        /// every FillFromDB call.
        /// </summary>
        private CompoundDatabase db;
        /// <summary>
        /// The dataset fields are created by field initializers, so they exist before the
        /// constructor runs; this class fills each one only once, at construction.
        /// </summary>
        private CompoundDataset compoundDS = new CompoundDataset();
        private CompoundsInGroupDataset compoundsInGroupsDS = new CompoundsInGroupDataset();
        private GroupDataset groupDS = new GroupDataset();
        private AnalysesDataset analysesDS = new AnalysesDataset();
        private CompoundsInAnalysesDataSet compoundsInAnalysisDS = new CompoundsInAnalysesDataSet();
        private MethodsDataset methodsDS = new MethodsDataset();
        private MethodBlobsDataset methodBlobsDS = new MethodBlobsDataset();
        private ColumnDataset columnDS = new ColumnDataset();
        private ColumnChemistryDataset columnChemistryDS = new ColumnChemistryDataset();
        private ColumnLengthDataset columnLengthDS = new ColumnLengthDataset();
        private ColumnParticleDataset columnParticleDS = new ColumnParticleDataset();
        private ColumnDiameterDataset columnDiameterDS = new ColumnDiameterDataset();
        private IonDetailsDataSet ionDetailsDS = new IonDetailsDataSet();
        private SpectrumDataset spectrumDS = new SpectrumDataset();
        private IonModeDataset ionModeDS = new IonModeDataset();
        private MRMAcquisitionDetailsDataSet mrmAcqDetailsDS = new MRMAcquisitionDetailsDataSet();
        private SIRAcquisitionDetailsDataSet sirAcqDetailsDS = new SIRAcquisitionDetailsDataSet();
        private QuantitationDetailsDataSet quanDetailsDS = new QuantitationDetailsDataSet();
        private CompoundTypeDataSet compoundTypeDS = new CompoundTypeDataSet();
        private QuanIonDetailsDataset quanIonDetailsDS = new QuanIonDetailsDataset();

        public DatabaseViewer(CompoundDatabase database)
        {
            // Must come first, because InitialiseDatasets uses the named list controls that
            // InitializeComponent creates; without it those fields would be null.
            InitializeComponent();

            db = database;

            // Runs after db is assigned, since every FillFromDB call receives db.
            InitialiseDatasets();
        }

        private void OnHeaderClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Button.ClickEvent bubbles up from any button inside the list, so only clicks
                // whose original source is a column header lead to sorting; clicks from other
                // buttons are ignored.
                if (e.OriginalSource is GridViewColumnHeader)
                {
                    GridViewColumnHeader originalheader = e.OriginalSource as GridViewColumnHeader;
                    // The sort key is the path of the column's DisplayMemberBinding; a column
                    // bound through Binding path "Name", for example, sorts by Name. If a column
                    // has no DisplayMemberBinding, or the header has no column, this line throws
                    // and the empty catch ends the handler without sorting.
                    string header = (originalheader.Column.DisplayMemberBinding as Binding).Path.Path.ToString();
                    // e.Source is taken as the ListView that the handler was attached to, so the
                    // same method serves every list.
                    ListView currentlist = e.Source as ListView;
                    // The default view is shared by everything bound to the same ItemsSource, so
                    // the sort applies to all of them.
                    ICollectionView lview = CollectionViewSource.GetDefaultView(currentlist.ItemsSource);
                    // Clearing first leaves exactly one sort key. Every click sorts ascending, so
                    // clicking the same header again does not reverse the order.
                    lview.SortDescriptions.Clear();
                    SortDescription sd = new SortDescription(header, ListSortDirection.Ascending);
                    lview.SortDescriptions.Add(sd);
                    // Re-applies the view so the new order shows at once.
                    lview.Refresh();
                }
            }
            catch (Exception)
            { }
        }

        private void InitialiseDatasets()
        {
            // Each block below repeats the same three steps for one dataset and its list: fill it
            // from db, bind its Dic.Values, then hook the header-click handler.
            compoundDS.FillFromDB(db);
            compoundList.DataContext = compoundDS.Dic.Values;
            // The handler is added with AddHandler on the list itself, so header clicks bubbling
            // up from inside that list reach OnHeaderClicked.
            compoundList.AddHandler(Button.ClickEvent, new RoutedEventHandler(OnHeaderClicked));

            compoundsInGroupsDS.FillFromDB(db);
            compoundsInGroupList.DataContext = compoundsInGroupsDS.Dic.Values;
            compoundsInGroupList.AddHandler(Button.ClickEvent, new RoutedEventHandler(OnHeaderClicked));

            groupDS.FillFromDB(db);
            groupList.DataContext = groupDS.Dic.Values;
            groupList.AddHandler(Button.ClickEvent, new RoutedEventHandler(OnHeaderClicked));

            analysesDS.FillFromDB(db);
            analysisList.DataContext = analysesDS.Dic.Values;
            analysisList.AddHandler(Button.ClickEvent, new RoutedEventHandler(OnHeaderClicked));

            compoundsInAnalysisDS.FillFromDB(db);
            compoundsInAnalysisList.DataContext = compoundsInAnalysisDS.Dic.Values;
            compoundsInAnalysisList.AddHandler(Button.ClickEvent, new RoutedEventHandler(OnHeaderClicked));

            methodsDS.FillFromDB(db);
            methodList.DataContext = methodsDS.Dic.Values;
            methodList.AddHandler(Button.ClickEvent, new RoutedEventHandler(OnHeaderClicked));
            
            methodBlobsDS.FillFromDB(db);
            methodBlobsList.DataContext = methodBlobsDS.Dic.Values;
            methodBlobsList.AddHandler(Button.ClickEvent, new RoutedEventHandler(OnHeaderClicked));
            
            columnDS.FillFromDB(db);
            columnList.DataContext = columnDS.Dic.Values;
            columnList.AddHandler(Button.ClickEvent, new RoutedEventHandler(OnHeaderClicked));

            columnChemistryDS.FillFromDB(db);
            columnChemistryList.DataContext = columnChemistryDS.Dic.Values;
            columnChemistryList.AddHandler(Button.ClickEvent, new RoutedEventHandler(OnHeaderClicked));

            columnLengthDS.FillFromDB(db);
            columnLengthList.DataContext = columnLengthDS.Dic.Values;
            columnLengthList.AddHandler(Button.ClickEvent, new RoutedEventHandler(OnHeaderClicked));

            columnParticleDS.FillFromDB(db);
            columnParticleList.DataContext = columnParticleDS.Dic.Values;
            columnParticleList.AddHandler(Button.ClickEvent, new RoutedEventHandler(OnHeaderClicked));

            columnDiameterDS.FillFromDB(db);
            columnDiameterList.DataContext = columnDiameterDS.Dic.Values;
            columnDiameterList.AddHandler(Button.ClickEvent, new RoutedEventHandler(OnHeaderClicked));

            ionDetailsDS.FillFromDB(db);
            ionDetailsList.DataContext = ionDetailsDS.Dic.Values;
            ionDetailsList.AddHandler(Button.ClickEvent, new RoutedEventHandler(OnHeaderClicked));

            spectrumDS.FillFromDB(db);
            spectrumList.DataContext = spectrumDS.Dic.Values;
            spectrumList.AddHandler(Button.ClickEvent, new RoutedEventHandler(OnHeaderClicked));

            ionModeDS.FillFromDB(db);
            ionModeList.DataContext = ionModeDS.Dic.Values;
            ionModeList.AddHandler(Button.ClickEvent, new RoutedEventHandler(OnHeaderClicked));

            mrmAcqDetailsDS.FillFromDB(db);
            // The list field is named mrmAqcDetailsList while the dataset is mrmAcqDetailsDS; a
            // rename must match the control name used for this field.
            mrmAqcDetailsList.DataContext = mrmAcqDetailsDS.Dic.Values;
            mrmAqcDetailsList.AddHandler(Button.ClickEvent, new RoutedEventHandler(OnHeaderClicked));

            sirAcqDetailsDS.FillFromDB(db);
            sirAqcDetailsList.DataContext = sirAcqDetailsDS.Dic.Values;
            sirAqcDetailsList.AddHandler(Button.ClickEvent, new RoutedEventHandler(OnHeaderClicked));

            quanDetailsDS.FillFromDB(db);
            quanDetailsList.DataContext = quanDetailsDS.Dic.Values;
            quanDetailsList.AddHandler(Button.ClickEvent, new RoutedEventHandler(OnHeaderClicked));

            compoundTypeDS.FillFromDB(db);
            compoundTypeList.DataContext = compoundTypeDS.Dic.Values;
            compoundTypeList.AddHandler(Button.ClickEvent, new RoutedEventHandler(OnHeaderClicked));

            // This is the last block; a new dataset needs its own block following the same three
            // steps, or its list will stay empty and unsortable.
            quanIonDetailsDS.FillFromDB(db);
            quanIonDetailsList.DataContext = quanIonDetailsDS.Dic.Values;
            quanIonDetailsList.AddHandler(Button.ClickEvent, new RoutedEventHandler(OnHeaderClicked));
        }
    }
}
