namespace CFEthNetworkUiWpfDataModel
{
    /// <summary>
    /// A device of the Ethernet network. Texts are never null (unset is ""), addresses unset are
    /// 0.0.0.0.
    /// </summary>
    public interface IDevice
    {
        string Id { get; }
        string ParentId { get; }
        /// <summary>
        /// Id of the router whose device or extended address is the device's gateway, else "".
        /// </summary>
        string RouterId { get; set; }
        string Name { get; }
        string Type { get; }
        SubtypeEnum Subtype { get; }
        string TopoAddress { get; set; }
        string TopologicalAddressMask { get; }
        string Identifier { get; set; }
        string IdentifyingBy { get; }
        /// <summary>
        /// Three addresses; entry 2 is the address shown for the device.
        /// </summary>
        EthAddressStruct[] IP_Address { get; }
        EthAddressStruct SubnetMask { get; set; }
        EthAddressStruct GatewayAddress { get; set; }
        EthAddressStruct IPAddressDevice { get; }
        EthAddressStruct IPAddressExtended { get; }
        bool DHCP_Enable { get; }
        EthAddressStruct NTP_Server_Address { get; set; }
        string NTP_Server_State { get; }
        EthAddressStruct SNMP_Address { get; set; }
        string Profiles { get; }
        string Hyperlink { get; }
        bool IsScanner { get; }
        bool CanBeRouted { get; }
        bool HasRoutingFunction { get; }
        bool HasExtendedRoutingFunction { get; }
        bool IsDeviceReady { get; }
        bool IsEditable { get; }
    }
}
