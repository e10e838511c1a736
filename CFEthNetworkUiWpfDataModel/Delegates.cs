namespace CFEthNetworkUiWpfDataModel
{
    /// <summary>
    /// Signals that the devices of the network were modified.
    /// </summary>
    public delegate void DevicesModifiedDel();

    /// <summary>
    /// Signals that a device was added to or removed from the network.
    /// </summary>
    public delegate void DeviceAddedOrRemovedDel(string aDeviceId, string aParentId, bool aDeviceAdded, bool aIsScanner);

    /// <summary>
    /// Asks for the entry of a device's property to be selected.
    /// </summary>
    public delegate void SelectEntryDel(string aDeviceId, string aPropertyName);

    /// <summary>
    /// Asks for the devices to be filtered by their subtype.
    /// </summary>
    public delegate void FilterBySubtypeDel(SubtypeEnum aSubtype);

    /// <summary>
    /// Tells whether the device shown at a row is visible.
    /// </summary>
    public delegate bool GetDeviceVisibilityDel(int aRowIndex);

    /// <summary>
    /// Signals that a device was moved to a row, with the visibility it must keep there.
    /// </summary>
    public delegate void DeviceMovedDel(int aRowIndex, bool aVisible);
}
