/*
 * Two argument objects that each pair a request with a callback taking a DeviceViewModel and a
 * bool: one carries a property name and selected value for visibility, the other a device and
 * expand flag. Constructors set all values once; setters are private.
 */
using CFEthNetworkUiWpfDataModel;
using System;

namespace CFEthNetworkUiWpf
{
	public class VisibilityChangedArgs
	{
		public VisibilityChangedArgs(string aPropertyName, string aSelectedValue, Action<DeviceViewModel, bool> aVisibilityAction)
		{
			PropertyName = aPropertyName;
			SelectedValue = aSelectedValue;
			Visible = aVisibilityAction;
		}
		public string PropertyName { get; private set; }
		public string SelectedValue { get; private set; }
		public Action<DeviceViewModel, bool> Visible { get; private set; }
	}

	public class ExpandCollapseArgs
	{
		public ExpandCollapseArgs(DeviceViewModel aSelectedDevice, bool aExpand, Action<DeviceViewModel, bool> aShowAction)
		{
			SelectedDevice = aSelectedDevice;
			Expand = aExpand;
			Show = aShowAction;
		}

		public DeviceViewModel SelectedDevice { get; private set; }
		/// <summary>
		/// True requests expansion, false requests collapse.
		/// </summary>
		public bool Expand { get; private set; }
		public Action<DeviceViewModel, bool> Show { get; private set; }
	}
}
