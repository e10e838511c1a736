using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using System.Linq;

using CFEthNetworkUiWpf.Properties;
using CFEthNetworkUiWpfDataModel;
using GalaSoft.MvvmLight;      // base class for ViewModel
using GalaSoft.MvvmLight.Command;  // command

namespace CFEthNetworkUiWpf
{

    /// <summary>
    /// Holds the flattened device tree shown in the TreeView; siblings follow their parent in list
    /// order and TreeLevel gives the indentation.
    /// </summary>
    class NetworkRootViewModel : ViewModelBase
    {
        /// <summary>
        /// Collection of the device ViewModels that is bound with the Device TreeView.
        /// </summary>
        private ObservableCollection<DeviceViewModel> mDevices;
        public ObservableCollection<DeviceViewModel> Devices
        {
            get { return mDevices; }
            private set { mDevices = value; }
        }

        public bool IsDeviceCollectionFiltered
        {
            get { return mIsDeviceCollectionFiltered; }
            set { mIsDeviceCollectionFiltered = value; this.RaisePropertyChanged("IsDeviceCollectionFiltered");}
        }

        public bool IsAnyPropertyChanged
        {
            get { return mIsAnyPropertyChanged; }
            set { mIsAnyPropertyChanged = value; this.RaisePropertyChanged("IsAnyPropertyChanged");  }
        }

        public bool IsDataModified()
        {
            return CNetRoot.IsDataModified();
        }

        private bool mIsDeviceCollectionFiltered;

        private bool mIsAnyPropertyChanged;

        public NetworkRootViewModel()
        {
            mIsDeviceCollectionFiltered = false;
            mIsAnyPropertyChanged = false;

            BeginningEditCommand = new RelayCommand<EditArgs>(OnBeginningEdit);
            EditEndingCommand = new RelayCommand<EditEndingArgs>(OnEditEnding);

            DeviceAddedOrRemoved += OnDeviceAddedOrRemoved;
            
            // The handler must be attached before any device is added, otherwise those devices
            // would not report property changes.
            mDevices = new ObservableCollection<DeviceViewModel>();
            mDevices.CollectionChanged += Devices_CollectionChanged;
        }

        /// <summary>
        /// Initializes the datamodel
        /// </summary>
        /// <returns>true if successful</returns>
        public bool Initialize()
        {
            // Callbacks are registered before the data model initializes so that notifications
            // raised during initialization reach this view model.
            CNetRoot.SetDevicesModifiedCallback(this.DevicesModified);
            CNetRoot.SetDeviceAddedOrRemovedCallback(this.DeviceAddedOrRemoved);
            CNetRoot.SetSelectEntryCallback(this.SelectEntry);
            CNetRoot.SetFilterBySubtypeCallback(this.FilterBySubtype);
            int numberOfDevices = CNetRoot.Initialize();

            // A negative count signals failure; zero devices is still a success and yields an
            // empty list.
            if (numberOfDevices >= 0)
            {
                this.UpdateDevices();
                return true;
            }

            return false;
        }

        public event DevicesModifiedDel DevicesModified;

        public event DeviceAddedOrRemovedDel DeviceAddedOrRemoved;
        public event SelectEntryDel SelectEntry;
        public event FilterBySubtypeDel FilterBySubtype;

        /// <summary>
        /// Event handler to determine whether a device is visible or not.
        /// </summary>
        public event GetDeviceVisibilityDel GetDeviceVisibility;


        /// <summary>
        /// Event handler signalling a device was moved.
        /// Parameter: New position of the device
        /// </summary>
        public event DeviceMovedDel DeviceMoved;


        public RelayCommand<EditArgs> BeginningEditCommand { get; private set; }
        public RelayCommand<EditEndingArgs> EditEndingCommand { get; private set; }

        /// <summary>
        /// To close the data model
        /// </summary>
        public void Release()
        {
            CNetRoot.Release();
        }

        /// <summary>
        /// Gets all unique Entry values of the specified property in the Device collection
        /// </summary>
        /// <param name="aBoundPropertyName">Name of the property that is bound</param>
        /// <returns></returns>
        public IEnumerable<string> GetUniqueValues(string aBoundPropertyName)
        {
            List<string> lEntries = new List<string>();
		
		    // Keeps first-seen order and drops duplicates, so the result follows the current tree
		    // order.
		    for(int i = 0; i != Devices.Count; ++i)
	        {
                DeviceViewModel lDeviceVm= Devices[i];
                string lValue = (string)lDeviceVm.GetValue(aBoundPropertyName);
                if (!lEntries.Contains(lValue))
                {
                    lEntries.Add(lValue);
                }
            }

            return lEntries;
        }

        public object FindDevice(string aDeviceId)
        {
            // Returns null when no device has the given Id.
            return Devices.ToList().Find(deviceVm => deviceVm.Id == aDeviceId);
        }
        #region Protected methods

        /// <summary>
        /// This method keeps the devices properly sorted within the list after any device address changes.
        /// </summary>
        public void UpdateDevices()
        {
            //--BUG #522046
            //--Empty the collection to get rid of old ViewModels BEFORE we retrieve
            //--the new ViewModels, from the data model.
            //--This will work around some exceptional cases in which devices are 
            //--removed from the collection
            // Clear raises Reset without the old items: their handlers are detached here.
            foreach (DeviceViewModel lOldDeviceVm in Devices)
            {
                lOldDeviceVm.PropertyChanged -= this.Device_PropertyChanged;
            }
            Devices.Clear();

            //--New code BUG #522046,#502418
            List<TreeNode<IDevice>> lRootDevices = CNetRoot.GetDeviceCollection();

            foreach (TreeNode<IDevice> node in lRootDevices)
            {
                // Each root is walked depth-first, so every node is added directly after its
                // parent and before its siblings.
                TreeNode<IDevice> root = node; 

                root.Traverse(delegate(TreeNode<IDevice> deviceNode)
                {
                    DeviceViewModel deviceVm = new DeviceViewModel(deviceNode.Value);
                    deviceVm.TreeLevel = deviceNode.TreeLevel;
                    deviceVm.HasChildren = deviceNode.Children.Count > 0;

                    Devices.Add(deviceVm);

                });
            }


            //BUG #524150 (InsertNested)
            //--Nested routers and their routes must be added to the list of devices here

            List<DeviceViewModel> lRouters = new List<DeviceViewModel>();
            // Routers are collected from a snapshot because route entries are inserted into
            // Devices inside the loop.
            lRouters = Devices.Where(device => device.HasRoutingFunction || device.HasExtendedRoutingFunction).ToList();
            foreach (DeviceViewModel lDeviceVr in lRouters)
            {
                List<DeviceViewModel> lRoutes = new List<DeviceViewModel>();
                // Devices is in tree order here: the devices below the router directly follow it.
                lRoutes = Devices.Skip(Devices.IndexOf(lDeviceVr) + 1).TakeWhile(device => device.TreeLevel > lDeviceVr.TreeLevel).ToList();
                // Route entries go after the router and all of the devices below it; a router at
                // index 4 with 2 devices below it gets its first route at index 7.
                int lInsertIndex = Devices.IndexOf(lDeviceVr) + lRoutes.Count + 1;

                if (lDeviceVr.HasRoutingFunction)
                {
                    RoutingDevice lRouteIt = new RoutingDevice();
                    lRouteIt.mName = "Router->1";
                    lRouteIt.mParentId = lDeviceVr.Id;
                    lRouteIt.mRouterId = lDeviceVr.Id;
                    lRouteIt.mSubnetMask = lDeviceVr.Device.SubnetMask;
                    EthAddressStruct[] lRouteIP = new EthAddressStruct[3];
                    lRouteIP[2] = lDeviceVr.Device.IPAddressDevice;
                    lRouteIt.mIP_Address = lRouteIP;
                    lRouteIt.mIPAddressDevice = lRouteIP[2];
                    DeviceViewModel lRouteVm = new DeviceViewModel(lRouteIt);
                    lRouteVm.TreeLevel = lDeviceVr.TreeLevel + 1;
                    lRouteVm.HasChildren = false;
                    //--insert after the router
                    Devices.Insert(lInsertIndex, lRouteVm);
                    // Advances the index so the second route, when present, follows the first one.
                    ++lInsertIndex;
                }

                if (lDeviceVr.HasExtendedRoutingFunction)
                {
                    RoutingDevice lRouteIt = new RoutingDevice();
                    lRouteIt.mName = "Router->2";
                    lRouteIt.mParentId = lDeviceVr.Id;
                    lRouteIt.mRouterId = lDeviceVr.Id;
                    lRouteIt.mSubnetMask = lDeviceVr.Device.SubnetMask;
                    EthAddressStruct[] lRouteIP = new EthAddressStruct[3];
                    lRouteIP[2] = lDeviceVr.Device.IPAddressExtended;
                    lRouteIt.mIP_Address = lRouteIP;
                    lRouteIt.mIPAddressExtended = lRouteIP[2];
                    DeviceViewModel lRouteVm = new DeviceViewModel(lRouteIt);
                    lRouteVm.TreeLevel = lDeviceVr.TreeLevel + 1;
                    lRouteVm.HasChildren = false;
                    //--insert after the router
                    Devices.Insert(lInsertIndex, lRouteVm);
                }
            }


          
            //BUG #523793, #524160, BUG #524161
            //--Put routed devices under their corresponding Router
            List<DeviceViewModel> lRoutedDevices = new List<DeviceViewModel>();
            // Snapshot of routed devices, since the loop removes and reinserts items in Devices.
            lRoutedDevices = Devices.Where(device => device.IsRouted == true).ToList();
            foreach (DeviceViewModel lDeviceVm in lRoutedDevices)
            {
                if (lDeviceVm.IsRouted == true)
                {
                    List<DeviceViewModel> lRouteurs = new List<DeviceViewModel>();
                    lRouteurs = Devices.Where(device => device.IsRouteur == true).ToList();
                    if (lRouteurs.Count>0 && lDeviceVm.GatewayAddress != "0.0.0.0")
                    {
                        // The device address of a router is matched first; the extended address is
                        // only tried when that fails.
                        DeviceViewModel lParent = lRouteurs.Find(device => device.IPAddressDevice == lDeviceVm.GatewayAddress);
                        if (lParent == null)
                        {
                            lParent = lRouteurs.Find(device => device.IPAddressExtended == lDeviceVm.GatewayAddress);
                        }

                        if (lParent != null)
                        {
                            //--Reorder routed and attach as child to field point
                            //--Can be put after or before
                            int lParentIndex = Devices.IndexOf(lParent);
                            int lRoutedIndex = Devices.IndexOf(lDeviceVm);
                            // When the parent lies after the device, removing the device shifts
                            // the parent down by one, so its old index already points just past
                            // it.
                            int lInsertIndex = (lParentIndex > lRoutedIndex) ? lParentIndex : lParentIndex + 1;
                            if ((lParentIndex == lRoutedIndex) && (lParent==lDeviceVm))
                            {
                                lInsertIndex = lParentIndex;
                            }
                            Devices.Remove(lDeviceVm);
                            lDeviceVm.TreeLevel = lParent.TreeLevel + 1;
                            Devices.Insert(lInsertIndex, lDeviceVm);
                            if (lDeviceVm.HasChildren)
                            {
                                //--Also find its children and reorder them at the same level
                                List<DeviceViewModel> lChildren = new List<DeviceViewModel>();
                                // An empty ParentId is excluded so devices without a parent are
                                // never treated as children.
                                lChildren = Devices.Where(device => device.ParentId == lDeviceVm.Id && device.ParentId != "" ).ToList();
                                foreach(DeviceViewModel lChildVm in lChildren)
                                {
                                    int lChildIndex = Devices.IndexOf(lChildVm);
                                    // Same index shift as for the routed device: the removal of
                                    // the child moves later positions down by one.
                                    int lNewIndex = lInsertIndex > lChildIndex ? lInsertIndex : lInsertIndex + 1;
                                    Devices.Remove(lChildVm); 
                                    // Children are placed one level below the routed device.
                                    lChildVm.TreeLevel = lDeviceVm.TreeLevel + 1;
                                    Devices.Insert(lNewIndex, lChildVm);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Observes the changes in the Device collection.
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event arguments</param>
        private void Devices_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Replace and Reset-free events carry both lists; subscribing and unsubscribing here
            // keeps handlers attached only while a device is in the collection.
            if (e.NewItems != null)
            {
                foreach (DeviceViewModel deviceVm in e.NewItems)
                {
                    //Subscribe to device view model notifications
                    deviceVm.PropertyChanged += this.Device_PropertyChanged;
                }
            }

            if (e.OldItems != null)
            {
                foreach (DeviceViewModel deviceVm in e.OldItems)
                {
                    //Unsubcribe from device view model notifications
                    deviceVm.PropertyChanged -= this.Device_PropertyChanged;
                }
            }
        }


        /// <summary>
        /// Informs us about changes happened in the device collection
        /// </summary>
        private void Device_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            DeviceViewModel deviceVm = (DeviceViewModel) sender;
            //BUG #523272 and #523275
            if (deviceVm.Subtype == "CRA" || deviceVm.IsDeviceReady)
            {
                //--for CRA "A-Station" just tell VM that property has changed
                IsAnyPropertyChanged = true;
            }
            else
            {
                //--for all other devices call UpdateDevices() first
                this.UpdateDevices();
                // The rebuild replaced every view model: go on with the device's new one.
                deviceVm = (DeviceViewModel)FindDevice(deviceVm.Id);
                IsAnyPropertyChanged = true;
                // Raised without a null check, so a subscriber must be attached before any device
                // property changes.
                DevicesModified();
            }

            // Runs after a possible rebuild, with the view model that is in Devices now.
            if (e.PropertyName == "TopoAddress")
            {
                OnTopoAddressChanged(deviceVm);
            }
        }

        /// <summary>
        /// Reorders the device in the devices list.
        /// </summary>
        /// <param name="aDevice">Device to sort</param>
        private void OnTopoAddressChanged(DeviceViewModel aDevice)
        {
            int lCurrentPosition = Devices.IndexOf(aDevice);
            var lParentId = aDevice.ParentId;

            //--Only devices with topo address may be sorted.
            List<DeviceViewModel> lDevicesWithTopoAddr = Devices.Where(deviceVm => deviceVm.TopoAddress != "").ToList();
            // Sorting is skipped entirely when any device in the list lacks a topology address.
            if (Devices.Count != lDevicesWithTopoAddr.Count)
            {
                return;
            }

            // Only siblings sharing the same ParentId are compared; the moved device itself is
            // excluded so it can be searched for its slot.
            var lDevices = Devices.Where(deviceVm => (deviceVm != aDevice) && (deviceVm.ParentId == lParentId)).ToList();
            int lDeviceIndex = 0;
            int lNewPosition = lCurrentPosition;
            if ( 0 < lDevices.Count)
            {
                IComparer<DeviceViewModel> lTopoAddrComp = new DeviceViewModelTopoAddressComp();
                lDevices.Sort(lTopoAddrComp);

                lDeviceIndex = lDevices.BinarySearch(aDevice, lTopoAddrComp);
                if (lDeviceIndex < 0)
                {
                    // A negative result is the bitwise complement of the insertion point, e.g.
                    // ~(-3) gives index 2.
                    lDeviceIndex = ~lDeviceIndex;
                }

                if (lDeviceIndex == lDevices.Count)
                {
                    DeviceViewModel lDevice = lDevices.Last<DeviceViewModel>();
                    // Placing after the last sibling: if it sits at index 8, the new position is
                    // 9.
                    lNewPosition = Devices.IndexOf(lDevice) +1;
                }
                else
                {
                    DeviceViewModel lDevice = lDevices[lDeviceIndex];
                    lNewPosition = Devices.IndexOf(lDevice);
                }
            }

            if (lNewPosition != lCurrentPosition)
            {
                // Must be read before the move, while the device still sits at its old position.
                bool lDoubleHeightBranch = this.GetDeviceVisibility(lCurrentPosition);

                //--Need to move; at the new position and remove the device at its old position
                Devices.Insert(lNewPosition, aDevice);
                if (lNewPosition > lCurrentPosition)
                {
                    Devices.RemoveAt(lCurrentPosition);
                    // Removing the old copy shifts the inserted device down by one, hence the
                    // reported position minus one.
                    this.DeviceMoved(lNewPosition - 1, lDoubleHeightBranch);
                }
                else
                {
                    // The insert happened before the old copy, pushing it one position further
                    // down.
                    Devices.RemoveAt(lCurrentPosition + 1);
                    this.DeviceMoved(lNewPosition, lDoubleHeightBranch);
                }
            }

            // Setting true then false raises two notifications so listeners refresh even though
            // the flag ends where it began.
            IsAnyPropertyChanged = true;
            IsAnyPropertyChanged = false;
        }

        /// <summary>
        /// Event handler for device addition or removal triggered by the data model
        /// </summary>
        /// <param name="aDeviceId">id of the device</param>
        /// <param name="aParentId">id of the parent</param>
        /// <param name="aDeviceAdded">true, if device has been added, false to remove device</param>
        /// <param name="aIsScanner">true, if device is scanner</param>
        private void OnDeviceAddedOrRemoved(string aDeviceId, string aParentId, bool aDeviceAdded, bool aIsScanner)
        {
            // Any add or remove rebuilds the full list; the arguments are not used.
            this.UpdateDevices();
            IsAnyPropertyChanged = true;
            DevicesModified();
        }
        #endregion

        #region Subview Support
        /// <summary>
        /// True while inline editing - ie: between BeginningEdit and EditEnding events
        /// </summary>
        public bool IsEditing
        {
            get;
            set;
        }
        /// <summary>
        /// Determines if an inline edit should be allowed
        /// </summary>
        /// <param name="e"></param>
        private void OnBeginningEdit(EditArgs e)
        {
            if (!e.DeviceViewModel.IsEditable || !e.DeviceViewModel.IsEditableProperty(e.PropertyName))
            {
                // Editing is refused for non-editable devices and for properties the device does
                // not allow to edit; IsEditing stays unchanged.
                e.Cancel(true);
                return;
            }
            
            IsEditing = true;
        }

        /// <summary>
        /// Enforces some custom validation rules for the profile
        /// </summary>
        /// <param name="e"></param>
        private void OnEditEnding(EditEndingArgs e)
        {
            // validate the new value
            if (e.PropertyName == "Identifier")
            {
                // Identifiers must be one or more word characters; an empty value is rejected.
                Regex identifierRegex = new Regex(@"^(\w)+$");
                bool isMatch = identifierRegex.IsMatch(e.NewValue);
                if (!isMatch)
                {
                    e.Cancel(true);
                }
            }
            else
            {
                // Every property other than Identifier is checked as a network address.
                if (!EthAddressValidationRule.IsValid(e.NewValue))
                {
                    e.Cancel(true);
                }
            }
            // Cleared even when the edit was cancelled, so the editing state always ends here.
            IsEditing = false;
        }
        #endregion


    }
}
