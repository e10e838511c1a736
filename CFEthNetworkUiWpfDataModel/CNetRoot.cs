using System.Collections.Generic;
using System.Linq;

namespace CFEthNetworkUiWpfDataModel
{
    /// <summary>
    /// The data model of the network: the devices taken from the host, the tree built of them, and
    /// the host's requests passed on to the page through the callbacks.
    /// </summary>
    public static class CNetRoot
    {
        private static INetworkHost sHost;
        private static List<IDevice> sDevices = new List<IDevice>();
        private static bool sIsDataModified;

        private static DevicesModifiedDel sDevicesModified;
        private static DeviceAddedOrRemovedDel sDeviceAddedOrRemoved;
        private static SelectEntryDel sSelectEntry;
        private static FilterBySubtypeDel sFilterBySubtype;

        /// <summary>
        /// Called by the host before the page is initialized.
        /// </summary>
        public static void SetHost(INetworkHost aHost)
        {
            sHost = aHost;
        }

        public static void SetDevicesModifiedCallback(DevicesModifiedDel aCallback)
        {
            sDevicesModified = aCallback;
        }

        public static void SetDeviceAddedOrRemovedCallback(DeviceAddedOrRemovedDel aCallback)
        {
            sDeviceAddedOrRemoved = aCallback;
        }

        public static void SetSelectEntryCallback(SelectEntryDel aCallback)
        {
            sSelectEntry = aCallback;
        }

        public static void SetFilterBySubtypeCallback(FilterBySubtypeDel aCallback)
        {
            sFilterBySubtype = aCallback;
        }

        /// <summary>
        /// Takes the host's devices.
        /// </summary>
        /// <returns>the number of devices, -1 when no host is set</returns>
        public static int Initialize()
        {
            if (sHost == null)
            {
                return -1;
            }

            sDevices = sHost.GetDevices();
            sIsDataModified = false;
            return sDevices.Count;
        }

        /// <summary>
        /// Gives the devices as a forest by ParentId, in the host's order: a device whose parent is
        /// not in the list is a root. First each device's RouterId is set to the Id of the device
        /// whose device or extended address is its gateway address ("" when there is none).
        /// </summary>
        public static List<TreeNode<IDevice>> GetDeviceCollection()
        {
            EthAddressStruct lUnset = new EthAddressStruct();
            foreach (IDevice lDevice in sDevices)
            {
                EthAddressStruct lGateway = lDevice.GatewayAddress;
                IDevice lRouter = lGateway.Equals(lUnset) ? null :
                    sDevices.Find(device => device.IPAddressDevice.Equals(lGateway) || device.IPAddressExtended.Equals(lGateway));
                lDevice.RouterId = lRouter == null ? "" : lRouter.Id;
            }

            Dictionary<string, TreeNode<IDevice>> lNodes = sDevices.ToDictionary(device => device.Id, device => new TreeNode<IDevice>(device));
            List<TreeNode<IDevice>> lRoots = new List<TreeNode<IDevice>>();
            foreach (IDevice lDevice in sDevices)
            {
                TreeNode<IDevice> lParent;
                if (lNodes.TryGetValue(lDevice.ParentId, out lParent))
                {
                    lParent.AddChild(lNodes[lDevice.Id]);
                }
                else
                {
                    lRoots.Add(lNodes[lDevice.Id]);
                }
            }
            return lRoots;
        }

        /// <summary>
        /// Hands all devices to the host and marks the data as modified.
        /// </summary>
        public static void ApplyModifications()
        {
            sHost.ApplyModifications(sDevices);
            sIsDataModified = true;
            if (sDevicesModified != null)
            {
                sDevicesModified();
            }
        }

        /// <summary>
        /// True when modifications were applied since Initialize.
        /// </summary>
        public static bool IsDataModified()
        {
            return sIsDataModified;
        }

        /// <summary>
        /// Forgets the host, its devices, the callbacks and the modified mark.
        /// </summary>
        public static void Release()
        {
            sHost = null;
            sDevices = new List<IDevice>();
            sIsDataModified = false;
            sDevicesModified = null;
            sDeviceAddedOrRemoved = null;
            sSelectEntry = null;
            sFilterBySubtype = null;
        }

        /// <summary>
        /// The host's request to add a device.
        /// </summary>
        public static void AddDevice(IDevice aDevice)
        {
            sDevices.Add(aDevice);
            if (sDeviceAddedOrRemoved != null)
            {
                sDeviceAddedOrRemoved(aDevice.Id, aDevice.ParentId, true, aDevice.IsScanner);
            }
        }

        /// <summary>
        /// The host's request to remove a device with the devices below it. An unknown Id does
        /// nothing.
        /// </summary>
        public static void RemoveDevice(string aDeviceId)
        {
            IDevice lDevice = sDevices.Find(device => device.Id == aDeviceId);
            if (lDevice == null)
            {
                return;
            }

            List<string> lRemovedIds = new List<string> { aDeviceId };
            for (int i = 0; i != lRemovedIds.Count; ++i)
            {
                string lParentId = lRemovedIds[i];
                lRemovedIds.AddRange(sDevices.Where(device => device.ParentId == lParentId).Select(device => device.Id));
            }
            sDevices.RemoveAll(device => lRemovedIds.Contains(device.Id));

            if (sDeviceAddedOrRemoved != null)
            {
                sDeviceAddedOrRemoved(lDevice.Id, lDevice.ParentId, false, lDevice.IsScanner);
            }
        }

        /// <summary>
        /// The host's request to select the entry of a device's property.
        /// </summary>
        public static void SelectEntry(string aDeviceId, string aPropertyName)
        {
            if (sSelectEntry != null)
            {
                sSelectEntry(aDeviceId, aPropertyName);
            }
        }

        /// <summary>
        /// The host's request to show only the devices of a subtype.
        /// </summary>
        public static void FilterBySubtype(SubtypeEnum aSubtype)
        {
            if (sFilterBySubtype != null)
            {
                sFilterBySubtype(aSubtype);
            }
        }
    }
}
