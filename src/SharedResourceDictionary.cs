using System;
using System.Collections.Generic;
using System.Windows;

namespace CFEthNetworkUiWpf
{
    class SharedResourceDictionary : ResourceDictionary
    {
        /// <summary>
        /// Static cache shared by all instances, so each source Uri is loaded only once per
        /// application.
        /// </summary>
        public static Dictionary<Uri, ResourceDictionary> _sharedDictionaries = new Dictionary<Uri, ResourceDictionary>();

        private Uri _sourceUri;
        public new Uri Source
        {
            get { return this._sourceUri; }
            set
            {
                this._sourceUri = value;
                // The first instance with a given Uri loads and caches itself; later instances
                // merge the cached dictionary instead of loading a new copy.
                if (!_sharedDictionaries.ContainsKey(value))
                {
                    //The dictionary is not yet loaded, load it by setting the
                    //source of the base class
                    base.Source = value;

                    //add it to the cache
                    _sharedDictionaries.Add(value, this);
                }
                else
                {
                    //The dictionary is already loaded, take it from the cache
                    this.MergedDictionaries.Add(_sharedDictionaries[value]);
                }
            }
        }
    } 
}
