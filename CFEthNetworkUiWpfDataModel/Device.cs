namespace CFEthNetworkUiWpfDataModel
{
    /// <summary>
    /// A device handed in by the host; its state is kept in public fields named after its members.
    /// </summary>
    public class Device : IDevice
    {
        /// <summary>
        /// Must be unique in the list: CNetRoot.GetDeviceCollection builds a dictionary keyed by
        /// Id, and that call throws on a duplicate.
        /// </summary>
        public string mId = "";
        /// <summary>
        /// A value that matches no device's Id makes this device a root of the tree.
        /// </summary>
        public string mParentId = "";
        /// <summary>
        /// CNetRoot.GetDeviceCollection overwrites this on every call, so a value read from the
        /// file does not last.
        /// </summary>
        public string mRouterId = "";
        public string mName = "";
        public string mType = "";
        public SubtypeEnum mSubtype;
        public string mTopoAddress = "";
        public string mTopologicalAddressMask = "";
        public string mIdentifier = "";
        public string mIdentifyingBy = "";
        /// <summary>
        /// Three entries, but only entry 2 is shown, edited, read from the file and written back;
        /// an edit through IP_Address[2] lands here because the array is handed out by reference.
        /// </summary>
        public EthAddressStruct[] mIP_Address = new EthAddressStruct[3];
        public EthAddressStruct mSubnetMask;
        public EthAddressStruct mGatewayAddress;
        /// <summary>
        /// This and the extended address are compared with other devices' gateways to pick a
        /// router.
        /// </summary>
        public EthAddressStruct mIPAddressDevice;
        public EthAddressStruct mIPAddressExtended;
        public bool mDHCP_Enable;
        public EthAddressStruct mNTP_Server_Address;
        public string mNTP_Server_State = "";
        public EthAddressStruct mSNMP_Address;
        public string mProfiles = "";
        public string mHyperlink = "";
        /// <summary>
        /// Sent with the add or remove callback.
        /// </summary>
        public bool mIsScanner;
        public bool mCanBeRouted;
        public bool mHasRoutingFunction;
        public bool mHasExtendedRoutingFunction;
        public bool mIsDeviceReady;
        public bool mIsEditable;

        public string Id { get { return mId; } }
        public string ParentId { get { return mParentId; } }
        public string RouterId { get { return mRouterId; } set { mRouterId = value; } }
        public string Name { get { return mName; } }
        public string Type { get { return mType; } }
        public SubtypeEnum Subtype { get { return mSubtype; } }
        public string TopoAddress { get { return mTopoAddress; } set { mTopoAddress = value; } }
        public string TopologicalAddressMask { get { return mTopologicalAddressMask; } }
        public string Identifier { get { return mIdentifier; } set { mIdentifier = value; } }
        public string IdentifyingBy { get { return mIdentifyingBy; } }
        public EthAddressStruct[] IP_Address { get { return mIP_Address; } }
        public EthAddressStruct SubnetMask { get { return mSubnetMask; } set { mSubnetMask = value; } }
        public EthAddressStruct GatewayAddress { get { return mGatewayAddress; } set { mGatewayAddress = value; } }
        public EthAddressStruct IPAddressDevice { get { return mIPAddressDevice; } }
        public EthAddressStruct IPAddressExtended { get { return mIPAddressExtended; } }
        public bool DHCP_Enable { get { return mDHCP_Enable; } }
        public EthAddressStruct NTP_Server_Address { get { return mNTP_Server_Address; } set { mNTP_Server_Address = value; } }
        public string NTP_Server_State { get { return mNTP_Server_State; } }
        public EthAddressStruct SNMP_Address { get { return mSNMP_Address; } set { mSNMP_Address = value; } }
        public string Profiles { get { return mProfiles; } }
        public string Hyperlink { get { return mHyperlink; } }
        public bool IsScanner { get { return mIsScanner; } }
        public bool CanBeRouted { get { return mCanBeRouted; } }
        public bool HasRoutingFunction { get { return mHasRoutingFunction; } }
        public bool HasExtendedRoutingFunction { get { return mHasExtendedRoutingFunction; } }
        public bool IsDeviceReady { get { return mIsDeviceReady; } }
        public bool IsEditable { get { return mIsEditable; } }
    }

    /// <summary>
    /// A route entry of a router ("Router->1" for the fieldbus network, "Router->2" for the
    /// extended network). It is not editable and has no topo address.
    /// </summary>
    public class RoutingDevice : Device
    {
    }
}
