using System.Globalization;

namespace CFEthNetworkUiWpf
{
    /// <summary>
    /// Validates the text of a network address typed in the grid.
    /// </summary>
    static class EthAddressValidationRule
    {
        /// <summary>
        /// True for a dotted address of four fields 0-255, e.g. "192.168.1.1".
        /// </summary>
        public static bool IsValid(string aAddress)
        {
            string[] lFields = aAddress.Split('.');
            if (lFields.Length != 4)
            {
                return false;
            }

            byte lField;
            foreach (string lText in lFields)
            {
                if (!byte.TryParse(lText, NumberStyles.None, CultureInfo.InvariantCulture, out lField))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
