/*
 * Lets the user pick one analysis from the shared GlobalDatabase.AggregateAnalysis dataset, shown
 * in a filterable list, as a step of the update wizard. The constructor restores an analysis saved
 * earlier in the wizard data, and each selection change writes the chosen AnalysisID back to that
 * same data object. The forward button is enabled only while a row is selected, and it leads to a
 * SelectActionPage that shares the wizard data. Selecting a row expands the Expanders inside its
 * container and collapses those in rows that were deselected. The list's state is kept under a
 * registry key by a ListStateManager, which is saved in PreNavigate after the dataset filters are
 * cleared.
 */
namespace CMDB.UpdateRT
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Data;
	using System.Windows.Documents;
	using System.Windows.Media;
	using CompoundDatabaseClassLibrary.Datasets;
	using WizardFramework;

	/// <summary>
	/// Interaction logic for SelectAnalysisPage.xaml
	/// </summary>
	public partial class SelectAnalysisPage : Page, IWizardPage, IWizardPageUpdateButtons, IWizardPreNavigate
	{ 
	
		#region Members

		/// <summary>
		/// Registry path handed to the ListStateManager; SaveState in PreNavigate persists the
		/// list's state under it.
		/// </summary>
		private const string Key = @"SOFTWARE\Velrevel\CompoundDatabase\SelectAnalysisPage";

		private WizardData.WizardData data = null;

		private CMDB.Controls.ListStateManager listManager;
		#endregion

		#region Constructor

		public SelectAnalysisPage ( WizardData.WizardData wizardData )
		{
			this.Data = wizardData;

			this.InitializeComponent();

			this.AnalysisList.DataContext = GlobalDatabase.AggregateAnalysis;
			this.AnalysisFilter.SetDataset( GlobalDatabase.AggregateAnalysis );

			// Built after InitializeComponent, because AnalysisList exists only once the XAML has
			// loaded.
			this.listManager = new CMDB.Controls.ListStateManager( "AnalysisList", SelectAnalysisPage.Key, this.AnalysisList );
			listManager.CreateContextMenu<SelectAnalysisPage>( this );

			this.AnalysisFilter.basicLabel.Content = "Analysis:";

			if ( this.Data != null )
			{
				int analysisID = ( this.Data as WizardData.UpdateRTWizard ).AnalysisID;
				if ( analysisID > 0 )
				{
					// Rows is keyed by analysis ID, so the saved analysis is found wherever it is
					// listed; zero or less leaves the list unselected.
					this.AnalysisList.SelectedItem = ( ( AggregateDataset )GlobalDatabase.AggregateAnalysis ).Rows[analysisID];
				}
			}

			// Both handlers are attached only after the saved selection has been restored, so that
			// restore does not run AnalysisList_SelectionChanged.
			AggregateDataset tempData = GlobalDatabase.AggregateAnalysis;

			( tempData ).CollectionChanged +=
				new System.Collections.Specialized.NotifyCollectionChangedEventHandler( AggregateAnalysis_CollectionChanged );

			this.AnalysisList.SelectionChanged +=
				new SelectionChangedEventHandler( AnalysisList_SelectionChanged );
		}

		#endregion

		#region Properties

		public WizardData.WizardData Data
		{
			get
			{
				return this.data;
			}
			set
			{
				this.data = value;
			}
		}


		public string PageTitle
		{
			get
			{
				return ResourceClassLibrary.ResourceMgr.GetString( "RTUpdateSelectAnalysis_WhereWeAre" );
			}
		}


		public string PageInstruction
		{
			get
			{
				return ResourceClassLibrary.ResourceMgr.GetString( "RTUpdateSelectAnalysis_Instructions" );
			}
		}


		public string PageHelpTopic
		{
			get
			{
				return "Choosing_an_analysis.htm";
			}
		}


		public UIElement PageUI
		{
			get
			{
				// A WPF element can have only one logical parent, so the content is detached from
				// this Page before the wizard host places it in its own container.
				this.RemoveLogicalChild( this.selectAnalysisPage );

				return this.selectAnalysisPage;
			}
		}


		public bool EnableBackButton
		{
			get
			{
				return true;
			}
		}


		public string ForwardButtonText
		{
			get
			{
				return ResourceClassLibrary.ResourceMgr.GetString( "StringCMDBPage_NextText" );
			}
		}


		public bool EnableForwardButton
		{
			get
			{
				// SelectedIndex is -1 when nothing is selected, so Next stays disabled until a row
				// is chosen.
				return this.AnalysisList.SelectedIndex > -1 ? true : false;
			}
		}


		public WizardFramework.IWizardPage ForwardPage()
		{
			// Passing the same Data object carries the chosen AnalysisID into the next page.
			return new SelectActionPage( this.Data );
		}


		public string CancelButtonText
		{
			get
			{
				return ResourceClassLibrary.ResourceMgr.GetString( "StringCMDBPage_CancelText" ); ;
			}
		}


		public event UpdateButtonsEventHandler UpdateButtonsDelegate;
		#endregion

		#region Methods

		/// <summary>
		/// Event handler fires when the page has been loaded
		/// </summary>
		protected void OnLoaded ( object sender, RoutedEventArgs args )
		{
			// The list type is a static setting shared across lists, so it is set to the analysis
			// type before the view is refreshed.
			CMDB.Resources.ListViewResources.Type = CMDB.Resources.ListViewResources.ListType.LT_ANALYSIS;

			ICollectionView view = CollectionViewSource.GetDefaultView( this.AnalysisList.ItemsSource );
			//A refresh is actually required to get the grids to set off 
			view.Refresh();
		}


		private void AnalysisList_SelectionChanged ( object sender, SelectionChangedEventArgs e )
		{
			#region RemovedItems

			foreach ( object item in e.RemovedItems )
			{
				// IndexOf returns -1 for an item no longer in the list, and such items are
				// skipped.
				int index = this.AnalysisList.Items.IndexOf( item );

				if ( index >= 0 )
				{
					// ContainerFromIndex returns null for a row whose container has not been
					// generated, for example one scrolled out of view under virtualization, so no
					// Expander is touched for that row.
					ListViewItem listitem = this.AnalysisList.ItemContainerGenerator.ContainerFromIndex( index ) as ListViewItem;

					if ( listitem != null )
					{
						List<DependencyObject> controls = this.FindAllInVisualTree<Expander>( listitem );
						foreach ( DependencyObject control in controls )
						{
							Expander temp = control as Expander;
							if ( temp != null )
							{
								if ( temp.IsExpanded == true )
								{
									temp.IsExpanded = false;
								}
							}
						}
					}
				}
			}

			#endregion

			// Expanders are opened only when exactly one row is selected; with two or more rows
			// selected, none are expanded.
			if ( this.AnalysisList.SelectedItems.Count == 1 )
			{
				ListViewItem item = this.AnalysisList.ItemContainerGenerator.ContainerFromIndex( this.AnalysisList.SelectedIndex ) as ListViewItem;

				if ( item != null )
				{
					List<DependencyObject> controls = this.FindAllInVisualTree<Expander>( item );
					foreach ( DependencyObject control in controls )
					{
						Expander temp = control as Expander;
						if ( temp != null )
						{
							if ( temp.IsExpanded == false )
							{
								temp.IsExpanded = true;
							}
						}
					}
				}
			}
		}


		/// <summary>
		/// Helper Function Finds controls starting from a parent control
		/// </summary>
		/// <param name="item">Object to start search from</param>
		/// <returns>List of controls found</returns>
		private List<DependencyObject> FindAllInVisualTree<T> ( DependencyObject item ) where T : DependencyObject
		{
			List<DependencyObject> controls = new List<DependencyObject>();

			// The search is depth-first, and once a child matches T it is added without searching
			// its own subtree. For ListViewItem > Border > Expander > Expander, only the outer
			// Expander is returned.
			for ( int i = 0; i < VisualTreeHelper.GetChildrenCount( item ); ++i )
			{
				DependencyObject child = VisualTreeHelper.GetChild( item, i );

				if ( ( child != null ) && ( child is T ) )
				{
					controls.Add( child );
				}
				else
				{
					//Recursive call
					List<DependencyObject> collection = FindAllInVisualTree<T>( child );
					if ( collection.Count > 0 )
					{
						controls.AddRange( collection );
					}
				}
			}
			return controls;
		}


		private void AggregateAnalysis_CollectionChanged ( object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e )
		{
			StyleSelector styleSelector = this.AnalysisList.ItemContainerStyleSelector;
			// Assigning the same selector again raises no change. Clearing it first forces the
			// ListView to choose container styles again for every row after the dataset changes.
			this.AnalysisList.ItemContainerStyleSelector = null;
			this.AnalysisList.ItemContainerStyleSelector = styleSelector;
		}


		private void SelectionChanged ( object sender, SelectionChangedEventArgs e )
		{
			if ( this.UpdateButtonsDelegate != null )
			{
				this.UpdateButtonsDelegate( this );
			}

			// The ID is written only when a row is actually selected, so clearing the selection
			// leaves the previously stored AnalysisID in place.
			if ( this.AnalysisList.SelectedIndex >= 0 && this.AnalysisList.SelectedItem != null && this.Data != null)
			{
				( this.Data as WizardData.UpdateRTWizard ).AnalysisID =
					( this.AnalysisList.SelectedItem as AnalysisAggregateDataRow ).AnalysisID;
			}
		}

		#endregion

		#region IWizardPage Interface Members

		void IWizardPreNavigate.PreNavigate()
		{
			//This call is required to make sure the any filtering is done
			( ( AggregateDataset )GlobalDatabase.AggregateAnalysis ).ClearFilters();

			//save the state before we navigate away
			this.listManager.SaveState();
		}
		#endregion
	}
}
