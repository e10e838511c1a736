namespace CFEthNetworkUiWpf
{
    /// <summary>
    /// Converts a topological address to a number that orders the devices by topology.
    /// </summary>
    static class TopoAddTopoOrderConv
    {
        /// <summary>
        /// Reads the address's decimal fields as one mixed-radix number, field i's radix being the
        /// mask's field i + 1; missing address fields count 0. Under "255.15.15", 1.2.3 gives 291,
        /// which is below 1.10.0 (416) and 2.0.0 (512).
        /// </summary>
        /// <param name="aTopoAddress">Address, e.g. "1.2.3"</param>
        /// <param name="aMask">Mask of the address, e.g. "255.15.15"</param>
        /// <param name="aDividerCount">Number of '.' in the address</param>
        public static uint Convert(string aTopoAddress, string aMask, out uint aDividerCount)
        {
            string[] lFields = aTopoAddress.Split('.');
            string[] lMaskFields = aMask.Split('.');
            aDividerCount = (uint)(lFields.Length - 1);

            uint lOrder = 0;
            for (int i = 0; i != lMaskFields.Length; ++i)
            {
                uint lField = i < lFields.Length ? uint.Parse(lFields[i]) : 0;
                lOrder = lOrder * (uint.Parse(lMaskFields[i]) + 1) + lField;
            }
            return lOrder;
        }
    }
}
