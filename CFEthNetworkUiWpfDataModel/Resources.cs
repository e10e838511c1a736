using System.Resources;

namespace CFEthNetworkUiWpfDataModel
{
    /// <summary>
    /// The texts of the data model, from Resources.resx.
    /// </summary>
    public static class Resources
    {
        private static readonly ResourceManager sResourceManager = new ResourceManager("CFEthNetworkUiWpfDataModel.Resources", typeof(Resources).Assembly);

        public static string GetString(string aName)
        {
            return sResourceManager.GetString(aName);
        }
    }
}
