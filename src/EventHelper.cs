/*
 * Makes one left mouse press on an editable grid cell focus and select it. The press's original
 * visual source is walked up to its DataGridCell, then up to the owning DataGrid. The grid's
 * selection unit then decides whether the cell or its whole row is selected.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Project_Indexer
{
    public static class EventHelper
    {
        internal static void DataGridPreviewMouseLeftButtonDownEvent(object sender, RoutedEventArgs e)
        {
            var eventArgs = e as MouseButtonEventArgs;
            DependencyObject cell = null;

            if (eventArgs != null)
            {
                var origSource = eventArgs.OriginalSource as DependencyObject;
                // The original source is often a visual nested inside the cell, so parents are
                // climbed until a DataGridCell or the tree's root.
                while (origSource != null && !(origSource is DataGridCell))
                {
                    origSource = VisualTreeHelper.GetParent(origSource);
                }

                cell = origSource;

            }
            DataGridCell datagridCell = null;
            DataGrid dataGrid = null;

            if (cell != null) datagridCell = cell as DataGridCell;
            // find the cell
            if (datagridCell != null && !datagridCell.IsEditing && !datagridCell.IsReadOnly)
            {
                if (!datagridCell.IsFocused)
                {
                    datagridCell.Focus();
                }
                dataGrid = FindVisualParent<DataGrid>(datagridCell);
                if (dataGrid != null)
                {
                    // Cell and CellOrRowHeader units select the single cell; FullRow selects the
                    // row containing it.
                    if (dataGrid.SelectionUnit != DataGridSelectionUnit.FullRow)
                    {
                        if (!datagridCell.IsSelected)
                            datagridCell.IsSelected = true;
                    }
                    else
                    {
                        DataGridRow row = FindVisualParent<DataGridRow>(datagridCell);
                        if (row != null && !row.IsSelected)
                        {
                            row.IsSelected = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks the element itself first, then its ancestors. Returns null when no ancestor of
        /// type T exists or a parent is not a UIElement.
        /// </summary>
        static T FindVisualParent<T>(UIElement element) where T : UIElement
        {
            UIElement parent = element;
            while (parent != null)
            {
                var correctlyTyped = parent as T;
                if (correctlyTyped != null)
                {
                    return correctlyTyped;
                }

                parent = VisualTreeHelper.GetParent(parent) as UIElement;
            }

            return null;
        }
    }
}
