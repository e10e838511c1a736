/*
 * Carries the proposed text of an inline edit, with the device, property name and cancel callback
 * passed on to the base arguments.
 */
using System;

namespace CFEthNetworkUiWpf
{
    /// <summary>
    /// Arguments of the End Edit command
    /// </summary>
    public class EditEndingArgs : EditArgs
    {
        public EditEndingArgs(DeviceViewModel aDeviceVM, string aPropertyName, string aNewValue, Action<bool> aCancelAction)
            : base(aDeviceVM, aPropertyName, aCancelAction)
        {
            NewValue = aNewValue;
        }
        public string NewValue { get; private set;}
    }

}
