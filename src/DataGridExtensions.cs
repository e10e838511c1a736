using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace CFEthNetworkUiWpf
{
    /// <summary>
    /// Finds the rows, cells and visual children of the device grid.
    /// </summary>
    static class DataGridExtensions
    {
        /// <summary>
        /// Gives the row container of an item index, generating it first when it is missing.
        /// </summary>
        public static DataGridRow GetRow(this DataGrid aDataGrid, int aIndex)
        {
            DataGridRow lRow = (DataGridRow)aDataGrid.ItemContainerGenerator.ContainerFromIndex(aIndex);
            if (lRow == null)
            {
                aDataGrid.UpdateLayout();
                aDataGrid.ScrollIntoView(aDataGrid.Items[aIndex]);
                lRow = (DataGridRow)aDataGrid.ItemContainerGenerator.ContainerFromIndex(aIndex);
            }
            return lRow;
        }

        /// <summary>
        /// Gives the cell of a row at a column index; null when the row is null or not built.
        /// </summary>
        public static DataGridCell GetCell(this DataGrid aDataGrid, DataGridRow aRow, int aColumn)
        {
            if (aRow == null)
            {
                return null;
            }

            DataGridCellsPresenter lPresenter = aRow.FindVisualChildren<DataGridCellsPresenter>().FirstOrDefault();
            if (lPresenter == null)
            {
                return null;
            }

            DataGridCell lCell = (DataGridCell)lPresenter.ItemContainerGenerator.ContainerFromIndex(aColumn);
            if (lCell == null)
            {
                aDataGrid.ScrollIntoView(aRow.Item, aDataGrid.Columns[aColumn]);
                lCell = (DataGridCell)lPresenter.ItemContainerGenerator.ContainerFromIndex(aColumn);
            }
            return lCell;
        }

        /// <summary>
        /// Gives the row that holds a cell.
        /// </summary>
        public static DataGridRow GetRow(this DataGridCell aCell)
        {
            return DataGridRow.GetRowContainingElement(aCell);
        }

        /// <summary>
        /// Gives every visual descendant of type T, depth first.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(this DependencyObject aParent) where T : DependencyObject
        {
            for (int i = 0; i != VisualTreeHelper.GetChildrenCount(aParent); ++i)
            {
                DependencyObject lChild = VisualTreeHelper.GetChild(aParent, i);
                if (lChild is T)
                {
                    yield return (T)lChild;
                }

                foreach (T lDescendant in lChild.FindVisualChildren<T>())
                {
                    yield return lDescendant;
                }
            }
        }

        /// <summary>
        /// Gives the element of type T under a point of aReference, or null.
        /// </summary>
        public static T TryFindFromPoint<T>(this UIElement aReference, Point aPoint) where T : DependencyObject
        {
            HitTestResult lResult = VisualTreeHelper.HitTest(aReference, aPoint);
            DependencyObject lElement = lResult == null ? null : lResult.VisualHit;
            while (lElement != null && !(lElement is T))
            {
                lElement = VisualTreeHelper.GetParent(lElement);
            }
            return lElement as T;
        }
    }
}
