/*
 * User control whose search-result grid lists records, with a check box on each row and a header
 * check box that checks or clears every row. A row check, a header toggle or a click anywhere on a
 * row updates the records' IsMediaChecked flags, brings the header in line with the rows, and then
 * copies the checked records into the grid's selection; Up, Down and Tab keys repeat that copying.
 * The headerCheckBox field is filled when the grid loads, and the isUpdatingHeaderCheckBox flag
 * stops header changes made by code from rewriting every row.
 */
using MediaAssistant.Core.Entities;
using MediaAssistant.ViewModels;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;

namespace MediaAssistant.Views
{
    /// <summary>
    /// Interaction logic for MediaDownloadView.xaml
    /// </summary>
    public partial class MediaDownloadView : UserControl
    {
        private bool isUpdatingHeaderCheckBox = true;
        /// <summary>
        /// Null until DataGrid_Loaded finds it; ToggleHeaderCheckBox reads it, so the row handlers
        /// rely on the grid having loaded first.
        /// </summary>
        private CheckBox? headerCheckBox; // To Hold the Header Checkbox references
        public MediaDownloadView()
        {
            InitializeComponent();
        }
        private void DataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            headerCheckBox = FindHeaderCheckBox(dgSearchResult);
            // The key handler is attached to each row as its container is generated.
            dgSearchResult.LoadingRow -= DgSearchResult_LoadingRow;
            dgSearchResult.LoadingRow += DgSearchResult_LoadingRow;
        }


        private CheckBox? FindHeaderCheckBox(DependencyObject parent)
        {
            // Depth-first search returning the first CheckBox named headerCheckBox below parent,
            // or null if there is none.
            if (parent == null) return null;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is CheckBox checkBox && checkBox.Name == "headerCheckBox")
                    return checkBox;

                var result = FindHeaderCheckBox(child);
                if (result != null) return result;
            }
            return null;
        }



        #region Row Select Event
        // Handle DataGridRow
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            ToggleHeaderCheckBox();
            SelectCheckedItems();
        }
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            ToggleHeaderCheckBox();
            SelectCheckedItems();
        }

        // Handle HeaderCheckBox
        private void HeaderCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            SetAllItemsCheckedState(true);
            SelectCheckedItems();
        }

        private void HeaderCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            SetAllItemsCheckedState(false);
            SelectCheckedItems();
        }

        /// <summary>
        /// Returns at once while ToggleHeaderCheckBox is setting the header, so a header flipped to
        /// match the rows never rewrites them.
        /// </summary>
        private void SetAllItemsCheckedState(bool isChecked)
        {
            // Disable Event Handler
            if (!isUpdatingHeaderCheckBox) return;

            // Get Datacontext
            IEnumerable? collection = dgSearchResult.ItemsSource;
            if (collection == null) return;


            // Set isChecked
            foreach (var item in collection)
            {
                // Any item with a bool IsMediaChecked property is updated through reflection;
                // items lacking it are skipped.
                PropertyInfo property = item.GetType().GetProperty("IsMediaChecked");
                if (property != null && property.PropertyType == typeof(bool))
                {
                    property.SetValue(item, isChecked);
                }
            }


            // Ending any pending cell edit first lets Items.Refresh run, since it throws during an
            // edit transaction.
            dgSearchResult.CommitEdit();
            dgSearchResult.CancelEdit();
            dgSearchResult.Items.Refresh();
        }




        /// <summary>
        /// Row content was clicked Event
        /// </summary>
        private void DataGridRow_Click(object sender, MouseButtonEventArgs e)
        {
            var originalSource = e.OriginalSource as DependencyObject;

            // Ignore clicks on buttons, column headers and scroll bars
            if (IsParentOfType<Button>(originalSource) ||
                IsParentOfType<DataGridColumnHeader>(originalSource) ||
                IsParentOfType<ScrollBar>(originalSource))
                return;

            // Extract DataGridRow
            DataGridRow? dgr = ItemsControl.ContainerFromElement((DataGrid)sender, originalSource) as DataGridRow;

            // Clicks outside any row give no container, and items other than SearchRecord are
            // ignored.
            if (dgr?.Item is not SearchRecord firmware) return;

            // Update isChecked
            firmware.IsMediaChecked = !firmware.IsMediaChecked;

            // The flag is toggled on the record itself, so the grid is refreshed to show the new
            // check.
            dgSearchResult.Items.Refresh();

            // Update header checkbox
            ToggleHeaderCheckBox();
            SelectCheckedItems();
        }

        /// <summary>
        /// Returns true when start or one of its visual parents is of type T.
        /// </summary>
        private static bool IsParentOfType<T>(DependencyObject start) where T : DependencyObject
        {
            // Checks start itself as well as each visual parent, so a click inside a button's
            // content counts as a click on the button.
            for (DependencyObject? current = start; current != null; current = VisualTreeHelper.GetParent(current))
            {
                if (current is T) return true;
            }
            return false;
        }

        /// <summary>
        /// Makes the selection equal the set of checked SearchRecord rows, adding checked ones and
        /// removing the rest.
        /// </summary>
        private void SelectCheckedItems()
        {
            IEnumerable? collection = dgSearchResult.ItemsSource;
            if (collection == null) return;

            foreach (var item in collection)
            {
                if (item is not SearchRecord row) continue;

                if (row.IsMediaChecked)
                {
                    dgSearchResult.SelectedItems.Add(row);
                }
                else
                {
                    dgSearchResult.SelectedItems.Remove(row);
                }
            }
        }

        /// <summary>
        /// Set header checkbox
        /// </summary>
        private void ToggleHeaderCheckBox()
        {
            IEnumerable? collection = dgSearchResult.ItemsSource;
            if (collection == null) return;


            // Checked header: any unchecked row clears it. Unchecked header: it is set only when
            // every row is checked, which includes an empty list.
            if (headerCheckBox.IsChecked == true)
            {
                foreach (var item in collection)
                {
                    bool? isChecked = item.GetType().GetProperty("IsMediaChecked").GetValue(item) as bool?;

                    if (isChecked != true)
                    {
                        // Clearing the flag around the change keeps HeaderCheckBox_Unchecked from
                        // unchecking the rows that are still checked.
                        isUpdatingHeaderCheckBox = false;
                        headerCheckBox.IsChecked = false;
                        isUpdatingHeaderCheckBox = true;
                        return;
                    }
                }
            }
            else
            {
                foreach (var item in collection)
                {
                    bool? isChecked = item.GetType().GetProperty("IsMediaChecked").GetValue(item) as bool?;

                    if (isChecked != true)
                    {
                        return;
                    }
                }

                isUpdatingHeaderCheckBox = false;
                headerCheckBox.IsChecked = true;
                isUpdatingHeaderCheckBox = true;
            }
        }
        #endregion

        private void DgSearchResult_LoadingRow(object? sender, DataGridRowEventArgs e)
        {
            e.Row.KeyUp -= DataGrid_KeyUp;
            e.Row.KeyUp += DataGrid_KeyUp;
        }
        private void DataGrid_KeyUp(object? sender, KeyEventArgs e)
        {
            // Only Up, Down and Tab restore the selection.
            if (e.Key != Key.Up && e.Key != Key.Down && e.Key != Key.Tab) return;

            if (dgSearchResult.SelectedItem is not SearchRecord row) return;

            // The checked rows are selected again first, then the row the key moved to is added so
            // it stays selected as well.
            SelectCheckedItems();

            dgSearchResult.SelectedItems.Add(row);
        }
    }
}
