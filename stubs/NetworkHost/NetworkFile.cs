// Stand-in for the engineering host program: it hands the page the devices of a network file
// and writes them back when the page applies its modifications.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml.Linq;

using CFEthNetworkUiWpfDataModel;

namespace NetworkHost
{
    /// <summary>
    /// A network file: &lt;Network&gt; with one &lt;Device .../&gt; a device, whose attributes are named
    /// as IDevice's members (IP_Address is the address shown, entry 2). An absent attribute leaves
    /// the member unset.
    /// </summary>
    public class NetworkFile : INetworkHost
    {
        private readonly string mPath;

        public NetworkFile(string aPath)
        {
            mPath = aPath;
        }

        public List<IDevice> GetDevices()
        {
            List<IDevice> lDevices = new List<IDevice>();
            foreach (XElement lElement in XDocument.Load(mPath).Root.Elements("Device"))
            {
                Device lDevice = new Device();
                foreach (XAttribute lAttribute in lElement.Attributes())
                {
                    FieldInfo lField = typeof(Device).GetField("m" + lAttribute.Name.LocalName);
                    lField.SetValue(lDevice, Parse(lAttribute.Value, lField.FieldType));
                }
                lDevices.Add(lDevice);
            }
            return lDevices;
        }

        /// <summary>
        /// Writes the devices back to the file, leaving out the members that are unset.
        /// </summary>
        public void ApplyModifications(List<IDevice> aDevices)
        {
            Device lUnset = new Device();
            XElement lNetwork = new XElement("Network");
            foreach (IDevice lDevice in aDevices)
            {
                XElement lElement = new XElement("Device");
                foreach (PropertyInfo lProperty in typeof(IDevice).GetProperties())
                {
                    string lText = Format(lProperty.GetValue(lDevice, null));
                    if (lText != Format(lProperty.GetValue(lUnset, null)))
                    {
                        lElement.SetAttributeValue(lProperty.Name, lText);
                    }
                }
                lNetwork.Add(lElement);
            }
            new XDocument(lNetwork).Save(mPath);
        }

        private static object Parse(string aText, Type aType)
        {
            if (aType == typeof(EthAddressStruct[]))
            {
                EthAddressStruct[] lAddresses = new EthAddressStruct[3];
                lAddresses[2] = EthAddressStruct.Parse(aText);
                return lAddresses;
            }
            if (aType == typeof(EthAddressStruct))
            {
                return EthAddressStruct.Parse(aText);
            }
            if (aType.IsEnum)
            {
                return Enum.Parse(aType, aText);
            }
            return Convert.ChangeType(aText, aType, CultureInfo.InvariantCulture);
        }

        private static string Format(object aValue)
        {
            EthAddressStruct[] lAddresses = aValue as EthAddressStruct[];
            return lAddresses != null ? lAddresses[2].ToString() : Convert.ToString(aValue, CultureInfo.InvariantCulture);
        }
    }
}
