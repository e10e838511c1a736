using System.Windows;
using System.Windows.Controls;

namespace CFEthNetworkUiWpf
{
    /// <summary>
    /// Shows or collapses the row of a device in a DataGrid.
    /// </summary>
    public class VisibilityFunctor
    {
        private readonly DataGrid mDataGrid;

        public VisibilityFunctor(DataGrid aDataGrid)
        {
            mDataGrid = aDataGrid;
        }

        public void Action(DeviceViewModel aDevice, bool aVisible)
        {
            DataGridRow lRow = mDataGrid.GetRow(mDataGrid.Items.IndexOf(aDevice));
            lRow.Visibility = aVisible ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
