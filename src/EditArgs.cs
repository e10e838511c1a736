using System;


namespace CFEthNetworkUiWpf
{
    /// <summary>
    /// Argument passed when a edit is requested
    /// </summary>
    public class EditArgs
    {
        /// <summary>
        /// The cancel action is stored as given and may be null. The meaning of its bool argument
        /// is decided by whoever supplies it.
        /// </summary>
        public EditArgs(DeviceViewModel aDeviceVM, string aPropertyName, Action<bool> aCancelAction)
        {
            DeviceViewModel = aDeviceVM;
            PropertyName = aPropertyName;
            Cancel = aCancelAction;
        }

        /// <summary>
        /// Device view model corresponding to the record
        /// </summary>
        public DeviceViewModel DeviceViewModel { get; private set; }

        /// <summary>
        /// Property name
        /// </summary>
        public string PropertyName { get; private set; }

        /// <summary>
        /// Action to undo the changes
        /// </summary>
        public Action<bool> Cancel { get; private set; }
    }
}
