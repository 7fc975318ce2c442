/*
 * Drives a wizard page where the user edits new retention times for compounds, shown next to the
 * old ones. The constructor clears the wizard data's RT list and lookups, regenerates them through
 * RTUpdater and binds the list view to them. After each layout pass, every realised row's
 * MinMaxRule is wired to UpdatePage. An edit then raises UpdateButtonsDelegate and
 * PropertyChanged, and the wizard re-reads EnableForwardButton, which checks the stored rule
 * results and sets RetentionTimesUpdated. CanGoForward asks for confirmation before moving on with
 * times at or below zero, and ForwardPage then continues to IonExportModePage. OnLoaded and
 * OnUnloaded add and remove the RTUpdated handlers, and OnLoaded also sets the default sort by
 * CompoundName.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using CMDB.WizardFramework;
using static WizardData.UpdateRTWizard;
using WizardData;
using CMDB.Resources;
using System.Windows.Shapes;

namespace CMDB.ModifyAnalysis
{
  /// <summary>
  /// Fixed bounds with no state: MinRT is always 0 and MaxRT is always float.MaxValue.
  /// </summary>
  public class RangeValues
  {
    public RangeValues()
    {
    }

    public float MaxRT
    {
      get { return float.MaxValue; }
    }

    public float MinRT
    {
      get { return 0; }
    }
  }

	/// <summary>
	/// Class representing the wizard page which displays the list of compound
  /// retention times and allows editing of the new RTs.
	/// </summary>
  public partial class AdjustRTsPage : Page, IWizardPage, IWizardPageUpdateButtons,
                                         IWizardPreNavigate, INotifyPropertyChanged,
                                          IWizardPageGoForwardProcess
  {
    #region Registry Constants

    private const string PageRegistryKey =
            "SOFTWARE\\Velrevel\\CompoundDatabase\\AdjustRTsPage";

    #endregion

    /// <summary>
    /// Rows whose containers currently exist. LayoutUpdated rebuilds this list; the list does not
    /// virtualise, so it holds every row.
    /// </summary>
    private List<ListViewItem> visibleTextBoxes = new List<ListViewItem>();

    #region IWizardPage Members

    /// <summary>
    /// Every use below casts this with as to ModifyAnalysisWizardData, so the page needs that type;
    /// any other type gives null there.
    /// </summary>
    public WizardData.WizardData Data { get; set; }

    public string PageTitle
    {
      get { return ResourceClassLibrary.ResourceMgr.GetString("AnalysisEditRT_WhereAreWe"); }
    }

    public string PageInstruction
    {
      get { return ResourceClassLibrary.ResourceMgr.GetString("AnalysisEditRT_Instructions"); }
    }

    public string PageHelpTopic
    {
      get { return "Editing_retention_times.htm"; }
    }

    public UIElement PageUI
    {
      get
      {
        // A WPF element can have only one logical parent, so the grid is detached from this page
        // before the wizard host takes it as its own content.
        RemoveLogicalChild(AdjustRTsGrid);
        return AdjustRTsGrid;
      }
    }

    public bool EnableBackButton
    {
      get { return true; }
    }

    public string ForwardButtonText
    {
      get { return "Next"; }
    }

    public bool EnableForwardButton
    {
      // This getter has a side effect. Each time it is read, it recomputes RetentionTimesUpdated
      // as well as returning whether every rule passed.
      get
      {
          // Validity is taken first and is the only thing returned; the RetentionTimesUpdated flag
          // below does not affect whether Next is enabled.
          bool isValid = ValidateAllTextboxControls();
          (Data as ModifyAnalysisWizardData).RetentionTimesUpdated = (Data as ModifyAnalysisWizardData).NewColumn;
          // With a new column the flag is already true. Otherwise one changed row is enough: old
          // "5.2" and new "5.3" sets it, while "5.2" and "5.20" parse equal and do not.
          if (!(Data as ModifyAnalysisWizardData).RetentionTimesUpdated)
          {
              foreach (CompoundRTContext item in (Data as ModifyAnalysisWizardData).CompoundRTs)
              {
                  if (item.NewRT != null && item.NewRT.Length > 0 && item.OldRT != null && item.OldRT.Length > 0)
                  {
                      float oldrt, newrt;
                      try
                      {
                          oldrt = float.Parse(item.OldRT);
                          newrt = float.Parse(item.NewRT);
                          if (oldrt != newrt)
                          {
                              (Data as ModifyAnalysisWizardData).RetentionTimesUpdated = true;
                              break;
                          }
                      }
                      catch (FormatException)
                      {
                          // Rows whose text does not parse as a float are skipped, so they never
                          // mark the times as updated.
                          continue;
                      }
                  }
              }
          }
          return isValid;
      }
    }

    /// <summary>
    /// Checks every row, including those scrolled out of view, and reads the rule's stored Result
    /// instead of re-running validation.
    /// </summary>
    private bool ValidateAllTextboxControls()
    {
        // If no layout pass has run yet the list is empty and the result is true. Only the first
        // TextBox in a row and its first rule are checked, and a row whose first rule is not a
        // MinMaxRule counts as passing.
        bool validationFailed = false;
        foreach (ListViewItem item in visibleTextBoxes)
        {
            List<DependencyObject> L_ColChildren = FindAllInVisualTree<TextBox>(item);
            if (L_ColChildren.Count > 0)
            {
                TextBox textBox = L_ColChildren[0] as TextBox;
                BindingExpression bindingExpression = textBox.GetBindingExpression(TextBox.TextProperty);
                if (bindingExpression != null)
                {
                    if (bindingExpression.ParentBinding.ValidationRules.Count > 0)
                    {
                        CMDB.Controls.MinMaxRule rule = bindingExpression.ParentBinding.ValidationRules[0] as CMDB.Controls.MinMaxRule;
                        if (rule != null)
                        {
                            if (rule.Result != System.Windows.Controls.ValidationResult.ValidResult)
                            {
                                validationFailed = true;
                                break;
                            }
                        }
                    }
                }
            }
        }
        return !validationFailed;
    }

    public IWizardPage ForwardPage()
    {
      return new IonExportModePage(Data);
    }

    /// <summary>
    /// Only the first parsable new time at or below zero triggers a prompt. For new times "3.1",
    /// "0" and "-2", one warning appears, at "0". OK accepts all of them. Cancel, or closing the
    /// window, which leaves the OK/Cancel dialog's Cancel result, assigns the backup list and
    /// blocks navigation.
    /// </summary>
    public bool CanGoForward()
    {
        #region Save RT Changes

            //store the current RT info, in case we need to restore it
            List<CompoundRTContext> backup = new List<CompoundRTContext>();

            foreach (CompoundRTContext item in (Data as ModifyAnalysisWizardData).CompoundRTs)
            {
                backup.Add(item);
            }

            bool allowForwardNavigation = true;

            foreach (CompoundRTContext item in (Data as ModifyAnalysisWizardData).CompoundRTs)
            {
                if (item.NewRT != null && item.NewRT.Length > 0)
                {
                    try
                    {
                        float newrt;
                        newrt = float.Parse(item.NewRT);
                        // Zero is included, so a time of exactly 0 also asks for confirmation.
                        if (newrt <= 0)
                        {
                            MessageWindow.MWResult result = MessageWindow.ShowWarning(
                                                          MessageWindow.MWType.MT_OKCANCEL,
                                                          "Invalid Retention Time",
                                                          "One or more of the new retention times will be\nless than or equal to zero.\nDo you want to continue?");
                            if (result == MessageWindow.MWResult.MW_OK)
                            {
                                break;
                            }
                            (Data as ModifyAnalysisWizardData).CompoundRTs = backup;
                            allowForwardNavigation = false;
                            break;
                        }
                    }
                    catch (FormatException)
                    { }
                }
            }
            return allowForwardNavigation;
        #endregion
    }

    public string CancelButtonText
    {
      get { return ResourceClassLibrary.ResourceMgr.GetString("StringCMDBPage_CancelText"); }
    }

    public event UpdateButtonsEventHandler UpdateButtonsDelegate;

    #endregion

    #region INotifyPropertyChanged Members

    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// The button refresh comes first, so the wizard re-reads EnableForwardButton, and through it
    /// RetentionTimesUpdated, on every change before PropertyChanged listeners run.
    /// </summary>
    private void NotifyPropertyChanged(string info)
    {
      if (UpdateButtonsDelegate != null)
      {
        UpdateButtonsDelegate(this);
      }

      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(info));
      }
    }
    #endregion

		#region Page Interface Methods

		public AdjustRTsPage(WizardData.WizardData wizardData)
		{
      Data = wizardData;
      // This is set before InitializeComponent, so it is already in place while the page's XAML
      // loads.
      ListViewResources.Type = ListViewResources.ListType.LT_RETENTION_TIMES;

      InitializeComponent();
      (Data as ModifyAnalysisWizardData).CompoundRTs.Clear();
      (Data as ModifyAnalysisWizardData).CompoundNameRTUpdateLookup.Clear();
      (Data as ModifyAnalysisWizardData).QuanDetailRTUpdateLookup.Clear();
      // The three collections are cleared first, so the regenerated list and lookups hold only
      // this run's entries.
      CMDB.UpdateRT.RTUpdater.GenerateRTUpdatesList(Data as ModifyAnalysisWizardData);
      compoundsList.DataContext = (Data as ModifyAnalysisWizardData).CompoundRTs;
      // Click is a bubbling routed event, so clicks on the column header buttons inside the list
      // reach OnHeaderClicked.
      compoundsList.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnHeaderClicked));
      // Preview (tunnelling) handling sees the key before the focused TextBox does, which lets Tab
      // and the arrow keys be taken over.
      compoundsList.PreviewKeyDown += new KeyEventHandler(compoundsList_PreviewKeyDown);
      compoundsList.LayoutUpdated += new EventHandler(compoundsList_LayoutUpdated);

		}

      /// <summary>
      /// Tab, Shift+Tab, Up and Down move focus to the New RT box one row up or down. The key is
      /// marked handled only then, so elsewhere it keeps its usual effect.
      /// </summary>
      void compoundsList_PreviewKeyDown(object sender, KeyEventArgs e)
      {
          if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Up)
          {
              int direction = +1;
              // Shift+Tab is recognised only when Shift is the sole modifier held, because the
              // modifiers are compared for equality.
              if (e.Key == Key.Up || (e.Key == Key.Tab && Keyboard.Modifiers == ModifierKeys.Shift))
                  direction = -1;

              for (int i = 0; i < this.visibleTextBoxes.Count; i++)
              {
                  ListViewItem row = visibleTextBoxes[i];
                  List<DependencyObject> L_ColChildren = FindAllInVisualTree<TextBox>(row);
                  if (L_ColChildren.Count > 0)
                  {
                      TextBox textBox = L_ColChildren[0] as TextBox;
                      if (textBox.IsFocused)
                      {
                          // The index is taken from the container, so it follows the sorted
                          // display order. For example, Down in row 4 moves to row 5. At the first
                          // or last row, or when the next row has no container, the key is left
                          // unhandled.
                          int id = compoundsList.ItemContainerGenerator.IndexFromContainer(row);
                          if (id + direction >= 0 && id + direction < compoundsList.Items.Count)
                          {
                              ListViewItem nextRow = compoundsList.ItemContainerGenerator.ContainerFromIndex(id + direction) as ListViewItem;
                              if (nextRow != null)
                              {
                                  List<DependencyObject> T_ColChildren = FindAllInVisualTree<TextBox>(nextRow);
                                  if (T_ColChildren.Count > 0)
                                  {
                                      TextBox nextTextBox = T_ColChildren[0] as TextBox;
                                      nextTextBox.Focus();
                                      e.Handled = true;
                                      break;
                                  }
                              }
                          }
                      }
                  }
              }
          }
      }

      /// <summary>
      /// Runs on every layout pass. It rewires each realised row's rule, removing UpdatePage before
      /// adding it, so each rule holds it once.
      /// </summary>
      void compoundsList_LayoutUpdated(object sender, EventArgs e)
      {
          // The list is rebuilt on each pass, so it matches the containers that currently exist.
          visibleTextBoxes.Clear();
          foreach (CompoundRTContext cmpRT in (Data as ModifyAnalysisWizardData).CompoundRTs)
          {
              // Items reflects the current sort, so this gives the displayed position; -1 means
              // the item is not in the view.
              int rowIndex = compoundsList.Items.IndexOf(cmpRT);
              if (rowIndex >= 0)
              {
                  ListViewItem row = compoundsList.ItemContainerGenerator.ContainerFromIndex(rowIndex) as ListViewItem;
                  if (row != null)
                  {
                      visibleTextBoxes.Add(row);
                      List<DependencyObject> L_ColChildren = FindAllInVisualTree<TextBox>(row);
                      if (L_ColChildren.Count > 0)
                      {
                          TextBox textBox = L_ColChildren[0] as TextBox;
                          BindingExpression bindingExpression = textBox.GetBindingExpression(TextBox.TextProperty);
                          if (bindingExpression != null)
                          {
                              if (bindingExpression.ParentBinding.ValidationRules.Count > 0)
                              {
                                  CMDB.Controls.MinMaxRule rule = bindingExpression.ParentBinding.ValidationRules[0] as CMDB.Controls.MinMaxRule;
                                  if (rule != null)
                                  {
                                      // Removing a handler that is not attached does nothing, so
                                      // remove-then-add leaves exactly one UpdatePage subscription
                                      // on each rule, however many layout passes run.
                                      rule.DependenciesUpdater -= UpdatePage;
                                      rule.DependenciesUpdater += UpdatePage;
                                      // An empty New RT box fails validation, which disables Next
                                      // through ValidateAllTextboxControls.
                                      rule.CanBeEmpty = false;
                                      rule.TooltipMessage = ResourceClassLibrary.ResourceMgr.GetString("AdjustRT_NonNegativeRT");
                                  }
                              }
                          }
                      }
                  }
              }
          }
      }

      private void UpdatePage(CMDB.Controls.DependentRule callingRule, UIElement source)
      {
          NotifyPropertyChanged("RTUpdated");
      }

      /// <summary>
      /// Depth-first search. A child of type T is collected and its own children are not searched;
      /// any other child is searched recursively. Results come in visual-tree order, so index 0 is
      /// the first TextBox in a row, and the list is empty when none is found.
      /// </summary>
      private List<DependencyObject> FindAllInVisualTree<T>(DependencyObject item) where T : DependencyObject
      {
          List<DependencyObject> all = new List<DependencyObject>();

          for (int i = 0; i < VisualTreeHelper.GetChildrenCount(item); ++i)
          {
              DependencyObject childObject = VisualTreeHelper.GetChild(item, i);
              if (childObject != null && childObject is T)
              {
                  all.Add(childObject);
              }
              else
              {
                  List<DependencyObject> ch = FindAllInVisualTree<T>(childObject);
                  if (ch.Count > 0)
                  {
                      all.AddRange(ch);
                  }
              }
          }
          return all;
      }

    /// <summary>
    /// Changes made through a context's RTUpdated event take the same path as rule changes: a
    /// button refresh, then PropertyChanged.
    /// </summary>
    void ctx_RTUpdated(CompoundRTContext ctx)
    {
      NotifyPropertyChanged("RTUpdated");
    }

		/// <summary>
		/// Clicking the column that is first-sorted ascending flips it to descending; any other
		/// click sorts that column ascending. After OnLoaded, one click on CompoundName gives
		/// descending, a second gives ascending, and a click on another column starts ascending.
		/// Headers whose column has no DisplayMemberBinding are ignored.
		/// </summary>
		void OnHeaderClicked(object sender, RoutedEventArgs e)
		{
			GridViewColumnHeader header = e.OriginalSource as GridViewColumnHeader;
		  ListView view = e.Source as ListView;

			if (null != header && null != header.Column && null != header.Column.DisplayMemberBinding)
			{
				// Assume that all columns have bindings and the bindings are "simple", just sorting
				// on the value of a simple property.
				// First, get the name of the property the header is bound to.
				string property = (header.Column.DisplayMemberBinding as System.Windows.Data.Binding).Path.Path.ToString();

				// Next, find out if it's currently being sorted and in which direction it's being sorted.
				// Sort property descriptions are encased in the view we assigned to clients.
        ICollectionView view2 =  CollectionViewSource.GetDefaultView(view.ItemsSource);
        ListSortDirection lsd = ListSortDirection.Ascending;
        if (view2.SortDescriptions.Count > 0)
				{
          SortDescription sd = view2.SortDescriptions[0];
          // Only the first sort description is compared, because the Clear below leaves at most
          // one in place.
          if (sd.PropertyName.Equals(property)
						&&(sd.Direction == ListSortDirection.Ascending))
					{
						lsd = ListSortDirection.Descending;
					}
				}

				// Reset the sort descriptions.
      view2.SortDescriptions.Clear();

				// Finally, and this is a hack because we're not using proper MVVM for this window,
        // add new sort descriptions and refresh the view.
        SortDescription sd2 = new SortDescription(property, lsd);
        view2.SortDescriptions.Add(sd2);
        view2.Refresh();
			}
		}

        /// <summary>
        /// The delegate is kept in a field so OnUnloaded removes the handler that OnLoaded added to
        /// each context.
        /// </summary>
        CompoundRTContext.RTChanged rtChangedEvent = null;
		protected void OnLoaded(object sender, RoutedEventArgs args)
		{
            rtChangedEvent = new CompoundRTContext.RTChanged(ctx_RTUpdated);
            // Handlers go onto the contexts present at load time. A context added to the list
            // later gets none.
            foreach (CompoundRTContext ctx in (Data as ModifyAnalysisWizardData).CompoundRTs)
            {
                ctx.RTUpdated += rtChangedEvent;
            }

            ICollectionView view = CollectionViewSource.GetDefaultView(compoundsList.ItemsSource);
            SortDescription sd = new SortDescription("CompoundName", ListSortDirection.Ascending);
            view.SortDescriptions.Add(sd);
            view.Refresh();
		}

        protected void OnUnloaded(object sender, RoutedEventArgs args)
        {
            foreach (CompoundRTContext ctx in (Data as ModifyAnalysisWizardData).CompoundRTs)
            {
                ctx.RTUpdated -= rtChangedEvent;
            }
            rtChangedEvent = null;
        }

        #endregion

    /// <summary>
    /// Clears the filters on the global aggregate dataset before the wizard moves to another page.
    /// </summary>
    public void PreNavigate()
    {
      ((CompoundDatabaseClassLibrary.Datasets.AggregateDataset)GlobalDatabase.AggregateCompounds).ClearFilters();
    }

    /// <summary>
    /// Refreshes the wizard buttons only, without raising PropertyChanged as NotifyPropertyChanged
    /// does.
    /// </summary>
    private void DropUpdate()
    {
      if (UpdateButtonsDelegate != null)
      {
        UpdateButtonsDelegate(this);
      }
    }

  }
}
