namespace CFEthNetworkUiWpfDataModel
{
    /// <summary>
    /// Subtype of a device; None is the subtype of the route entries of a router.
    /// </summary>
    public enum SubtypeEnum
    {
        None,
        CPU,
        CRA,
        Router,
        Switch,
        Scanner
    }

    public static class SubtypeEnumExt
    {
        /// <summary>
        /// Gives the text shown in the Subtype column: the member's name, "" for None.
        /// </summary>
        public static string ToString(SubtypeEnum aSubtype)
        {
            return aSubtype == SubtypeEnum.None ? "" : aSubtype.ToString();
        }
    }
}
