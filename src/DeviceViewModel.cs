/*
 * Wraps one IDevice as a grid row, turning its addresses into dotted text and back. The public
 * properties carrying an IsVisibleAttribute whose IsVisible is true form the columns, sorted once
 * by metadata token; GetPropertyName, GetPropertyIndex and GetPropertyVisualName convert between a
 * column index, a property name and a header text. The setters write straight into the wrapped
 * device, so the changes are in it when CNetRoot passes its devices to the host. TreeLevel and
 * HasChildren do not come from the device; they must be set from outside.
 */
using System.Collections.Generic;
using System.Linq;

using CFEthNetworkUiWpfDataModel;
using GalaSoft.MvvmLight;      // base class for ViewModel

namespace CFEthNetworkUiWpf
{
    /// <summary>
    /// View model of one row of the device tree. The properties marked [IsVisible] are the grid's
    /// columns, in their order; a setter writes the device and raises PropertyChanged.
    /// </summary>
    public class DeviceViewModel : ViewModelBase
    {
        /// <summary>
        /// Names of the visible properties, in declaration order.
        /// </summary>
        private static readonly List<string> sVisiblePropertyNames = typeof(DeviceViewModel).GetProperties()
            .Where(property => property.GetCustomAttributes(typeof(IsVisibleAttribute), false).Cast<IsVisibleAttribute>().Any(attribute => attribute.IsVisible))
            .OrderBy(property => property.MetadataToken)
            .Select(property => property.Name)
            .ToList();

        /// <summary>
        /// The properties that can be edited inline.
        /// </summary>
        private static readonly string[] sEditablePropertyNames =
            { "Identifier", "IP_Address", "SubnetMask", "GatewayAddress", "NTP_Server_Address", "SNMP_Address" };

        /// <summary>
        /// The setters keep no values of their own; every edit goes into this device.
        /// </summary>
        private readonly IDevice mDevice;
        /// <summary>
        /// Stays 0 until the setter is called.
        /// </summary>
        private int mTreeLevel;

        public DeviceViewModel(IDevice aDevice)
        {
            mDevice = aDevice;
        }

        public IDevice Device
        {
            get { return mDevice; }
        }

        #region Visible properties

        [IsVisible]
        public string Name
        {
            get { return mDevice.Name; }
        }

        [IsVisible]
        public string Type
        {
            get { return mDevice.Type; }
        }

        [IsVisible]
        public string Subtype
        {
            // Route entries have the subtype None, so their cell is blank.
            get { return SubtypeEnumExt.ToString(mDevice.Subtype); }
        }

        [IsVisible]
        public string TopoAddress
        {
            get { return mDevice.TopoAddress; }
            // Has a setter but is not in sEditablePropertyNames, so IsEditableProperty gives false
            // for it.
            set { mDevice.TopoAddress = value; RaisePropertyChanged("TopoAddress"); }
        }

        [IsVisible]
        public string Identifier
        {
            get { return mDevice.Identifier; }
            set { mDevice.Identifier = value; RaisePropertyChanged("Identifier"); }
        }

        [IsVisible]
        public string IdentifyingBy
        {
            get { return mDevice.IdentifyingBy; }
        }

        [IsVisible]
        public string IP_Address
        {
            // Only entry 2 of the three is shown; entries 0 and 1 are neither read nor written
            // here.
            get { return mDevice.IP_Address[2].ToString(); }
            // Parse throws FormatException before anything is stored, so bad text leaves the
            // device as it was and raises no change.
            set { mDevice.IP_Address[2] = EthAddressStruct.Parse(value); RaisePropertyChanged("IP_Address"); }
        }

        [IsVisible]
        public string SubnetMask
        {
            get { return mDevice.SubnetMask.ToString(); }
            set { mDevice.SubnetMask = EthAddressStruct.Parse(value); RaisePropertyChanged("SubnetMask"); }
        }

        [IsVisible]
        public string GatewayAddress
        {
            get { return mDevice.GatewayAddress.ToString(); }
            set { mDevice.GatewayAddress = EthAddressStruct.Parse(value); RaisePropertyChanged("GatewayAddress"); }
        }

        [IsVisible]
        public bool DHCP_Enable
        {
            get { return mDevice.DHCP_Enable; }
        }

        [IsVisible]
        public string NTP_Server_Address
        {
            get { return mDevice.NTP_Server_Address.ToString(); }
            set { mDevice.NTP_Server_Address = EthAddressStruct.Parse(value); RaisePropertyChanged("NTP_Server_Address"); }
        }

        [IsVisible]
        public string NTP_Server_State
        {
            get { return mDevice.NTP_Server_State; }
        }

        [IsVisible]
        public string SNMP_Address
        {
            get { return mDevice.SNMP_Address.ToString(); }
            set { mDevice.SNMP_Address = EthAddressStruct.Parse(value); RaisePropertyChanged("SNMP_Address"); }
        }

        [IsVisible]
        public string Profiles
        {
            get { return mDevice.Profiles; }
        }

        [IsVisible]
        public string Hyperlink
        {
            get { return mDevice.Hyperlink; }
        }

        #endregion

        /// <summary>
        /// Not columns: read-only values that the grid logic can use without reaching the device.
        /// </summary>
        public string Id
        {
            get { return mDevice.Id; }
        }

        public string ParentId
        {
            get { return mDevice.ParentId; }
        }

        public string RouterId
        {
            get { return mDevice.RouterId; }
        }

        public string TopologicalAddressMask
        {
            get { return mDevice.TopologicalAddressMask; }
        }

        public string IPAddressDevice
        {
            get { return mDevice.IPAddressDevice.ToString(); }
        }

        public string IPAddressExtended
        {
            get { return mDevice.IPAddressExtended.ToString(); }
        }

        public bool IsScanner
        {
            get { return mDevice.IsScanner; }
        }

        public bool CanBeRouted
        {
            get { return mDevice.CanBeRouted; }
        }

        public bool HasRoutingFunction
        {
            get { return mDevice.HasRoutingFunction; }
        }

        public bool HasExtendedRoutingFunction
        {
            get { return mDevice.HasExtendedRoutingFunction; }
        }

        public bool IsDeviceReady
        {
            get { return mDevice.IsDeviceReady; }
        }

        public bool IsEditable
        {
            get { return mDevice.IsEditable; }
        }

        /// <summary>
        /// True when the device has a gateway address, i.e. it is reached through a router.
        /// </summary>
        public bool IsRouted
        {
            get { return GatewayAddress != "0.0.0.0"; }
        }

        /// <summary>
        /// True for a route entry of a router.
        /// </summary>
        public bool IsRouteur
        {
            // A type test, so a class derived from RoutingDevice counts as well.
            get { return mDevice is RoutingDevice; }
        }

        /// <summary>
        /// Depth of the row in the tree; a change is raised like the device's properties.
        /// </summary>
        public int TreeLevel
        {
            get { return mTreeLevel; }
            // Raises the change even when the value is the same as before.
            set { mTreeLevel = value; RaisePropertyChanged("TreeLevel"); }
        }

        /// <summary>
        /// Raises no PropertyChanged, so a binding does not see a later change.
        /// </summary>
        public bool HasChildren { get; set; }

        public bool IsEditableProperty(string aPropertyName)
        {
            // An exact, case-sensitive match; every name in the list is also a visible column.
            return sEditablePropertyNames.Contains(aPropertyName);
        }

        public static string GetPropertyName(int aIndex)
        {
            // Throws ArgumentOutOfRangeException for an index below 0 or past the last column.
            return sVisiblePropertyNames[aIndex];
        }

        /// <returns>the column of the property, -1 when it is not visible</returns>
        public static int GetPropertyIndex(string aPropertyName)
        {
            // Properties that are not columns, such as "Id", give -1.
            return sVisiblePropertyNames.IndexOf(aPropertyName);
        }

        /// <summary>
        /// Gives the column header of a visible property, from Properties/Resources.resx.
        /// </summary>
        public static string GetPropertyVisualName(int aIndex)
        {
            // Gives null when the resource file has no entry for that name; an index out of range
            // throws as in GetPropertyName.
            return Properties.Resources.ResourceManager.GetString(GetPropertyName(aIndex), Properties.Resources.Culture);
        }
    }
}
