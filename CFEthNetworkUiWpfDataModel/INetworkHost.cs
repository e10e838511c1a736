using System.Collections.Generic;

namespace CFEthNetworkUiWpfDataModel
{
    /// <summary>
    /// What the host program implements: it hands in the devices and takes back their changes.
    /// </summary>
    public interface INetworkHost
    {
        List<IDevice> GetDevices();
        void ApplyModifications(List<IDevice> aDevices);
    }
}
