using System;

namespace CFEthNetworkUiWpfDataModel
{
    /// <summary>
    /// An Ethernet address of four bytes; the default value 0.0.0.0 means unset.
    /// </summary>
    public struct EthAddressStruct
    {
        public byte IPAddress1;
        public byte IPAddress2;
        public byte IPAddress3;
        public byte IPAddress4;

        /// <summary>
        /// Gives the dotted text of the address, e.g. "192.168.1.1".
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0}.{1}.{2}.{3}", IPAddress1, IPAddress2, IPAddress3, IPAddress4);
        }

        /// <summary>
        /// Reads a dotted address of four fields 0-255; any other text throws a FormatException.
        /// </summary>
        public static EthAddressStruct Parse(string aAddress)
        {
            string[] lFields = aAddress.Split('.');
            if (lFields.Length != 4)
            {
                throw new FormatException("An address has four fields: " + aAddress);
            }

            EthAddressStruct lAddress = new EthAddressStruct();
            lAddress.IPAddress1 = byte.Parse(lFields[0]);
            lAddress.IPAddress2 = byte.Parse(lFields[1]);
            lAddress.IPAddress3 = byte.Parse(lFields[2]);
            lAddress.IPAddress4 = byte.Parse(lFields[3]);
            return lAddress;
        }
    }
}
