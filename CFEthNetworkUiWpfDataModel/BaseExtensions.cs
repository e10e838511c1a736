namespace CFEthNetworkUiWpfDataModel
{
    public static class BaseExtensions
    {
        /// <summary>
        /// Gives the value of the named public property of an object.
        /// </summary>
        public static object GetValue(this object aObject, string aPropertyName)
        {
            return aObject.GetType().GetProperty(aPropertyName).GetValue(aObject, null);
        }
    }
}
