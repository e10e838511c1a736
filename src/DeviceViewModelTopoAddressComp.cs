using System;
using System.Collections.Generic;


namespace CFEthNetworkUiWpf
{
    // Comparers used to customize the sort done when sorting columns in tables

    /// <summary>
    /// Orders devices by the numeric topology order rather than by the address text, so sorting
    /// follows the network topology.
    /// </summary>
    class DeviceViewModelTopoAddressComp : IComparer<DeviceViewModel>
    {
        /// <summary>
        /// Compares the topo addresses of two devices.
        /// </summary>
        /// <param name="aDevice1">First device</param>
        /// <param name="aDevice2">Second device</param>
        /// <returns>-1,0,1</returns>
        public int Compare(DeviceViewModel aDevice1, DeviceViewModel aDevice2)
        {
            if (null == aDevice1 &&  null == aDevice2)
            {
                return 0;
            }

            // A null device sorts before any real device; two nulls compare equal.
            if (null == aDevice1)
            {
                return -1;
            }

            if (null == aDevice2)
            {
                return 1;
            }

            if (aDevice1.TopoAddress == aDevice2.TopoAddress)
            {
                return 0;
            }

            uint lDividerCount;

            uint lTopoOrder1 = TopoAddTopoOrderConv.Convert(aDevice1.TopoAddress, aDevice1.TopologicalAddressMask, out lDividerCount);
            uint lTopoOrder2 = TopoAddTopoOrderConv.Convert(aDevice2.TopoAddress, aDevice2.TopologicalAddressMask, out lDividerCount);

            // Two different addresses of the same order, such as 1.2 and 1.2.0, compare equal.
            return lTopoOrder1 < lTopoOrder2 ? -1 : (lTopoOrder1 > lTopoOrder2 ? 1 : 0);
        }
    }
}
