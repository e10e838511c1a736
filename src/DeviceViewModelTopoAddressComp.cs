using System;
using System.Collections.Generic;


namespace CFEthNetworkUiWpf
{
    // Comparers used to customize the sort done when sorting columns in tables

    internal class DeviceViewModelTopoAddressComp : IComparer<DeviceViewModel>
    {
        /// <summary>
        /// Orders view models by their device's TopoAddress only. Either argument being null, or
        /// having a null Device, throws.
        /// </summary>
        public int Compare(DeviceViewModel aDeviceViewModel1, DeviceViewModel aDeviceViewModel2)
        {
            return aDeviceViewModel1.Device.TopoAddress.CompareTo(aDeviceViewModel2.Device.TopoAddress);
        }
    }
}
