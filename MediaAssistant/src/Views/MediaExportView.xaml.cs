/*
 * Export window listing media records in a grid, with a check box on each row and a header check
 * box that checks or clears them all. Row checks, header toggles and row clicks all update the
 * records' IsMediaChecked flags, bring the header in line with the rows, and copy the checked
 * records into the grid's selection. The export button is enabled only while the vendor name is
 * non-blank, at most 60 UTF-8 bytes long, and at least one row is checked. The shared
 * isUpdatingHeaderCheckBox flag stops header changes made by code from rewriting every row.
 */
using MediaAssistant.Core.UseCases.MediaManagement;
using MediaAssistant.ViewModels;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace MediaAssistant.Views
{
    /// <summary>
    /// Interaction logic for MediaExportView.xaml
    /// </summary>
    public partial class MediaExportView : Window
    {
        /// <summary>
        /// Stays true except while ToggleHeaderCheckBox changes the header itself. While it is
        /// false, SetAllItemsCheckedState returns at once, so a header change caused by a single
        /// row never rewrites every row's flag.
        /// </summary>
        private bool isUpdatingHeaderCheckBox = true;
        /// <summary>
        /// Header check box found by the visual-tree search once the grid has loaded; the handlers
        /// below act on the element named headerCheckBox.
        /// </summary>
        private CheckBox? checkAll;
        public MediaExportView(MediaExportViewModel vm)
        {
            InitializeComponent();
            vm.Win = this;
            DataContext = vm;

        }

        /// <summary>
        /// Gets the check all checkbox. 
        /// </summary>
        private void DataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            checkAll = FindHeaderCheckBox(ExportDataGrid);
            ExportDataGrid.LoadingRow += ExportDataGrid_LoadingRow;
        }

        /// <summary>
        /// Finds checkbox in header.
        /// </summary>
        private CheckBox? FindHeaderCheckBox(DependencyObject? parent)
        {
            // Depth-first search that returns the first CheckBox named headerCheckBox, testing
            // each child before descending into it, or null when there is none.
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

        /// <summary>
        /// Header CheckBox Checked Event.
        /// </summary>
        private void HeaderCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            SetAllItemsCheckedState(true);
            SelectCheckedItems();
        }

        // Handle HeaderCheckBox
        private void HeaderCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            SetAllItemsCheckedState(false);
            SelectCheckedItems();
        }

        // Handle DataGridRow CheckBox
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Steps run in this order: bring the header in line with the rows, re-evaluate the
            // export button, then copy the checks into the selection.
            ToggleHeaderCheckBox();
            exportButton.IsEnabled = ExportButtonStateConverter(VendorNameTextBox.Text);
            SelectCheckedItems();
        }
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            ToggleHeaderCheckBox();
            exportButton.IsEnabled = ExportButtonStateConverter(VendorNameTextBox.Text);
            SelectCheckedItems();
        }

        private void InputTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            exportButton.IsEnabled = ExportButtonStateConverter(VendorNameTextBox.Text);
        }


        private void SetAllItemsCheckedState(bool isChecked)
        {
            // Disable Event Handler
            if (!isUpdatingHeaderCheckBox) return;

            // Get Datacontext
            IEnumerable? collection = ExportDataGrid.ItemsSource;
            if (collection == null) return;


            // Set isChecked
            foreach (var item in collection)
            {
                // Items are set through reflection, so any item with a bool IsMediaChecked
                // property is updated and items without one are skipped.
                PropertyInfo property = item.GetType().GetProperty("IsMediaChecked");
                if (property != null && property.PropertyType == typeof(bool))
                {
                    property.SetValue(item, isChecked);
                }
            }
            exportButton.IsEnabled = ExportButtonStateConverter(VendorNameTextBox.Text);
            // Committing and then cancelling ends any pending cell edit, since Items.Refresh
            // throws while the grid is in an edit transaction.
            ExportDataGrid.CommitEdit();
            ExportDataGrid.CancelEdit();
            ExportDataGrid.Items.Refresh();
        }

        /// <summary>
        /// Return true when the vendor name is valid and at least one item is checked.
        /// </summary>
        /// <param name="textBoxValue">Vendor name entered by the user.</param>
        public bool ExportButtonStateConverter(string? textBoxValue)
        {
            // Check VendorName
            if (textBoxValue != null)
            {
                // The limit counts UTF-8 bytes, as the vendor name dialog does: 60 ASCII letters
                // pass, while 21 three-byte characters (63 bytes) fail.
                byte[] asciiBytes = System.Text.Encoding.UTF8.GetBytes(textBoxValue);
                if (asciiBytes.Length > 60)
                {
                    return false;
                }
            }


            // Get Datacontext
            IEnumerable? collection = ExportDataGrid.ItemsSource;
            if (collection == null) return false;

            // Check check status
            foreach (var item in collection)
            {
                // Returns true at the first checked item when the name is non-blank; a blank or
                // whitespace name makes every item fail. Example: name Acme with rows checked
                // false, true returns true at the second row.
                if ((bool?)item.GetType().GetProperty("IsMediaChecked").GetValue(item) == true
                    && string.IsNullOrWhiteSpace(textBoxValue) == false)
                {
                    return true;
                }
            }

            return false;
        }



        /// <summary>
        /// Row content was clicked Event
        /// </summary>
        private void DataGridRow_Click(object sender, MouseButtonEventArgs e)
        {
            // A click anywhere in a row toggles its check, except on buttons, column headers and
            // scroll bars.
            var originalSource = e.OriginalSource as DependencyObject;

            // Ignore clicks on buttons, column headers and scroll bars
            if (IsParentOfType<Button>(originalSource) ||
                IsParentOfType<DataGridColumnHeader>(originalSource) ||
                IsParentOfType<ScrollBar>(originalSource))
                return;

            // Extract DataGridRow
            DataGridRow? dgr = ItemsControl.ContainerFromElement((DataGrid)sender, originalSource) as DataGridRow;

            if (dgr?.Item is not MediaRecord row) return;

            // Update isChecked
            row.IsMediaChecked = !row.IsMediaChecked;

            // The flag is changed on the record directly, so the grid is refreshed to show the new
            // check state.
            ExportDataGrid.Items.Refresh();

            // Update header checkbox
            ToggleHeaderCheckBox();
            SelectCheckedItems();
        }

        /// <summary>
        /// Returns true when start or one of its visual parents is of type T.
        /// </summary>
        private static bool IsParentOfType<T>(DependencyObject start) where T : DependencyObject
        {
            // Walks from start itself up through its visual parents, so a click on a button's
            // inner content still counts as a click on the button.
            for (DependencyObject? current = start; current != null; current = VisualTreeHelper.GetParent(current))
            {
                if (current is T) return true;
            }
            return false;
        }

        /// <summary>
        /// Makes the grid selection match the checked rows: checked records are added, unchecked
        /// ones removed, and other item types left alone.
        /// </summary>
        private void SelectCheckedItems()
        {
            IEnumerable? collection = ExportDataGrid.ItemsSource;
            if (collection == null) return;

            foreach (var item in collection)
            {
                if (item is not MediaRecord row) continue;

                if (row.IsMediaChecked)
                {
                    ExportDataGrid.SelectedItems.Add(row);
                }
                else
                {
                    ExportDataGrid.SelectedItems.Remove(row);
                }
            }
        }

        /// <summary>
        /// Set header checkbox
        /// </summary>
        private void ToggleHeaderCheckBox()
        {
            IEnumerable? collection = ExportDataGrid.ItemsSource;
            if (collection == null) return;


            // When the header is checked, one unchecked row clears it. When it is unchecked, it is
            // set only after every row is found checked, so an empty list also sets it.
            if (headerCheckBox.IsChecked == true)
            {
                foreach (var item in collection)
                {
                    bool? isChecked = item.GetType().GetProperty("IsMediaChecked").GetValue(item) as bool?;

                    if (isChecked != true)
                    {
                        // The flag is cleared around the change so the header's Unchecked handler
                        // leaves the rows alone. Example: with three rows checked, unchecking the
                        // second clears the header while the first and third stay checked.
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

        private void ExportDataGrid_LoadingRow(object? sender, DataGridRowEventArgs e)
        {
            e.Row.KeyUp -= DataGrid_KeyUp;
            e.Row.KeyUp += DataGrid_KeyUp;
        }

        private void DataGrid_KeyUp(object? sender, KeyEventArgs e)
        {
            // Only Up, Down and Tab restore the selection.
            if (e.Key != Key.Up && e.Key != Key.Down && e.Key != Key.Tab) return;

            if (ExportDataGrid.SelectedItem is not MediaRecord row) return;

            // The checked rows are selected again first, then the newly current row is added on
            // top of them.
            SelectCheckedItems();

            ExportDataGrid.SelectedItems.Add(row);
        }
    }
}
