using System;

namespace CFEthNetworkUiWpf
{
    /// <summary>
    /// Specifies if an avProperty is visible or not in the config GUI
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false)]
    public class IsVisibleAttribute : Attribute
    {
        /// <summary>
        /// Default constructor. By default the avProperty is visible.
        /// </summary>
        public IsVisibleAttribute() { IsVisible = true; }
        /// <summary>
        /// Constructor indicating if the avProperty is going to be visible or not.
        /// </summary>
        /// <param name="aIsVisible">Is the property visible.</param>
        public IsVisibleAttribute(bool aIsVisible) { IsVisible = aIsVisible; }
        /// <summary>
        /// Gets if the avProperty is visible or not.
        /// </summary>
        public bool IsVisible { get; private set; }
    }
}
