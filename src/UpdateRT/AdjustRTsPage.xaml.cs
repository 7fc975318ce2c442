/*
 * A wizard page where the user types new retention times for a list of compounds, picks an update
 * mode from a menu (edit only, linear interpolation, or point interpolation over all or the last
 * point), and then moves on. The constructor builds the contexts through RTUpdater and copies them
 * into the observable `edits` collection bound to the list. OnLoaded moves them back into the
 * wizard's CompoundRTs and subscribes to their RTUpdated events. ctx_RTUpdated and the validation
 * rules hooked in LayoutUpdated then refresh the wizard buttons. CanGoForward rebuilds the list,
 * carries the typed values across by compound name, and applies the chosen interpolation,
 * restoring the previous list if the user declines.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Markup;
using WizardData;
using CMDB.Controls;
using CMDB.WizardFramework;
using MassSpectrometerClassLibrary;

namespace CMDB.UpdateRT
{
	public partial class AdjustRTsPage : Page, IWizardPage, IWizardPageUpdateButtons, IWizardPreNavigate, INotifyPropertyChanged, IWizardPageMenu, IWizardPageGoForwardProcess, IWizardPageGoBackProcess, IWizardPageShortcutKeys
	{
		/// <summary>
		/// Sets Data first, because everything below reads the wizard object through it. The shared
		/// static list type is set before InitializeComponent, so it is already in place while the
		/// XAML loads.
		/// </summary>
		public AdjustRTsPage(WizardData.WizardData wizardData)
		{
			Data = wizardData;

			CMDB.Resources.ListViewResources.Type = CMDB.Resources.ListViewResources.ListType.LT_RETENTION_TIMES;

			InitializeComponent();

			// Points every menu item, down to the third level, at this page as CommandTarget, so
			// routed commands raised from the menu reach the command bindings this page supplies.
			foreach (Control ctrl in (Control[])Resources["MenuItems"])
			{
				if (ctrl is MenuItem)
				{
					(ctrl as MenuItem).CommandTarget = this;
					foreach (Control doctrl2 in (ctrl as MenuItem).Items)
					{
						if (doctrl2 is MenuItem)
						{
							(doctrl2 as MenuItem).CommandTarget = this;

							foreach (Control doctrl3 in (doctrl2 as MenuItem).Items)
							{
								(doctrl3 as MenuItem).CommandTarget = this;
							}
						}
					}
				}
			}

			(Data as WizardData.UpdateRTWizard).CompoundRTs.Clear();

			// Stays null when the instrument type is unknown or the raw file fails to load, and
			// that null is passed on to GenerateRTUpdatesList.
			List<string> compounds = null;

			if (MSGlobals.CurrentInstrument.InstrumentType != InstrumentType.IT_UNKNOWN)
			{
				UtilityClassLibrary.RawFileAccessor raw = new UtilityClassLibrary.RawFileAccessor();
				if (raw.LoadFile((data as WizardData.UpdateRTWizard).RawFile))
				{
					compounds = raw.GetCompounds(true);
				}
			}
			RTUpdater.GenerateRTUpdatesList((data as WizardData.UpdateRTWizard), compounds);

			// The ListView shows `edits`, not CompoundRTs; OnLoaded later clears CompoundRTs and
			// refills it from these same context objects.
			foreach (UpdateRTWizard.CompoundRTContext ctx in (Data as WizardData.UpdateRTWizard).CompoundRTs)
			{
				edits.Add(ctx);
			}

			listManager = new CMDB.Controls.ListStateManager("RTUpdates", PageRegistryKey, compoundsList);

			// Column headers are buttons, so their clicks bubble up to the ListView as
			// Button.ClickEvent, and OnHeaderClicked turns them into sorting.
			compoundsList.AddHandler(Button.ClickEvent, new RoutedEventHandler(OnHeaderClicked));

			// PreviewKeyDown runs before the ListView handles Tab and the arrow keys, which lets
			// the page take over row navigation.
			compoundsList.PreviewKeyDown += new KeyEventHandler(compoundsList_PreviewKeyDown);
			compoundsList.LayoutUpdated += new EventHandler(compoundsList_LayoutUpdated);

			compoundsList.DataContext = edits;

			// Passing true syncs the menu checkmarks from the stored Type without writing anything
			// back to the registry.
			SetMenuState(true, null);
		}

		#region INotifyPropertyChanged Members
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Runs UpdateButtonsDelegate before raising PropertyChanged, so every property
		/// notification also makes the wizard re-query button states such as EnableForwardButton.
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
		#endregion INotifyPropertyChanged Members

#region IWizardPage Members
		public WizardData.WizardData Data
		{
			get { return data; }
			set { data = value; }
		}

		public string PageTitle
		{
			get { return ResourceClassLibrary.ResourceMgr.GetString("EditRT_WhereAreWe"); }
		}

		public string PageInstruction
		{
			get { return ResourceClassLibrary.ResourceMgr.GetString("EditRT_Instructions"); }
		}

		public string PageHelpTopic
		{
			get { return "Editing_retention_times.htm"; }
		}

		/// <summary>
		/// Each get detaches the grid from this page's logical tree, so the wizard host can parent
		/// the grid in its own layout.
		/// </summary>
		public UIElement PageUI
		{
			get
			{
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

		/// <summary>
		/// True only when every cached row passes validation and at least one context has both
		/// OldRT and NewRT parsing as floats with different values. For example, OldRT "5.2" with
		/// NewRT "5.2" does not count, NewRT "5.5" enables the button, and an empty NewRT fails
		/// TryParse and is ignored.
		/// </summary>
		public bool EnableForwardButton
		{
			get
			{
				bool enabled = ValidateAllTextboxControls();

				if (enabled)
				{
					enabled = false;

					foreach (UpdateRTWizard.CompoundRTContext ctx in (Data as WizardData.UpdateRTWizard).CompoundRTs)
					{
						float fCurr, fNew;

						bool conversionOK = float.TryParse(ctx.OldRT, out fCurr);

						if (conversionOK)
						{
							conversionOK = float.TryParse(ctx.NewRT, out fNew);

							if (conversionOK)
							{
								if (fCurr != fNew)
								{
									enabled = true;
									break;
								}
							}
						}
					}
				}

				return enabled;
			}
		}

		/// <summary>
		/// Takes the first TextBox in each cached row and the first validation rule on its Text
		/// binding, and fails as soon as a MinMaxRule reports a non-valid Result. Rows without a
		/// TextBox, binding or MinMaxRule are skipped, and an empty cache yields true.
		/// </summary>
		private bool ValidateAllTextboxControls()
		{
			bool bIsValid = true;

			// The containers that LayoutUpdated cached are checked; the list does not virtualise,
			// so every row has one, including those scrolled out of view.
			foreach (ListViewItem item in visibleTextBoxes)
			{
				List<DependencyObject> cols = FindAllInVisualTree<TextBox>(item);
				if (cols.Count > 0)
				{
					TextBox box = cols[0] as TextBox;

					BindingExpression be = box.GetBindingExpression(TextBox.TextProperty);

					if (be != null && be.ParentBinding.ValidationRules.Count > 0)
					{
						MinMaxRule rule = be.ParentBinding.ValidationRules[0] as MinMaxRule;
						{
							if (rule != null && rule.Result != System.Windows.Controls.ValidationResult.ValidResult)
							{
								bIsValid = false;
								break;
							}
						}
					}
				}
			}

			return bIsValid;
		}

		/// <summary>
		/// The next page receives the same wizard object, including CompoundRTs as CanGoForward
		/// left them.
		/// </summary>
		public IWizardPage ForwardPage()
		{
			return new RTUpdateDetailsPage(Data);
		}

		/// <summary>
		/// The snapshot is a new list holding the same context objects. Assigning it back to
		/// CompoundRTs undoes any regeneration below, but not edits made to the shared contexts
		/// themselves.
		/// </summary>
		public bool CanGoForward()
		{
			// Save off the contexts. To determine if the user wants to
			// cancel based on possible < 0 values.
			List<UpdateRTWizard.CompoundRTContext> saveContexts = 
				new List<UpdateRTWizard.CompoundRTContext>();

			foreach (UpdateRTWizard.CompoundRTContext ctx in (Data as WizardData.UpdateRTWizard).CompoundRTs)
			{
				saveContexts.Add(ctx);
			}

			bool goForward = true;
			// Linear interpolation needs changedContexts to hold at least two entries, that is, at
			// least two compounds whose DeltaT parsed to a non-zero value.
			if ((Data as WizardData.UpdateRTWizard).Type == WizardData.UpdateRTWizard.UpdateType.UT_INTERP_LINEAR)
			{
				float mx = 0, c = 0;

				if (changedContexts.Count > 1)
				{
					// Save the edited contexts, these will be used for information
					// about starting Rts and NewRTs. Created to allow for different
					// interpolations on-the-fly without having to edit them again.
					List<UpdateRTWizard.CompoundRTContext> edited = (Data as WizardData.UpdateRTWizard).CompoundRTs;

					(Data as WizardData.UpdateRTWizard).CompoundRTs = new List<UpdateRTWizard.CompoundRTContext>();
					// Builds a fresh, unfiltered list and copies each typed NewRT onto it by
					// trimmed, case-insensitive name. When several edited contexts share a name,
					// the last match wins, and unmatched compounds keep whatever the generator
					// set.
					RTUpdater.GenerateRTUpdatesList((Data as WizardData.UpdateRTWizard), null);

					foreach (UpdateRTWizard.CompoundRTContext ctx in (Data as WizardData.UpdateRTWizard).CompoundRTs)
					{
						// Find the old context (in edits) that matches this one.
						foreach (UpdateRTWizard.CompoundRTContext ctxOld in edited)
						{
							if (ctx.CompoundName.Trim().ToLower().Equals(ctxOld.CompoundName.Trim().ToLower()))
							{
								ctx.NewRT = ctxOld.NewRT;
							}
						}
					}

					// The fit yields a slope mx and an intercept c. Only a positive mx is applied;
					// for example, mx of 0 or -0.5 sends the user back with the original list
					// restored.
					RTUpdater.CalculateRegressionLine(Data as WizardData.UpdateRTWizard,
						out mx, out c);

					if (mx > 0)
					{
						RTUpdater.ApplyMXPlusC(Data as WizardData.UpdateRTWizard, mx, c);
					}
					else
					{
						// Refusing restores the snapshot, so the list the page shows is back in
						// CompoundRTs.
						goForward = false;
						(Data as WizardData.UpdateRTWizard).CompoundRTs = saveContexts;

						MessageWindow.ShowError(MessageWindow.MWType.MT_OK, "Invalid Interpolation",
							"Cannot use linear interpolation to reverse the order of compounds.");
					}
				}
				else
				{
					// Reached when changedContexts has zero or one entry; the snapshot is restored
					// and the user stays on the page.
					goForward = false;
					(Data as WizardData.UpdateRTWizard).CompoundRTs = saveContexts;

					MessageWindow.ShowError(MessageWindow.MWType.MT_OK, "Invalid Interpolation",
						"Must have more than one retention time modification to peform an interpolation.");
				}
			}
			else if (((Data as WizardData.UpdateRTWizard).Type == WizardData.UpdateRTWizard.UpdateType.UT_INTERP_POINT_ALL) ||
					 ((Data as WizardData.UpdateRTWizard).Type == WizardData.UpdateRTWizard.UpdateType.UT_INTERP_POINT_LAST))
			{
				// Save the edited contexts, these will be used for information
				// about starting Rts and NewRTs. Created to allow for different
				// interpolations on-the-fly without having to edit them again.
				List<UpdateRTWizard.CompoundRTContext> edited = (Data as WizardData.UpdateRTWizard).CompoundRTs;

				(Data as WizardData.UpdateRTWizard).CompoundRTs = new List<UpdateRTWizard.CompoundRTContext>();
				// Point interpolation uses the same regeneration and name matching but has no
				// slope check. Edit-only mode skips both branches and keeps the list exactly as
				// edited.
				RTUpdater.GenerateRTUpdatesList((Data as WizardData.UpdateRTWizard), null);

				foreach (UpdateRTWizard.CompoundRTContext ctx in (Data as WizardData.UpdateRTWizard).CompoundRTs)
				{
					// Find the old context (in edits) that matches this one.
					foreach (UpdateRTWizard.CompoundRTContext ctxOld in edited)
					{
						if (ctx.CompoundName.Trim().ToLower().Equals(ctxOld.CompoundName.Trim().ToLower()))
						{
							ctx.NewRT = ctxOld.NewRT;
						}
					}
				}

				RTUpdater.CalculatePointInterpolation(Data as WizardData.UpdateRTWizard);
			}

			// Only the first parseable NewRT at or below zero triggers the warning, so the user is
			// asked at most once. OK lets navigation go ahead; any other answer restores the
			// snapshot and blocks it. Unparseable values are skipped.
			if(goForward)
			{
				foreach (UpdateRTWizard.CompoundRTContext ctx in (Data as WizardData.UpdateRTWizard).CompoundRTs)
				{
					float fNewRT;
					bool conversionOK = float.TryParse(ctx.NewRT, out fNewRT);

					if (conversionOK)
					{
						if (fNewRT <= 0)
						{
							MessageWindow.MWResult result = MessageWindow.ShowWarning(MessageWindow.MWType.MT_OKCANCEL, "Invalid Retention Time",
								"One or more of the new retention times will be\nless than or equal to zero.\nDo you want to continue?");

							if (result == MessageWindow.MWResult.MW_OK)
							{
								// Let the user go forward.
								break;
							}
							else
							{
								(Data as WizardData.UpdateRTWizard).CompoundRTs = saveContexts;

								goForward = false;
								break;
							}
						}
					}
				}
			}

			return goForward;
		}
		#endregion IWizardPage Members

		#region IWizardPageUpdateButtons Members
		public event UpdateButtonsEventHandler UpdateButtonsDelegate;

		public string CancelButtonText
		{
			get { return ResourceClassLibrary.ResourceMgr.GetString("StringCMDBPage_CancelText"); }
		}
		#endregion IWizardPageUpdateButtons Members

		#region IWizardPageMenu Members
		/// <summary>
		/// Returns the same resource array the constructor walked to set CommandTarget.
		/// </summary>
		object IWizardPageMenu.MenuItems
		{
			get   // Use the menu defined in the XAML file
			{
				return Resources["MenuItems"];
			}
		}

		/// <summary>
		/// Builds a new collection on each get. All five commands share one CanExecute and one
		/// Executed handler, which tells them apart by the command's Text.
		/// </summary>
		public CommandBindingCollection KeyBindings
		{
			get
			{
				return new CommandBindingCollection
					{
						new CommandBinding(
							RTUpdateCommandEdit,
							RTUpdateCommandExecuted,
							RTUpdateCommandCanExecute),

						new CommandBinding(
							RTUpdateCommandLinear,
							RTUpdateCommandExecuted,
							RTUpdateCommandCanExecute),

						new CommandBinding(
							RTUpdateCommandPoint,
							RTUpdateCommandExecuted,
							RTUpdateCommandCanExecute),

						new CommandBinding(
							RTUpdateCommandPointFull,
							RTUpdateCommandExecuted,
							RTUpdateCommandCanExecute),

						new CommandBinding(
							RTUpdateCommandPointLast,
							RTUpdateCommandExecuted,
							RTUpdateCommandCanExecute),
					};
			}
		}
		#endregion IWizardPageMenu Members

		#region IWizardPreNavigation Members
		/// <summary>
		/// Clears filters on the global AggregateCompounds collection before the wizard navigates
		/// away.
		/// </summary>
		public void PreNavigate()
		{
			GlobalDatabase.AggregateCompounds.ClearFilters();
		}
		#endregion IWizardPreNavigation Members

		/// <summary>
		/// Refreshes the wizard buttons in the same way as NotifyPropertyChanged, but without
		/// raising PropertyChanged.
		/// </summary>
		void DropUpdate()
		{
			if (UpdateButtonsDelegate != null)
			{
				UpdateButtonsDelegate(this);
			}
		}

		/// <summary>
		/// Any context with a non-empty NewRT counts as input and triggers a Yes/No warning; No
		/// keeps the user on the page. A result other than Yes or No leaves goBack true.
		/// </summary>
		public bool CanGoBack()
		{
			bool goBack = true;	

			// If the user has input any valid data we should warn them.
			bool validInput = false;
			foreach (UpdateRTWizard.CompoundRTContext ctx in (Data as WizardData.UpdateRTWizard).CompoundRTs)
			{
				if (ctx.NewRT != null && ctx.NewRT.Length > 0)
				{
					validInput = true;
					break;
				}
			}

			if (validInput)
			{
				string strWarning = ResourceClassLibrary.ResourceMgr.GetString("WarningMessage_LoseChanges");
				string strCaption = ResourceClassLibrary.ResourceMgr.GetString("WarningCaption_LoseChanges");

				MessageWindow.MWResult result = MessageWindow.ShowWarning(MessageWindow.MWType.MT_YESNO, strCaption, strWarning);

				switch (result)
				{
					case MessageWindow.MWResult.MW_YES:
					{
						goBack = true;
						break;
					}

					case MessageWindow.MWResult.MW_NO:
					{
						goBack = false;
						break;
					}
				}
			}

			return goBack;
		}

//=====================================================
//
//   BEGIN CODE IMPLEMENTATION
//
//=====================================================
		private const string PageRegistryKey =
			"SOFTWARE\\Velrevel\\CompoundDatabase\\AdjustRTsPage";

		/// <summary>
		/// Backing field for Data; the constructor reads it both directly and through the property.
		/// </summary>
		private WizardData.WizardData data;

		/// <summary>
		/// Kept so OnUnloaded removes the handler OnLoaded attached; it is null between an unload
		/// and the next load.
		/// </summary>
		private UpdateRTWizard.CompoundRTContext.RTChanged rtChangedEvent;

		private CMDB.Controls.ListStateManager listManager;

		/// <summary>
		/// Bound to compoundsList as its DataContext, and the source OnLoaded uses to rebuild
		/// CompoundRTs.
		/// </summary>
		ObservableCollection<UpdateRTWizard.CompoundRTContext> edits =
			new ObservableCollection<UpdateRTWizard.CompoundRTContext>();
		/// <summary>
		/// Row containers rebuilt on every layout pass, in CompoundRTs order rather than display
		/// order; keyboard navigation gets the displayed position from the generator instead.
		/// </summary>
		private List<ListViewItem> visibleTextBoxes = new List<ListViewItem>();

		/// <summary>
		/// Contexts whose DeltaT is currently non-zero, kept by ctx_RTUpdated; its count gates
		/// linear interpolation.
		/// </summary>
		private List<UpdateRTWizard.CompoundRTContext> changedContexts =
			new List<UpdateRTWizard.CompoundRTContext>();

		/// <summary>
		/// Clearing CompoundRTs first means repeated loads do not duplicate entries. Each context
		/// is subscribed as it goes back in.
		/// </summary>
		protected void OnLoaded(object sender, RoutedEventArgs args)
		{
			(Data as WizardData.UpdateRTWizard).CompoundRTs.Clear();
			rtChangedEvent = new UpdateRTWizard.CompoundRTContext.RTChanged(ctx_RTUpdated);

			foreach (UpdateRTWizard.CompoundRTContext ctx in edits)
			{
				ctx.RTUpdated += rtChangedEvent;
				(Data as WizardData.UpdateRTWizard).CompoundRTs.Add(ctx);
			}

			ICollectionView view = CollectionViewSource.GetDefaultView(compoundsList.ItemsSource);

			// The initial sort on OldRT matters for header clicks: OnHeaderClicked reads
			// SortDescriptions[0], so clicking a column bound to OldRT first gives a descending
			// sort.
			SortDescription sortDesc = new SortDescription("OldRT", ListSortDirection.Ascending);

			view.SortDescriptions.Add(sortDesc);
			view.Refresh();

			compoundsList.Focus();
		}

		/// <summary>
		/// Detaches the stored handler from every context currently in CompoundRTs, then drops the
		/// delegate.
		/// </summary>
		protected void OnUnloaded(object sender, RoutedEventArgs args)
		{
			foreach (UpdateRTWizard.CompoundRTContext ctx in (Data as WizardData.UpdateRTWizard).CompoundRTs)
			{
				ctx.RTUpdated -= rtChangedEvent;
			}

			rtChangedEvent = null;
		}

		/// <summary>
		/// Tab and Down move focus to the next row's NewRT box; Up and Shift+Tab move back. The
		/// target index comes from the generator, so it follows the current sort; for example, a
		/// focused row at index 3 goes to 2 on Shift+Tab. Nothing moves past the first or last row.
		/// Only Shift on its own counts as reversing, so Ctrl+Shift+Tab moves forward.
		/// </summary>
		void compoundsList_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Up)
			{
				// Going Up = ShiftTab
				int direction = 1;

				if (e.Key == Key.Up || (e.Key == Key.Tab && Keyboard.Modifiers == ModifierKeys.Shift))
				{
					direction = -1;
				}

				for (int i = 0; i < visibleTextBoxes.Count; i++)
				{
					ListViewItem item = visibleTextBoxes[i];

					List<DependencyObject> cols = FindAllInVisualTree<TextBox>(item);
					if (cols.Count > 0)
					{
						TextBox box = cols[0] as TextBox;

						if (box.IsFocused)
						{
							int index = compoundsList.ItemContainerGenerator.IndexFromContainer(item);
							int newSel = index + direction;

							if (newSel >= 0 && newSel < compoundsList.Items.Count)
							{
								ListViewItem newItem = compoundsList.ItemContainerGenerator.ContainerFromIndex(newSel) as ListViewItem;
								if (newItem != null)
								{
									cols = FindAllInVisualTree<TextBox>(newItem);
									if (cols.Count > 0)
									{
										TextBox newFocus = cols[0] as TextBox;

										newFocus.Focus();
										break;
									}
								}
							}
						}
					}
				}

				// They hit and arrow key, go away, we don't
				// want the arrows to do anything.
				e.Handled = true;
			}
		}

		/// <summary>
		/// Runs after every layout pass. Rows without a generated container are skipped.
		/// </summary>
		void compoundsList_LayoutUpdated(object sender, EventArgs e)
		{
			// Cache the list of all items that are displayed.
			// Make it easier later when we want to focus a compound.
			visibleTextBoxes.Clear();
			foreach (UpdateRTWizard.CompoundRTContext ctx in (Data as WizardData.UpdateRTWizard).CompoundRTs)
			{
				int index = compoundsList.Items.IndexOf(ctx);
				if (index >= 0)
				{
					ListViewItem item = compoundsList.ItemContainerGenerator.ContainerFromIndex(index) as ListViewItem;
					if (item != null)
					{
						visibleTextBoxes.Add(item);

						// We are looking for the NewRT item here.
						List<DependencyObject> cols = FindAllInVisualTree<TextBox>(item);
						if (cols.Count > 0)
						{
							TextBox box = cols[0] as TextBox;

							BindingExpression be = box.GetBindingExpression(TextBox.TextProperty);

							if (be != null && be.ParentBinding.ValidationRules.Count > 0)
							{
								MinMaxRule rule = be.ParentBinding.ValidationRules[0] as MinMaxRule;
								{
									if (rule != null)
									{
										// Removing before adding keeps exactly one UpdatePage
										// subscription per rule across repeated layout passes,
										// since delegates with the same target and method compare
										// equal.
										rule.DependenciesUpdater -=
											new CMDB.Controls.DependentRule.UpdateDependenciesHandler(UpdatePage);
										rule.DependenciesUpdater +=
											new CMDB.Controls.DependentRule.UpdateDependenciesHandler(UpdatePage);

										rule.TooltipMessage =
											ResourceClassLibrary.ResourceMgr.GetString("AdjustRT_NonNegativeRT");
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// A dependent validation rule changed, so the buttons are refreshed through
		/// NotifyPropertyChanged.
		/// </summary>
		private void UpdatePage(CMDB.Controls.DependentRule callingRule, UIElement source)
		{
			NotifyPropertyChanged("RTUpdated");
		}

		/// <summary>
		/// Depth-first search of the visual tree that stops descending at each match, so a T nested
		/// inside another T is not returned. Results come back in tree order, which is why callers
		/// treat cols[0] as a row's first TextBox. A container whose template is not yet applied
		/// yields an empty list.
		/// </summary>
		private List<DependencyObject> FindAllInVisualTree<T>(DependencyObject item)
			where T : DependencyObject
		{
			List<DependencyObject> resList = new List<DependencyObject>();

			int childrenCount = VisualTreeHelper.GetChildrenCount(item);
			for (int i = 0; i < childrenCount; ++i)
			{
				DependencyObject child = VisualTreeHelper.GetChild(item, i);
				if (child != null && child is T)
				{
					resList.Add(child);
				}
				else
				{
					List<DependencyObject> list = FindAllInVisualTree<T>(child);

					if (list.Count > 0)
					{
						resList.AddRange(list);
					}
				}
			}

			return resList;
		}

		
		/////////////////////////////////////////////////////
		//
		//   Update
		//
		/////////////////////////////////////////////////////
		void ctx_RTUpdated(UpdateRTWizard.CompoundRTContext ctx)
		{
			try
			{
				// A blank or non-numeric DeltaT throws FormatException. When that happens the
				// context no longer counts as changed, and the buttons are still refreshed.
				float fDiff = float.Parse(ctx.DeltaT);
				if (fDiff != 0)
				{
					if(!changedContexts.Contains(ctx))
					{
						changedContexts.Add(ctx);
					}
				}
				else
				{
					if(changedContexts.Contains(ctx))
					{
						changedContexts.Remove(ctx);
					}
				}
			}
			catch (FormatException)
			{
				changedContexts.Remove(ctx);
			}
			
			NotifyPropertyChanged("RTUpdated");
		}

		/////////////////////////////////////////////////////
		//
		//   Sort the list of compounds
		//
		/////////////////////////////////////////////////////
		void OnHeaderClicked(object sender, RoutedEventArgs e)
		{
			GridViewColumnHeader head = e.OriginalSource as GridViewColumnHeader;
			if (head != null && head.Column != null && head.Column.DisplayMemberBinding != null)
			{
				ListView view = e.Source as ListView;
				if (head.Column.DisplayMemberBinding != null)
				{
					// Get the binding path, we will match this to the 
					// data columns in the underlying items of the listbox
					string propName = (head.Column.DisplayMemberBinding as Binding).Path.Path.ToString();

					// Get the collectionvew of the data in the listview
					// Need this for sorting and filtering.
					ICollectionView dataView = CollectionViewSource.GetDefaultView(view.ItemsSource);

					// Set initial sorting direction
					ListSortDirection direction = ListSortDirection.Ascending;

					// If the column is already sorted set the column
					// to the opposite direction of the current direction.
					// Essentially an alternating checkbox.
					if (dataView.SortDescriptions.Count > 0)
					{
						SortDescription lastSort = dataView.SortDescriptions[0];

						if (lastSort.PropertyName.Equals(propName) && lastSort.Direction == ListSortDirection.Ascending)
						{
							direction = ListSortDirection.Descending;
						}
					}

					// Remove the current sorting criteria and
					// add the new criteria. For this project a single
					// sortable column is all that is needed.
					dataView.SortDescriptions.Clear();

					SortDescription sortDesc = new SortDescription(propName, direction);
					dataView.SortDescriptions.Add(sortDesc);
					dataView.Refresh();
				}
			}
		}

		/// <summary>
		/// The first argument is the command's Text, which SetMenuState compares against. Ctrl+E
		/// selects edit-only mode.
		/// </summary>
		private static readonly RoutedUICommand rtUpdateCommandEdit =
			new RoutedUICommand(
				"RTUpdateEdit",
				"RTUpdateEdit",
				typeof(AdjustRTsPage),
				new InputGestureCollection()
					{
						new KeyGesture(Key.E, ModifierKeys.Control)
					});

		private static readonly RoutedUICommand rtUpdateCommandLinear =
			new RoutedUICommand(
				"RTUpdateLinear",
				"RTUpdateLinear",
				typeof(AdjustRTsPage),
				new InputGestureCollection()
					{
						new KeyGesture(Key.I, ModifierKeys.Control)
					});

		/// <summary>
		/// Ctrl+L selects point interpolation, keeping the current full or last sub-choice.
		/// </summary>
		private static readonly RoutedUICommand rtUpdateCommandPoint =
			new RoutedUICommand(
				"RTUpdatePoint",
				"RTUpdatePoint",
				typeof(AdjustRTsPage),
				new InputGestureCollection()
					{
						new KeyGesture(Key.L, ModifierKeys.Control)
					});

		/// <summary>
		/// Ctrl+F selects point interpolation over all points.
		/// </summary>
		private static readonly RoutedUICommand rtUpdateCommandPointFull =
			new RoutedUICommand(
				"RTUpdatePointFull",
				"RTUpdatePointFull",
				typeof(AdjustRTsPage),
				new InputGestureCollection()
					{
						new KeyGesture(Key.F, ModifierKeys.Control)
					});

		/// <summary>
		/// Ctrl+P selects point interpolation from the last point.
		/// </summary>
		private static readonly RoutedUICommand rtUpdateCommandPointLast =
			new RoutedUICommand(
				"RTUpdatePointLast",
				"RTUpdatePointLast",
				typeof(AdjustRTsPage),
				new InputGestureCollection()
					{
						new KeyGesture(Key.P, ModifierKeys.Control)
					});

		public static RoutedUICommand RTUpdateCommandEdit
		{
			get { return rtUpdateCommandEdit; }
		}

		public static RoutedUICommand RTUpdateCommandLinear
		{
			get { return rtUpdateCommandLinear; }
		}

		public static RoutedUICommand RTUpdateCommandPoint
		{
			get { return rtUpdateCommandPoint; }
		}

		public static RoutedUICommand RTUpdateCommandPointFull
		{
			get { return rtUpdateCommandPointFull; }
		}

		public static RoutedUICommand RTUpdateCommandPointLast
		{
			get { return rtUpdateCommandPointLast; }
		}

		/// <summary>
		/// Every mode command is always available on this page.
		/// </summary>
		public void RTUpdateCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		/// <summary>
		/// The command's Text must match one of the strings tested in SetMenuState; any other Text
		/// changes no checkmark and no Type, though the registry write and the refresh still run.
		/// </summary>
		public void RTUpdateCommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			SetMenuState(false, (e.Command as RoutedUICommand).Text);
		}

		/// <summary>
		/// With true, it maps the stored Type onto the checkmarks and skips the registry. Otherwise
		/// it applies the named command, stores the new Type and writes it to the registry. Either
		/// way, the full/last items and the options are enabled only while point interpolation is
		/// checked, and the buttons are refreshed.
		/// </summary>
		private void SetMenuState(bool initialiseFromDataObject, string command)
		{
			if (initialiseFromDataObject)
			{
				switch ((Data as WizardData.UpdateRTWizard).Type)
				{
					case WizardData.UpdateRTWizard.UpdateType.UT_EDIT_ONLY:
						editOnly.IsChecked = true;
						linearInterp.IsChecked = false;
						pointInterp.IsChecked = false;
						break;
					case WizardData.UpdateRTWizard.UpdateType.UT_INTERP_LINEAR:
						editOnly.IsChecked = false;
						linearInterp.IsChecked = true;
						pointInterp.IsChecked = false;
						break;
					case WizardData.UpdateRTWizard.UpdateType.UT_INTERP_POINT_LAST:
						editOnly.IsChecked = false;
						linearInterp.IsChecked = false;
						pointInterp.IsChecked = true;
						pointInterpFull.IsChecked = false;
						pointInterpLast.IsChecked = true;
						break;
					case WizardData.UpdateRTWizard.UpdateType.UT_INTERP_POINT_ALL:
						editOnly.IsChecked = false;
						linearInterp.IsChecked = false;
						pointInterp.IsChecked = true;
						pointInterpFull.IsChecked = true;
						pointInterpLast.IsChecked = false;
						break;
				}
			}
			else if (command == "RTUpdateEdit")
			{
				// The edit and linear branches leave the full/last checkmarks as they are, so the
				// point sub-choice is kept for the next time point mode is chosen.
				linearInterp.IsChecked = false;
				pointInterp.IsChecked = false;
				editOnly.IsChecked = true;
				(Data as WizardData.UpdateRTWizard).Type = WizardData.UpdateRTWizard.UpdateType.UT_EDIT_ONLY;
			}
			else if (command == "RTUpdateLinear")
			{
				editOnly.IsChecked = false;
				pointInterp.IsChecked = false;
				linearInterp.IsChecked = true;
				(Data as WizardData.UpdateRTWizard).Type = WizardData.UpdateRTWizard.UpdateType.UT_INTERP_LINEAR;
			}
			else if (command == "RTUpdatePoint")
			{
				linearInterp.IsChecked = false;
				editOnly.IsChecked = false;
				pointInterp.IsChecked = true;
				// The sub-choice is read back from the checkmark, so choosing point mode returns
				// to whichever of last or full was checked before.
				if (pointInterpLast.IsChecked)
				{
					(Data as WizardData.UpdateRTWizard).Type = WizardData.UpdateRTWizard.UpdateType.UT_INTERP_POINT_LAST;
				}
				else
				{
					(Data as WizardData.UpdateRTWizard).Type = WizardData.UpdateRTWizard.UpdateType.UT_INTERP_POINT_ALL;
				}
			}
			else if (command == "RTUpdatePointLast")
			{
				pointInterpFull.IsChecked = false;
				pointInterpLast.IsChecked = true;
				(Data as WizardData.UpdateRTWizard).Type = WizardData.UpdateRTWizard.UpdateType.UT_INTERP_POINT_LAST;
			}
			else if (command == "RTUpdatePointFull")
			{
				pointInterpLast.IsChecked = false;
				pointInterpFull.IsChecked = true;
				(Data as WizardData.UpdateRTWizard).Type = WizardData.UpdateRTWizard.UpdateType.UT_INTERP_POINT_ALL;
			}

			if (!initialiseFromDataObject)
			{
				(Data as WizardData.UpdateRTWizard).WriteToRegistry();
			}
			pointInterpFull.IsEnabled = (bool)pointInterp.IsChecked;
			pointInterpLast.IsEnabled = (bool)pointInterp.IsChecked;

			pointInterpOptions.IsEnabled = (bool)pointInterp.IsChecked;

			NotifyPropertyChanged("MenuUpdated");
		}
	}
}
