/*
 * Lets the user drag the selected rows of one ListView onto another, or onto the same list, and
 * merges them into the receiving list's items. The constructor hooks preview mouse events and drag
 * events on both lists. A press on an already selected row captures the mouse. A move past the
 * system drag distance then calls DoDragDrop with the live selection, while a translucent snapshot
 * adorner follows the pointer. On drop, LoadData adds the missing items and, in
 * DYNAMIC_SOURCE_ITEMS mode, removes them from the other list. Because selected-row presses are
 * swallowed, click, Ctrl-click and Shift-click selection are rebuilt here using initialPosition,
 * anchorItem and each list's Tag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace CMDB.Controls
{
    public class DragDropHelper 
    {
        /// <summary>
        /// With STATIC_SOURCE_ITEMS, the default when the three-argument constructor is used, the
        /// other list keeps dropped items. With DYNAMIC_SOURCE_ITEMS, LoadData removes them from
        /// it.
        /// </summary>
        public enum MODE
        {
            STATIC_SOURCE_ITEMS,
            DYNAMIC_SOURCE_ITEMS
        }

        /// <summary>
        /// Parameterless callback run after a drop has added items, and after StartDrag removes
        /// items from the target list.
        /// </summary>
        private DropEventHandler dropDelegate;

        /// <summary>
        /// Asked in StartDrag before a drag begins; a false result cancels the drag and its error
        /// message is discarded.
        /// </summary>
        private GlobalItemChooser.CanAddDelegate CanAddDelegate;

        private GlobalItemChooser.MaxSelectedItemsDelegate maxSelectedItems;

        private DragDropAdorner dragDropAdorner = null;
        /// <summary>
        /// Holds the list that received a drop only while ListView_Drop runs; it is reset to null
        /// before that handler returns.
        /// </summary>
        private ListView dragDropTargetList = null;

        /// <summary>
        /// Press point in main-window coordinates; both the drag threshold and the adorner offset
        /// are measured from it.
        /// </summary>
        private Point initialPosition;
        private DragDropHelper.MODE mode;


        private ListView listViewSource = null;
        private ListView listViewTarget = null;

        /// <summary>
        /// End of a Shift range. It is set only by a plain release on a row that was already
        /// selected when pressed, and cleared by any press that does not take the Shift-range path.
        /// </summary>
        private ListViewItem anchorItem = null;


        public event DropEventHandler DropDelegate
        {
            add { dropDelegate += value; }
            remove { dropDelegate -= value; }
        }


        public GlobalItemChooser.CanAddDelegate CanAdd
        {
            set { CanAddDelegate = value; }
            get { return (CanAddDelegate);}
        }



        public GlobalItemChooser.MaxSelectedItemsDelegate MaxSelectedItems
        {
            set { maxSelectedItems = value; }
        }



        /// <summary>
        /// Both lists share every handler, so each can act as drag source and drop target. The main
        /// window also accepts drops.
        /// </summary>
        public DragDropHelper(ListView listViewSource, ListView listViewTarget, DropEventHandler dropDelegate)
		{
			this.listViewSource = listViewSource;
			this.listViewTarget = listViewTarget;

			InitializeListView(listViewSource);
			InitializeListView(listViewTarget);
		
			// A null delegate leaves the callback unset, so drops change the lists without
			// notifying anyone.
			this.dropDelegate += dropDelegate;

			App.Current.MainWindow.AllowDrop = true;
        }

        public DragDropHelper(ListView listViewSource, ListView listViewTarget, DropEventHandler dropDelegate, DragDropHelper.MODE mode)
            :this(listViewSource, listViewTarget, dropDelegate)
        {
            this.mode = mode;
        }



        /// <summary>
        /// Preview events are used so the helper sees presses before the ListView applies its own
        /// selection logic.
        /// </summary>
        private void InitializeListView(ListView listView)
		{
			listView.AllowDrop = true;

            listView.PreviewMouseDown += new MouseButtonEventHandler(ListView_PreviewMouseDown);
            listView.PreviewMouseUp += new MouseButtonEventHandler(ListView_PreviewMouseUp);
            listView.PreviewMouseMove += new MouseEventHandler(ListView_PreviewMouseMove);
            listView.LostMouseCapture += new MouseEventHandler(ListView_LostMouseCapture);

			listView.DragEnter += new DragEventHandler(ListView_DragEnter);
			listView.DragOver += new DragEventHandler(ListView_DragOver);
			listView.Drop += new DragEventHandler(ListView_Drop);
		}




        private void LoadData(IDataObject source, ListView listView)
        {
            IList targetList = null;
            IList sourceList = null;
            // The list that received the drop becomes targetList and the other list becomes
            // sourceList, so one drop path serves both directions.
            if (listView == listViewTarget)
            {
                targetList = listViewTarget.ItemsSource as IList;
                sourceList = listViewSource.ItemsSource as IList;
            }
            else
            {
                targetList = listViewSource.ItemsSource as IList;
                sourceList = listViewTarget.ItemsSource as IList;
            }

            // Data from elsewhere, such as a file, has no items of these lists and adds nothing.
            if (targetList != null && source.GetDataPresent(typeof(ObservableCollection<object>)))
            {
                ObservableCollection<object> items = (ObservableCollection<object>)source.GetData(typeof(ObservableCollection<object>));
                // The dragged collection is the source list's live SelectedItems, which can change
                // while items are removed from the other list. Copying it first keeps the loop
                // stable.
                ObservableCollection<object> tmpItems = new ObservableCollection<object>();
                foreach (object item in items)
                {
                    tmpItems.Add(item);
                }
                foreach (object item in tmpItems)
                {
                    // Items already present are skipped, so dropping a list onto itself or
                    // re-dropping adds no duplicates.
                    if (targetList.Contains(item) == false)
                    {
                        targetList.Add(item);
                    }

                    if (mode == DragDropHelper.MODE.DYNAMIC_SOURCE_ITEMS && sourceList.Contains(item))
                    {
                        sourceList.Remove(item);
                    }
                }


                // Runs after every drop that carried this format, even when every item was already
                // present.
                if (dropDelegate != null)
                {
                    dropDelegate();
                }
            }
        }




		#region Event handling  & initiate drag-drop operation


		private void Window_DragEnter(object sender, DragEventArgs e)
		{
			Point currentPosition = e.GetPosition(App.Current.MainWindow);

			UpdateAdornerLocation(currentPosition);

			e.Effects = DragDropEffects.None;
            e.Handled = true;
		}



		private void Window_DragOver(object sender, DragEventArgs e)
		{
            Point currentPosition = e.GetPosition(App.Current.MainWindow);

            UpdateAdornerLocation(currentPosition);

            e.Effects = DragDropEffects.None;
            e.Handled = true;
		}
        

        /// <summary>
        /// Moves the adorner with the pointer and offers Copy over either list whatever the data,
        /// leaving LoadData to ignore foreign formats.
        /// </summary>
        private void ListView_DragEnter(object sender, DragEventArgs e)
        {
            Point currentPosition = e.GetPosition(App.Current.MainWindow);

            UpdateAdornerLocation(currentPosition);

            e.Effects = DragDropEffects.Copy;
            e.Handled = true;
        }




		private void ListView_DragOver(object sender, DragEventArgs e)
		{
            Point currentPosition = e.GetPosition(App.Current.MainWindow);

            UpdateAdornerLocation(currentPosition);

            e.Effects = DragDropEffects.Copy;
            e.Handled = true;
		}



		/// <summary>
		/// The sender is recorded as dragDropTargetList only for the span of LoadData.
		/// </summary>
		private void ListView_Drop(object sender, DragEventArgs e)
		{
            e.Effects = DragDropEffects.Copy;

            this.dragDropTargetList = sender as ListView;


            LoadData(e.Data, dragDropTargetList);


            this.dragDropTargetList = null;
		}






		/// <summary>
		/// The payload is the live SelectedItems collection, not a copy.
		/// </summary>
		private void StartDrag(ListView listView)
        {

            IList itemList = listView.SelectedItems ;
            if (itemList.Count > 0)
            {
                if (CanAddDelegate != null)
                {
                    string errorMessage = "";
                    bool allowDrag = true;

                    // A refusal returns before any adorner is built, so nothing needs undoing.
                    allowDrag = CanAddDelegate(itemList, out errorMessage);

                    if (!allowDrag)
                    {
                        return;
                    }
                }


                DataObject data = new DataObject();
                data.SetData(typeof(ObservableCollection<object>), itemList);

                InitializeAdorner(listView);

                // DoDragDrop blocks until drop or cancel; ListView_Drop on either list runs inside
                // this call, before the adorner is removed.
                DragDrop.DoDragDrop(listView, data, DragDropEffects.Copy);

                RemoveAdorner(listView);

                // Items are removed from the target list only when the drag began there and
                // dragDropTargetList names a different list once DoDragDrop returns.
                if (listView == listViewTarget)
                {
                    if (this.dragDropTargetList != null && !this.dragDropTargetList.Equals(listView))
                    {
                        IList targetList = listView.ItemsSource as IList;

                        // Copied because itemList is the live selection, which shrinks as its
                        // items leave targetList.
                        ArrayList removedItems = new ArrayList(itemList);
                        foreach (object item in removedItems)
                        {
                            if (targetList.Contains(item))
                            {
                                targetList.Remove(item);
                            }
                        }
                        if (dropDelegate != null)
                        {
                            dropDelegate();
                        }
                    }

                }
            }
        }




		/// <summary>
		/// Clearing Tag stops a later mouse-up from treating the press as a click once capture is
		/// gone.
		/// </summary>
		private void ListView_LostMouseCapture(object sender, MouseEventArgs e)
		{
			ListView listView = sender as ListView;
			listView.Tag = null;
		}





        /// <summary>
        /// Capture is taken only by a press on an already selected row, so a drag can start only
        /// from the current selection.
        /// </summary>
        private void ListView_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            ListView listView = sender as ListView;
            if (listView != null && listView.IsMouseCaptured)
            {
                e.Handled = true;

                // Either axis reaching its system minimum counts as a drag. With 4-pixel minimums,
                // a move of (3,2) stays a click and (4,0) starts a drag.
                if (!IsMovementBigEnough(initialPosition, e.GetPosition(App.Current.MainWindow)))
                {
                    // Just a mouse "click" (aka mouse down without move)
                    return;
                }

                // start dragging
                listView.ReleaseMouseCapture();
                // Releasing capture just before raises LostMouseCapture, which clears Tag, so the
                // following mouse-up does not redo click selection.
                StartDrag(listView);

            }
        }





        private void ListView_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            ListView listView = sender as ListView;
            if (listView != null)
            {
                listView.Tag = null;
                // Stored on every press, including presses that start no drag.
                this.initialPosition = e.GetPosition(App.Current.MainWindow);

                // The press may land on text or a border inside the row, so the walk climbs to the
                // enclosing ListViewItem.
                ListViewItem dataItem = VisualTree.GetParent(e.OriginalSource, typeof(ListViewItem)) as ListViewItem;
                // Handling the press keeps the ListView from collapsing a multi-selection to this
                // row. Tag remembers the row so mouse-up can finish it as a click if no drag
                // follows.
                if ((dataItem != null) && (dataItem.IsSelected) && listView.CaptureMouse())
                {
                    e.Handled = true;
                    listView.Tag = dataItem;
                }
                else
                {
                    if (dataItem != null)
                    {
                        if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                        {
                            if (anchorItem != null)
                            {
                                // A copy of the selection is iterated because removing items
                                // changes SelectedItems.
                                List<object> selectedItems = new List<object>(listView.SelectedItems as IEnumerable<object>);
                                ListViewItem selectedLVIItem = null;
                                foreach (object item in selectedItems)
                                {
                                    selectedLVIItem = listView.ItemContainerGenerator.ContainerFromItem(item) as ListViewItem;
                                    // The anchor stays selected and becomes one end of the range.
                                    // A row scrolled out of view has no container, so the item
                                    // itself leaves the selection.
                                    if (selectedLVIItem != anchorItem)
                                    {
                                        listView.SelectedItems.Remove(item);
                                    }
                                }

                                // IndexFromContainer returns -1 for a container it does not know.
                                // In that case no range is added, the event stays unhandled, and
                                // the ListView handles the Shift-click itself.
                                int indexStart = listView.ItemContainerGenerator.IndexFromContainer(anchorItem);
                                int indexEnd = listView.ItemContainerGenerator.IndexFromContainer(dataItem);
                                if ((indexStart >= 0) && (indexEnd >= 0))
                                {
                                    ListViewItem item;
                                    // The loop steps toward the clicked row and includes both
                                    // ends. For example, with the anchor at 5 and the click at 2,
                                    // i1 takes the values 5, 4, 3 and 2.
                                    for (int indexItem = (indexEnd > indexStart) ? 1 : -1, i1 = indexStart;
                                                 IterTest(indexItem, i1, indexEnd); i1 += indexItem)
                                    {
                                        item = listView.ItemContainerGenerator.ContainerFromIndex(i1) as ListViewItem;

                                        if (item != null)
                                        {
                                            item.IsSelected = true;
                                        }
                                        else
                                        {
                                            // Rows without a generated container are selected
                                            // through their data item instead.
                                            listView.SelectedItems.Add(listView.Items[i1]);
                                        }
                                    }

                                    e.Handled = true;
                                }
                                // Returning here keeps anchorItem, so further Shift-clicks extend
                                // from the same anchor.
                                return;
                            }
                        }
                    }
                    anchorItem = null;
                }
            }
        }

        /// <summary>
        /// Inclusive loop test in the direction of delta, with 0 treated as downward. With delta -1
        /// and end 2, start 3 gives true and start 1 gives false.
        /// </summary>
        private bool IterTest(int delta, int start, int end)
        {
            if (delta <= 0)
            {
                return end <= start;
            }
            else
            {
                return start <= end;
            }
        }




        /// <summary>
        /// Reached without a drag, because a drag releases capture and clears Tag. Ctrl toggles the
        /// pressed row; otherwise it becomes the only selection and the new Shift anchor.
        /// </summary>
        private void ListView_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            ListView listView = sender as ListView;
            if (listView != null)
            {
                ListViewItem dataItem = listView.Tag as ListViewItem;
                listView.Tag = null;

                if ((dataItem != null) && (listView.IsMouseCaptured))
                {
                    e.Handled = true;
                    listView.ReleaseMouseCapture();
                    if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                    {
                        dataItem.IsSelected = !dataItem.IsSelected;
                    }
                    else
                    {
                        listView.SelectedItems.Clear();
                        dataItem.IsSelected = true;
                        anchorItem = dataItem;
                    }

                    if (!dataItem.IsKeyboardFocused)
                    {
                        dataItem.Focus();
                    }
                }
            }
        }


		#endregion Event handling




        #region Private functions to handle drag scenario

        #region Initialize and Remove Drag-drop adorner

        /// <summary>
        /// Builds one rectangle per visible generated row, in order. Selected rows are painted with
        /// their own image and others are transparent, so gaps are kept. For example, three visible
        /// 20-pixel rows with the middle one selected give a 60-pixel-tall panel showing an image
        /// only from 20 to 40. Width is the last visible row's width. The adorner is attached to
        /// the first visible row.
        /// </summary>
        private void InitializeAdorner(ListView listView)
        {
            StackPanel draggingItemsPanel = new System.Windows.Controls.StackPanel();
            Size totalSize = new Size();

            ListViewItem sibling = null;

            // GetListViewItem returns null until containers are generated; the panel is then empty
            // and the adorner has no row.
            for (int i = 0; i < listView.Items.Count; i++)
            {
                ListViewItem lvi = GetListViewItem(listView, i);

                if (lvi != null && lvi.IsVisible)
                {
                    #region Take snapshot of selected ListViewItem

                    if (sibling == null)
                    {
                        sibling = lvi;
                    }

                    Rectangle rectangle = new Rectangle();

                    totalSize.Width =  rectangle.Width = lvi.RenderSize.Width;
                    totalSize.Height += rectangle.Height = lvi.RenderSize.Height;

                    if (lvi.IsSelected)
                    {
                        rectangle.Fill = new VisualBrush(lvi);
                    }
                    else
                    {
                        rectangle.Fill = Brushes.Transparent;
                    }
                    
                    draggingItemsPanel.Children.Add(rectangle);

                    #endregion Take snapshot of selected ListViewItem
                }
            }

            VisualBrush dragBrush = new VisualBrush(draggingItemsPanel); 
            
            dragDropAdorner = new DragDropAdorner(sibling, totalSize, dragBrush);
            dragDropAdorner.Opacity = 0.7;

            AdornerLayer windowAdornerLayer = AdornerLayer.GetAdornerLayer(listView);
            windowAdornerLayer.Add(dragDropAdorner);
        }







        /// <summary>
        /// Offsets the adorner by the pointer's movement since the press. A press at (100,50) and a
        /// pointer at (130,80) shift it by (30,30). Does nothing when no drag is in progress.
        /// </summary>
        private void UpdateAdornerLocation(Point currentPosition)
        {
            if (dragDropAdorner != null)
            {
                dragDropAdorner.SetPosition(currentPosition.X - initialPosition.X, currentPosition.Y - initialPosition.Y);
            }
        }






        /// <summary>
        /// dragDropAdorner is cleared only when an adorner layer is found.
        /// </summary>
        private void RemoveAdorner(ListView listView)
        {
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(listView);

            if (layer != null)
            {
                layer.Remove(dragDropAdorner);
                dragDropAdorner = null;
            }
        }
        #endregion Initialize and Remove Drag-drop adorner
        

        #region Utility functions

        /// <summary>
        /// Returns null until the generator has produced containers, and also for items that
        /// currently have no container.
        /// </summary>
        private ListViewItem GetListViewItem(ListView listView, int index)
        {
            if (listView.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                return null;
            }

            return listView.ItemContainerGenerator.ContainerFromIndex(index) as ListViewItem;
        }




        private ListViewItem GetListViewItem(ListView listView, ListViewItem dataItem)
        {
            if (listView.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                return null;
            }

            return listView.ItemContainerGenerator.ContainerFromItem(dataItem) as ListViewItem;
        }




        /// <summary>
        /// Uses &gt;=, so moving exactly the minimum distance already counts as a drag.
        /// </summary>
        public static bool IsMovementBigEnough(Point initialPosition, Point currentPosition)
        {
            return (Math.Abs(currentPosition.X - initialPosition.X) >= SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(currentPosition.Y - initialPosition.Y) >= SystemParameters.MinimumVerticalDragDistance);
        }
        #endregion

        #endregion Private functions to handle drag scenario
    }

   }
