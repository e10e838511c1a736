using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using CFEthNetworkUiWpfDataModel;
using System.Windows.Media.Imaging;
using System.Windows.Automation.Provider;
using System.Windows.Resources;
using Microsoft.Win32;
using DataGridColumn = System.Windows.Controls.DataGridColumn;
using DataGridRow = System.Windows.Controls.DataGridRow;
using DataGridCell = System.Windows.Controls.DataGridCell;
using DataGridSelectionMode = System.Windows.Controls.DataGridSelectionMode;
using DataGridColumnHeader = System.Windows.Controls.Primitives.DataGridColumnHeader;


namespace CFEthNetworkUiWpf
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Page
    {
        #region Command Behavior

        public RelayCommand<ExpandCollapseArgs> ExpandCollapseCommand { get; private set; }
        public RelayCommand<VisibilityChangedArgs> VisibilityChangedCommand { get; private set; }
        VisibilityChangedArgs mFilteringArgs;
        DeviceAddedOrRemovedDel mFillAutoFilterHeaderComboDel;

        // A static DependencyProperty must be added to the page's class
        public static readonly DependencyProperty DraggedItemProperty =
    DependencyProperty.Register("DraggedItem", typeof(DeviceViewModel), typeof(MainWindow));

        #endregion

        #region Constructor
        public MainWindow()
        {

            InitializeComponent();

            // Column i shows the visible property i under its visual name; the Subtype column's
            // header also holds the filter combo, filled by FillAutoFilterHeaderCombo.
            for (int i = 0; i != deviceDataGrid.Columns.Count; ++i)
            {
                deviceDataGrid.Columns[i].Header = DeviceViewModel.GetPropertyVisualName(i);
            }
            AutoFilterHeader subtypeHeader = new AutoFilterHeader();
            subtypeHeader.FilterCombo.SelectionChanged += OnSubtypeFilterChanged;
            deviceDataGrid.Columns[DeviceViewModel.GetPropertyIndex("Subtype")].Header = subtypeHeader;

            // set the Title
            this.Title = CFEthNetworkUiWpfDataModel.Resources.GetString("NetworkEditorTitle");

            this.SizeChanged += new SizeChangedEventHandler(MainWindow_SizeChanged);

            deviceDataGrid.Loaded += new RoutedEventHandler(deviceDataGrid_Loaded);

            // Since Page Load occurs before the DataGrid is loaded, we need to hook into
            // the ItemContainerGenerator change notification and scroll into the "Hero Row"
            deviceDataGrid.ItemContainerGenerator.StatusChanged += new EventHandler(deviceDataGridItemContainerGenerator_StatusChanged);

            // setup our commands
            ExpandCollapseCommand = new RelayCommand<ExpandCollapseArgs>(OnExpandCollapse);
            VisibilityChangedCommand = new RelayCommand<VisibilityChangedArgs>(OnVisibilityChanged);

            // The lambda is stored in a field so that Release can remove the same delegate
            // instance. A second, identical lambda would not match it and would stay subscribed.
            mFillAutoFilterHeaderComboDel = (param0, param1, param2, param3) =>
                {
                    FillAutoFilterHeaderCombo("Subtype");
                };

            NetworkRootViewModel.DevicesModified += new DevicesModifiedDel(Refresh);
            NetworkRootViewModel.DeviceAddedOrRemoved += mFillAutoFilterHeaderComboDel;
            NetworkRootViewModel.SelectEntry += new SelectEntryDel(SelectCell);
            NetworkRootViewModel.FilterBySubtype += new FilterBySubtypeDel(FilterBySubtype);
            NetworkRootViewModel.GetDeviceVisibility += new GetDeviceVisibilityDel(GetRowVisibility);
            NetworkRootViewModel.DeviceMoved += OnRowMoved;
        }
        #endregion

        #region event handlers

        public bool Initialize()
		{
            return NetworkRootViewModel.Initialize();
        }

        /// <summary>
        /// Detaches every handler added in the constructor. Delegates created from the same method
        /// and target compare equal, so the new instances below remove the original subscriptions.
        /// </summary>
        public void Release()
        {
            NetworkRootViewModel.DevicesModified -= new DevicesModifiedDel(Refresh);
            NetworkRootViewModel.DeviceAddedOrRemoved -= mFillAutoFilterHeaderComboDel;
            NetworkRootViewModel.SelectEntry -= new SelectEntryDel(SelectCell);
            NetworkRootViewModel.FilterBySubtype -= new FilterBySubtypeDel(FilterBySubtype);
            NetworkRootViewModel.GetDeviceVisibility -= GetRowVisibility;
            NetworkRootViewModel.DeviceMoved -= OnRowMoved;

            NetworkRootViewModel.Release();
        }

        private void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.WidthChanged)
			{
                deviceDataGrid.Width = this.Width;
			}

            if (e.HeightChanged)
			{
                deviceDataGrid.Height = this.Height;
			}
        }

        /// <summary>
        /// This only acts while a filter is active. mFilteringArgs has already been set, because
        /// the filtered flag is raised only inside OnVisibilityChanged.
        /// </summary>
        private void Refresh()
        {
            if (NetworkRootViewModel.IsDeviceCollectionFiltered)
			{
                VisibilityChangedCommand.Execute(mFilteringArgs);
			}
        }

        private void OnExpandCollapse(ExpandCollapseArgs e)
        {
            // Expand/collapse is ignored while a filter is active, so the filter's row visibility
            // is not overwritten.
            if (!NetworkRootViewModel.IsDeviceCollectionFiltered)
            {
                OnExpandCollapseImpl(e.SelectedDevice, e.Expand, e.Show, true);
            }
        }

        /// <summary>
        /// The ToggleButton of column 0 expands or collapses its row's branch, whether it is clicked
        /// or switched by SelectCell or OnVisibilityChanged. Its IsChecked="True" is set while the
        /// row is built, before the row is loaded: that change is no request.
        /// </summary>
        private void OnToggleChanged(object sender, RoutedEventArgs e)
        {
            ToggleButton toggleBtn = (ToggleButton)sender;
            if (toggleBtn.IsLoaded)
            {
                ExpandCollapseCommand.Execute(new ExpandCollapseArgs((DeviceViewModel)toggleBtn.DataContext, toggleBtn.IsChecked == true, new VisibilityFunctor(deviceDataGrid).Action));
            }
        }

        /// <summary>
        /// A chosen entry of the Subtype filter combo filters the rows; the combo's clearing in
        /// FillAutoFilterHeaderCombo leaves no entry and does nothing.
        /// </summary>
        private void OnSubtypeFilterChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox filterCombo = (ComboBox)sender;
            if (filterCombo.SelectedItem != null)
            {
                VisibilityChangedCommand.Execute(new VisibilityChangedArgs("Subtype", (string)filterCombo.SelectedItem, new VisibilityFunctor(deviceDataGrid).Action));
            }
        }

        /// <summary>
        /// The view model refuses the edit of a route entry or of a property that is not editable.
        /// </summary>
        private void deviceDataGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            string propertyName = DeviceViewModel.GetPropertyName(deviceDataGrid.Columns.IndexOf(e.Column));
            NetworkRootViewModel.BeginningEditCommand.Execute(new EditArgs((DeviceViewModel)e.Row.Item, propertyName, cancel => e.Cancel = cancel));
        }

        /// <summary>
        /// The view model checks the typed text; a refused text is replaced by the old value from
        /// the device before the cell commits it.
        /// </summary>
        private void deviceDataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            string propertyName = DeviceViewModel.GetPropertyName(deviceDataGrid.Columns.IndexOf(e.Column));
            TextBox textBox = (TextBox)e.EditingElement;
            Action<bool> cancelAction = cancel =>
                {
                    if (cancel)
                    {
                        textBox.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
                    }
                };
            NetworkRootViewModel.EditEndingCommand.Execute(new EditEndingArgs((DeviceViewModel)e.Row.Item, propertyName, textBox.Text, cancelAction));
        }

        /// <summary>
        /// Applies aShowAction to every device below aDevice in the tree, but never to aDevice
        /// itself when it is the row whose toggle was clicked (aIsExpandCollapseRoot). The scan
        /// relies on Devices being in tree order: the descendants of a device directly follow it
        /// and have a higher TreeLevel.
        /// </summary>
        private void OnExpandCollapseImpl(DeviceViewModel aDevice, bool aExpand, Action<DeviceViewModel, bool> aShowAction, bool aIsExpandCollapseRoot)
        {
            if (aDevice.HasChildren)
            {
                if (!aIsExpandCollapseRoot)
                {
                    aShowAction(aDevice, aExpand);
                }

                var devices = NetworkRootViewModel.Devices;

                // For example, with Devices = [R(level 0), S1(1), S2(1), X(0)], expanding R scans
                // S1 and S2 and stops at X, because X's level is not above R's.
                int pos = devices.IndexOf(aDevice);
                List<DeviceViewModel> childList = new List<DeviceViewModel>();
                bool loop;
                
                do
                {
                    pos++;
                    if (pos < devices.Count)
                    {
                        loop = devices[pos].TreeLevel > aDevice.TreeLevel;
                        // Only direct children are collected here. A child is linked either
                        // through ParentId or through RouterId, so scanners routed to a router are
                        // also expanded and collapsed with it. Deeper levels are reached by the
                        // recursion below.
                        if (loop && (devices[pos].ParentId == aDevice.Id || devices[pos].RouterId == aDevice.Id))
                        {
                            childList.Add(devices[pos]);
                        }
                    }
                    else
                    {
                        loop = false;
                    }
                } while (loop);

                foreach (DeviceViewModel child in childList)
                {
                    OnExpandCollapseImpl(child, aExpand, aShowAction, false);
                }
            }
            else
            {
                // A leaf has its visibility changed directly. A device with children also gets
                // aShowAction above, unless it is the clicked root.
                aShowAction(aDevice, aExpand);
            }
        }

        /// <summary>
        /// The args are kept so that Refresh can reapply the same filter after the devices change,
        /// and so that FillAutoFilterHeaderCombo can restore the selected entry. "..." is the first
        /// combo entry and means no filter. The filtered flag is cleared for "..." and set again
        /// whenever a row is hidden.
        /// </summary>
        private void OnVisibilityChanged(VisibilityChangedArgs e)
		{
            mFilteringArgs = e;

            if (e.SelectedValue == "...")
			{
                NetworkRootViewModel.IsDeviceCollectionFiltered = false;
			}

            var devices = NetworkRootViewModel.Devices;
            // Modify the visibility of each device according to the filter 
            for (int i = 0; i != devices.Count; ++i)
			{
	            // The filtered property must be string-valued, because of this cast.
	            string value = (string)BaseExtensions.GetValue(devices[i], e.PropertyName);
                if (value == e.SelectedValue || e.SelectedValue == "...")
				{
	                e.Visible(devices[i], true);
				}
                else
				{
	                e.Visible(devices[i], false);
                    NetworkRootViewModel.IsDeviceCollectionFiltered = true;
				}
			}

            // Update the check marks for the expand/collapse column 
            bool expandCollapse = e.SelectedValue == "...";

            for (int i = 0; i != devices.Count; ++i)
            {
                // Column 0 holds the expand/collapse ToggleButton template.
                DataGridColumn column = deviceDataGrid.Columns[0];
                DataGridRow row = deviceDataGrid.GetRow(i);

                // Get the ToggleButton control of the template
                FrameworkElement element = column.GetCellContent(row);
                ToggleButton toggleBtn = element.FindVisualChildren<ToggleButton>().First();

                // Update the ToggleButton control according to the settings in the filter column 
                if (toggleBtn.IsVisible)
                {
                    toggleBtn.IsChecked = expandCollapse;
                }
            }
        }

        /// <summary>
        /// Rebuilds the filter combo as "..." at index 0, followed by the unique values of the
        /// property. The previous filter value is reselected if it still exists; otherwise the
        /// combo falls back to index 0 ("...").
        /// </summary>
        private void FillAutoFilterHeaderCombo(string aBoundPropertyName)
        {
            int index = DeviceViewModel.GetPropertyIndex(aBoundPropertyName);

            DataGridColumn column = deviceDataGrid.Columns[index];
            AutoFilterHeader header = (AutoFilterHeader)column.Header;
            header.Text = DeviceViewModel.GetPropertyVisualName(index);

            // Save the current filter name to restore it later
            VisibilityChangedArgs e = mFilteringArgs;
            header.FilterCombo.Items.Clear();

            header.FilterCombo.Items.Add("...");
            IEnumerable<string> items = NetworkRootViewModel.GetUniqueValues(aBoundPropertyName);
            foreach (string item in items)
            {
                header.FilterCombo.Items.Add(item);
            }

            if (e != null && header.FilterCombo.Items.Contains(e.SelectedValue))
            {
                // The filter name is found
                header.FilterCombo.SelectedIndex = header.FilterCombo.Items.IndexOf(e.SelectedValue);
			}
            else
            {
                // The filter name is not found
                header.FilterCombo.SelectedIndex = 0;
            }
        }

        private void deviceDataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            FillAutoFilterHeaderCombo("Subtype");
            NetworkRootViewModel.IsAnyPropertyChanged = true;
            NetworkRootViewModel.IsAnyPropertyChanged = false;
        }

        /// <summary>
        /// When new row containers exist, this restores the cached selection if regeneration lost
        /// it, and applies a pending moved-row visibility. That visibility can only be set once the
        /// row's container has been generated.
        /// </summary>
        private void deviceDataGridItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            if (deviceDataGrid.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                DeviceViewModel device = (DeviceViewModel)deviceDataGrid.SelectedItem;
                if (!string.IsNullOrEmpty(mSelectedDeviceId))
				{
                    if (device == null || device.Id != mSelectedDeviceId)
					{
                        SelectCell(mSelectedDeviceId, mSelectedPropertyName);
					}
				}

                // -1 means no moved row is waiting for its visibility.
                if (mMovedRowIndex != -1)
                {
                    SetRowVisibility(mMovedRowIndex, mMovedRowVisibility);
                    mMovedRowIndex = -1;
                }
            }
        }

        #endregion

        #region helper

        private NetworkRootViewModel NetworkRootViewModel
        {
            get { return (NetworkRootViewModel)DataContext; }
        }
        #endregion


        #region router
        /// <summary>
        /// Only clicks whose original source is a cell are handled. The device id and first
        /// property name are cached so the selection can be restored after the rows are
        /// regenerated.
        /// </summary>
        private void deviceDataGrid_CellSelected(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource.GetType() == typeof(DataGridCell))
            {
                DataGridCell cell = (DataGridCell)e.OriginalSource;
                DataGridRow row = cell.GetRow();
                mSelectedDeviceId = ((DeviceViewModel)row.Item).Id;
                mSelectedPropertyName = DeviceViewModel.GetPropertyName(0);
            }
        }

        /// <summary>
        /// Requires single selection mode, and throws otherwise. An unknown device id does nothing.
        /// The cached selection is updated only when the row's container could be obtained.
        /// </summary>
        private void SelectCell(string aDeviceId, string aPropertyName)
		{
            if (deviceDataGrid.SelectionMode != DataGridSelectionMode.Single)
			{
                throw new ArgumentException("The SelectionMode of the DataGrid must be set to Single.");
			}

            // find the device in the DataGrid
            object device = NetworkRootViewModel.FindDevice(aDeviceId);
            if (device == null)
			{
                return;
			}

            // select the device
            if (deviceDataGrid.SelectedItem != device)
			{
                deviceDataGrid.SelectedItem = device;
			}

            // get the row that corresponds to the device
            DataGridRow row = deviceDataGrid.ItemContainerGenerator.ContainerFromItem(device) as DataGridRow;

            // ScrollIntoView forces the virtualized row to be generated, so that the second lookup
            // can find it.
            if (row == null)
            {
                // When the row is not found, this means the row has been virtualized
                deviceDataGrid.ScrollIntoView(device);
                row = deviceDataGrid.ItemContainerGenerator.ContainerFromItem(device) as DataGridRow;
            }

            if (row != null)
            {
                // A hidden row sits under a collapsed parent. The parent's toggle is switched
                // through its automation peer, which goes through the button's normal toggle path
                // instead of only setting IsChecked. Only the direct parent is expanded.
                if (row.Visibility != Visibility.Visible)
				{
                    // Expand all expandable lines
                    DeviceViewModel child = (DeviceViewModel)device;
                    if (!string.IsNullOrEmpty(child.ParentId))
                    {
                        object parent = NetworkRootViewModel.FindDevice(child.ParentId);
                        DataGridRow parentRow = deviceDataGrid.ItemContainerGenerator.ContainerFromItem(parent) as DataGridRow;
                        DataGridCell cell = deviceDataGrid.GetCell(parentRow, 0);
                        if (cell != null)
                        {
                            IEnumerable<ToggleButton> childControls = cell.FindVisualChildren<ToggleButton>();
                            if (childControls.Count() > 0)
                            {
                                if ((bool)childControls.First().IsEnabled)
                                {
                                    ToggleButtonAutomationPeer tbat = new ToggleButtonAutomationPeer(childControls.First());
                                    IToggleProvider itp = tbat.GetPattern(PatternInterface.Toggle) as IToggleProvider;
                                    itp.Toggle();
                                }
                            }
                        }
                    }
                }

                // get the cell that corresponds to the property
                int columnIndex = 0;
                // A null or empty property name selects column 0.
                if (!string.IsNullOrEmpty(aPropertyName))
                {
                    columnIndex = DeviceViewModel.GetPropertyIndex(aPropertyName);
                }
                DataGridCell cellFound = deviceDataGrid.GetCell(row, columnIndex);

                // focus the cell
                cellFound.Focus();

                // cache the selected device and the selected property
                mSelectedDeviceId = aDeviceId;
                mSelectedPropertyName = aPropertyName;
            }
        }

        /// <summary>
        /// Syncs the Subtype combo with the requested subtype, falling back to "...", and then
        /// applies the filter directly with a fresh VisibilityFunctor.
        /// </summary>
        private void FilterBySubtype(SubtypeEnum aSubtype)
		{
            string subtype= SubtypeEnumExt.ToString(aSubtype);

            // Select the filter name in the combo box corresponding to the Subtype column
            int index = DeviceViewModel.GetPropertyIndex("Subtype");
            DataGridColumn column = deviceDataGrid.Columns[index];
            AutoFilterHeader header = (AutoFilterHeader)column.Header;
            if (header.FilterCombo.Items.Contains(subtype))
			{
                header.FilterCombo.SelectedIndex = header.FilterCombo.Items.IndexOf(subtype);
			}
            else
			{
                header.FilterCombo.SelectedIndex = 0;
			}

            Action<DeviceViewModel, bool> aFunctor = new VisibilityFunctor(deviceDataGrid).Action;
            VisibilityChangedArgs args = new VisibilityChangedArgs("Subtype", subtype, aFunctor);
            OnVisibilityChanged(args);
        }

        #endregion

        #region Drag and Drop

        public DeviceViewModel DraggedItem
        {
            get { return (DeviceViewModel)GetValue(DraggedItemProperty); }
            set { SetValue(DraggedItemProperty, value); }
        }

        public bool IsDragging { get; set; }
        public double x { get; set; }
        public double y { get; set; }
       
        /// <summary>
        /// A drag becomes visible only after the pointer moves more than 5 pixels on either axis
        /// from the press point. While dragging, the row under the cursor becomes the selection,
        /// which DragAndDrop later reads as the drop target.
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (IsDragging)
            {
                // first, determine whether the left button has been pressed
                if (e.LeftButton != MouseButtonState.Pressed)
                {
                    Point point = e.GetPosition(deviceDataGrid);
                    bool inDataGrid = point.X > 0 && point.X < deviceDataGrid.ActualWidth &&
                    point.Y > 0 && point.Y < deviceDataGrid.ActualHeight;

                    if (!inDataGrid)
                    {
                        ResetDragDrop();
                    }
                }
                else
                {
                    // then, get the current mouse position
                    Point ptCursor = e.GetPosition(deviceDataGrid);

                    // retrieve the current horizontal pixel position of the mouse
                    double dblX = ptCursor.X;

                    // retrieve the current vertical pixel position of the mouse
                    double dblY = ptCursor.Y;

                    // determine whether the cursor has moved from side-to-side
                    // or up-and-down the specified RenderSize of the control
                    if (dblX - x > 5 || dblY - y > 5 || x - dblX > 5 || y - dblY > 5)
                    {
                        Size size;
                        if (!popup1.IsOpen)
                        {
                            // The grid is read-only during the drag, so pressing on a cell does
                            // not start an edit. ResetDragDrop restores this.
                            deviceDataGrid.IsReadOnly = true;
                            popup1.IsOpen = true;
                        }
                        // The popup's size is read after it opens, and its rectangle is anchored
                        // at the cursor.
                        size = new Size(popup1.ActualWidth, popup1.ActualHeight);
                        popup1.PlacementRectangle = new Rect(e.GetPosition(deviceDataGrid), size);

                        Point aPoint = e.GetPosition(deviceDataGrid);
                        DataGridRow row = deviceDataGrid.TryFindFromPoint<DataGridRow>(aPoint);
                        if (row != null && deviceDataGrid.IsMouseOver)
						{
                            deviceDataGrid.SelectedItem = row.Item;
                            DeviceViewModel targetItem = (DeviceViewModel)deviceDataGrid.SelectedItem;
                            Border border = (Border)popup1.Child;
                            StackPanel stackPanel = (StackPanel)border.Child;
                            Image image = (Image)stackPanel.Children[0];
                            image.Height = 40;
                            image.Width = 40;

                            // The icon uses the same precedence as DragAndDrop: routing first,
                            // then unrouting, otherwise refused.
                            if (IsRoutingPossible(targetItem))
                            {
                                image.Source = new BitmapImage(new Uri("pack://application:,,,/CFEthNetworkUiWpf;component/Images/Routing.png"));
                            }
                            else if (IsUnroutingPossible(targetItem))
                            {
                                image.Source = new BitmapImage(new Uri("pack://application:,,,/CFEthNetworkUiWpf;component/Images/Unrouting.png"));
                            }
                            else
							{
                                image.Source = new BitmapImage(new Uri("pack://application:,,,/CFEthNetworkUiWpf;component/Images/NotRoutingUnrouting.png"));
							}
                        }
                    }
                }
            }
            else
            {
                ResetDragDrop();
            }
        }

        /// <summary>
        /// Preview event, so the press is recorded before the grid handles it. Rows in edit mode
        /// never start a drag. The press point becomes the origin for the 5-pixel threshold.
        /// </summary>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DataGridRow row = ((UIElement)sender).TryFindFromPoint<DataGridRow>(e.GetPosition(deviceDataGrid));
            if (row != null && !row.IsEditing)
            {
                this.IsDragging = true;
                this.DraggedItem = (DeviceViewModel)row.Item;

                Point aPoint = e.GetPosition(deviceDataGrid);
                x = aPoint.X;
                y = aPoint.Y;
            }
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (IsDragging)
			{ 
                if (deviceDataGrid.IsMouseCaptured)
			    {
                    deviceDataGrid.ReleaseMouseCapture();
			    }

                // The drop must be strictly inside the grid; a point on its edge is treated as
                // outside.
                Point point = e.GetPosition(deviceDataGrid);
                bool inDataGrid = point.X > 0 && point.X < deviceDataGrid.ActualWidth &&
                    point.Y > 0 && point.Y < deviceDataGrid.ActualHeight;
                if (inDataGrid)
                {
                    DragAndDrop();
                }
                else
                {
                    ResetDragDrop();
                }
            }
            else
            {
                ResetDragDrop();
            }
        }

        /// <summary>
        /// A click on a column header cancels any pending drag.
        /// </summary>
        private void columnHeader_PreviewMouseLeftButtonUp(object sender, RoutedEventArgs e)
        {
            DataGridColumnHeader header = sender as DataGridColumnHeader;

            if (header != null)
            {
                ResetDragDrop();
            }
        }

        /// <summary>
        /// A drop is accepted only when all of these hold: the dragged item is a routable scanner
        /// with an id, and the target has a Device. The target must also not be the dragged item or
        /// one of its children. Finally, the target must not already be its gateway: that is the
        /// case when the target's parent is the dragged item's router and the target's IP equals
        /// the dragged item's gateway.
        /// </summary>
        private bool AreDataValidForDragAndDrop(DeviceViewModel targetItem)
        {
            if (DraggedItem == null)
			{
                return false;
			}

            if (DraggedItem.Id == "")
			{
                return false;
			}

            // Only scanners can be moved (forbid any movement of the routers)
            if (!DraggedItem.IsScanner || !DraggedItem.CanBeRouted)
            {
                return false;
            }

            if (targetItem == null || targetItem.Device == null)
            {
                return false;
            }

            if (targetItem.Id == DraggedItem.Id)
            {
                return false;
            }

            if (targetItem.ParentId == DraggedItem.Id)
            {
                return false;
            }

            if (targetItem.ParentId == DraggedItem.RouterId && targetItem.IP_Address == DraggedItem.GatewayAddress)
            {
                return false;
            }

            return true;
        }

        // Tests if we can include a device in the extended network of its parent.
        // If this is the case, the device gets an IP address.
        private bool IsRoutingPossible(DeviceViewModel targetItem)
        {
            // The moved element is not a scanner
            if (!DraggedItem.CanBeRouted)
            {
                return false;
            }

            // The target element is not a router
            if (!(targetItem.Device is RoutingDevice))
            {
                return false;
            }

            // The target element does not have an IP address or a subnet mask
            if (targetItem.IP_Address == "" || targetItem.IP_Address == "0.0.0.0" ||
                targetItem.SubnetMask == "" || targetItem.SubnetMask == "0.0.0.0")
            {
                    return false;
            }

            // Reached only for a RoutingDevice target whose IP address and subnet mask are both
            // set and nonzero.
            return true;
        }

        // Tests if we can exclude a device from the extended network of its parent.
        // If this is the case, all "gateway addresses" of the whole sub tree are erased.
        private bool IsUnroutingPossible(DeviceViewModel targetItem)
        {
            // The moved element is in the root Fieldbus/Extended
            if (DraggedItem.Id == targetItem.Id || DraggedItem.Id == targetItem.ParentId)
            {
                return false;
            }

            // The element does not have an IP address (and subsequently a gateway address)
            if (!DraggedItem.IsRouted)
            {
                return false;
            }

            // The target's type is not checked here. Because routing is tested first, a routed
            // scanner dropped on an addressed router is routed again, not unrouted.
            return true;
        }

        private bool DisplayQuestionBox(string title, string message)
        {
            return MessageBox.Show(message, title, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        private void PerformADragAndDropChange(DeviceViewModel targetItem)
        {
            int indexS = NetworkRootViewModel.Devices.IndexOf(targetItem);
            int indexC = NetworkRootViewModel.Devices.IndexOf(DraggedItem);
            int index = indexS > indexC ? indexS : indexS+1;

            // If the selected and target indexes are identical,
            // the selected device must be displayed after the target item:
            // this is why index is equal to indexS+1
            if ((indexS == indexC) && (targetItem == DraggedItem))
            {
                index = indexS;
            }
     
            // Only Routers/Switches can have children
            // Find all children of the target item (selectedItem)
            if (targetItem.HasChildren)
            {
                List<DeviceViewModel> subNodesS = new List<DeviceViewModel>();
                subNodesS = (from device
                             in NetworkRootViewModel.Devices
                             where (device.ParentId == targetItem.Id)
                             select device).ToList<DeviceViewModel>();
                index += subNodesS.Count;
            }
     
            // We can set the selected device into the DataGrid.Items collection
            NetworkRootViewModel.Devices.Remove(DraggedItem);
            NetworkRootViewModel.Devices.Insert(index, DraggedItem);
     
            // Only Routers/Switches can have children
            // Move all the children of the dragged element (DraggedItem) one index after it.
            // If no children are found, the list is empty and the foreach is not performed
            if (DraggedItem.HasChildren)
            {
                List<DeviceViewModel> subNodesC = new List<DeviceViewModel>();
                subNodesC = (from device
                             in NetworkRootViewModel.Devices
                             where (device.ParentId == DraggedItem.Id && 
                                    device.ParentId != "")
                             select device).ToList<DeviceViewModel>();
                foreach (DeviceViewModel deviceTmp in subNodesC)
                {
                    int indexChild = NetworkRootViewModel.Devices.IndexOf(deviceTmp);
                    int indexChildNew = index > indexChild ? index : index + 1;
    
                    NetworkRootViewModel.Devices.Remove(deviceTmp);

                    // Adjust the Router's child TreeLevel
                    deviceTmp.TreeLevel = DraggedItem.TreeLevel + 1;

                    NetworkRootViewModel.Devices.Insert(indexChildNew, deviceTmp);
                }
            }

            // Select the current draggedItem
            deviceDataGrid.SelectedItem = DraggedItem;

            // Execute the modification
            CNetRoot.ApplyModifications();
        }

        private void DragAndDrop()
        {
            // The target is the row selected during OnMouseMove.
            DeviceViewModel targetItem = (DeviceViewModel)deviceDataGrid.SelectedItem;

            // Check that are data valid for drag and drop (i.e. validate that we can perform the modifications)
            if (!AreDataValidForDragAndDrop(targetItem))
            {
                ResetDragDrop();
                return;
            }

            // Retrieve the parameters of the system
            RegistryKey regKey = Registry.Users.OpenSubKey(@".DEFAULT\Software\Zallanex Electric\Unity Pro Common\ProductVersion0\Language\Preferred");
            int lcid;
            // When the key is missing, English (1033) is used. The LCID value must be stored as an
            // integer for this cast. Any LCID not listed below also gets the English texts.
            if (regKey != null)
            {
                lcid = (int)regKey.GetValue("LCID");
                regKey.Close();
            }
            else
            {
                lcid = 1033;
            }

            // In each text, {0} is the dragged device's name, {1} is the network's name, and {2}
            // is the router's name.
            string messageAdd;
            string messageRemove;
            string ForwardingAdd;
            string ForwardingRemove;
            switch (lcid)
            {       
                case 1033: // Default (English)
                    messageAdd = "Do you want to include {0} in the Fieldbus Network ({1}) of {2}?";
                    messageRemove = "Do you want to exclude {0} from the Fieldbus Network ({1}) of {2}?";
                    ForwardingAdd = "Do you want to include {0} in the Extended Network ({1}) of {2}?";
                    ForwardingRemove = "Do you want to exclude {0} from the Extended Network ({1}) of {2}?";
                    break;
                case 1040: // Italian (Italy)
                    messageAdd = "Includere {0} nella rete del bus di campo ({1}) del {2}?";
                    messageRemove = "Escludere {0} dalla rete del bus di campo ({1}) del {2}?";
                    ForwardingAdd = "Includere {0} nella rete estesa ({1}) del {2}?";
                    ForwardingRemove = "Escludere {0} dalla rete estesa ({1}) del {2}?";
                    break;
                case 1036: // French (France)
                    messageAdd = "Voulez-vous inclure {0} dans le réseau de bus de terrain ({1}) de {2} ?";
                    messageRemove = "Voulez-vous exclure {0} du réseau de bus de terrain ({1}) de {2} ?";
                    ForwardingAdd = "Voulez-vous inclure {0} dans le réseau étendu ({1}) de {2} ?";
                    ForwardingRemove = "Voulez-vous exclure {0} du réseau étendu ({1}) de {2} ?";
                    break;
                case 1031: // German (Germany)
                    messageAdd = "Möchten Sie {0} in das Feldbus-Netzwerk ({1}) des {2} einschließen?";
                    messageRemove = "Möchten Sie {0} aus dem Feldbus-Netzwerk ({1}) des {2} ausschließen?";
                    ForwardingAdd = "Möchten Sie {0} in das erweiterte Netzwerk ({1}) des {2} einschließen?";
                    ForwardingRemove = "Möchten Sie {0} aus dem erweiterten Netzwerk ({1}) des {2} ausschließen?";
                    break;
                case 1034: // Spanish (Traditional Sort)
                    messageAdd = "¿Desea encluir {0} desde la red de bus de campo ({1}) del {2}?";
                    messageRemove = "¿Desea excluir {0} desde la red de bus de campo ({1}) del {2}?";
                    ForwardingAdd = "¿Desea incluir {0} desde la red ampliada ({1}) del {2}?";
                    ForwardingRemove = "¿Desea excluir {0} desde la red ampliada ({1}) del {2}?";
                    break;
                case 2052: // Chinese (Simplified, PRC)
                    messageAdd = "您要将 {0} 包括到 {2}的现场总线网络 ({1}) 吗？";
                    messageRemove = "您要将 {0} 从 {2}的现场总线网络 ({1}) 排除吗？";
                    ForwardingAdd = "您要将 {0} 包括到 {2}的扩展网络 ({1}) 吗？";
                    ForwardingRemove = "您要将 {0} 从 {2}的扩展网络 ({1}) 排除吗？";
                    break;
                // take english by default
                default:
                    messageAdd = "Do you want to include {0} in the Fieldbus Network ({1}) of {2}?";
                    messageRemove = "Do you want to exclude {0} from the Fieldbus Network ({1}) of {2}?";
                    ForwardingAdd = "Do you want to include {0} in the Extended Network ({1}) of {2}?";
                    ForwardingRemove = "Do you want to exclude {0} from the Extended Network ({1}) of {2}?";
                    break;

            }
            
            string confirmationMessage;

            // If we want to include a device in a sub network (i.e. include in a Fieldbus/Extended network)
            if (IsRoutingPossible(targetItem))
            {
                // Retrieve the parent’s name for user display
                var router = NetworkRootViewModel.Devices.First(device => device.Id == targetItem.ParentId && device.Id != "");
                // A target named exactly "Router->1" gets the fieldbus wording; every other name
                // gets the extended-network wording.
                if (targetItem.Name == "Router->1")
			    {
                    confirmationMessage = String.Format(messageAdd, DraggedItem.Name, targetItem.Name, router.Name);
                }
                else
			    {
                    confirmationMessage = String.Format(ForwardingAdd, DraggedItem.Name, targetItem.Name, router.Name);
                }
                if (DisplayQuestionBox("IP Forwarding", confirmationMessage))
                {
                    // Update the gateway address of the dragged element
                    DraggedItem.Device.GatewayAddress = targetItem.Device.IP_Address[2];

                    // Update the index of the dragged element
                    DraggedItem.TreeLevel = targetItem.TreeLevel + 1;

                    // Execute the modification
                    CNetRoot.ApplyModifications();
                }
            }
            // We want to exclude a device from a sub network
            else if (IsUnroutingPossible(targetItem))
            {
                // Both lookups throw when no device matches. They need a device with the dragged
                // item's RouterId, and a router whose IP equals the dragged item's gateway
                // address.
                var router = NetworkRootViewModel.Devices.First(device => device.Id == DraggedItem.Device.RouterId && device.Id != "");
                var router1= NetworkRootViewModel.Devices.First(device => device.IP_Address == DraggedItem.GatewayAddress && device.IsRouteur);
                if (router1.Name == "Router->1")
                {
                    confirmationMessage = String.Format(messageRemove, DraggedItem.Name, router1.Name, router.Name);
                }
                else
                {
                    confirmationMessage = String.Format(ForwardingRemove, DraggedItem.Name, router1.Name, router.Name);
                }
                if (DisplayQuestionBox("IP Forwarding", confirmationMessage))
                {
                    // Erase the gateway address of the dragged element
                    EthAddressStruct unSetAddress = new EthAddressStruct();
                    byte nullAddress = 0;
                    unSetAddress.IPAddress1 = unSetAddress.IPAddress2 = unSetAddress.IPAddress3 = unSetAddress.IPAddress4 = nullAddress;
                    DraggedItem.Device.GatewayAddress = unSetAddress;

                    // Update the index of the dragged element
                    DraggedItem.TreeLevel = 0;

                    // Execute the modification
                    CNetRoot.ApplyModifications();
                }
            }

            // Runs in every case, including when the user answers No or when neither routing nor
            // unrouting applies.
            ResetDragDrop();
        }

        /// <summary>
        /// Calling this repeatedly has the same effect as calling it once. DraggedItem is left as
        /// it is; the next press overwrites it.
        /// </summary>
        private void ResetDragDrop()
        {
            IsDragging = false;
            popup1.IsOpen = false;
            deviceDataGrid.IsReadOnly = false;
        }

        #region Functors
        private int mMovedRowIndex = -1;
        private bool mMovedRowVisibility;
        private string mSelectedDeviceId;
        private string mSelectedPropertyName;

        // Functor to get the visibility of one device (aka row)
        private bool GetRowVisibility(int aRowIndex)
        {
            // The row at aRowIndex must have a generated container, because it is dereferenced
            // without a check.
            DataGridRow row = (DataGridRow)deviceDataGrid.ItemContainerGenerator.ContainerFromIndex(aRowIndex);
            if (row.Visibility != Visibility.Visible)
			{
                return false;
			}
            return true;
        }

        // Functor to set the visibility of one device (aka row)
        private void SetRowVisibility(int aRowIndex, bool aVisible)
        {
            DataGridRow row = (DataGridRow)deviceDataGrid.ItemContainerGenerator.ContainerFromIndex(aRowIndex);
            row.Visibility = aVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        // Functor to set the changed visibility of one moved device (aka row)
        private void OnRowMoved(int aRowIndex, bool aVisible)
        {
            mMovedRowIndex = aRowIndex;
            mMovedRowVisibility = aVisible;
        }
        #endregion

    #endregion
    }
}
