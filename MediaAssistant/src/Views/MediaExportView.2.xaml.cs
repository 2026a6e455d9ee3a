/*
 * Export window whose DataGrid rows carry an IsMediaChecked flag and whose export button depends
 * on those flags and a vendor name box. Each row check change writes the flag to the MediaRecord
 * behind the row, recomputes the button through ExportButtonStateConverter and ticks or clears the
 * header check box; header changes write the state to every item through reflection. The
 * isUpdatingHeaderCheckBox flag is cleared while a row handler sets the header, so the resulting
 * header event does not rewrite all rows. Editing the vendor name recomputes the button too.
 */
using MediaAssistant.Core.UseCases.MediaManagement;
using MediaAssistant.Printers;
using MediaAssistant.ViewModels;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MediaAssistant.Views
{
    /// <summary>
    /// MediaExportView.xaml‚Ì‘Î‰žƒR[ƒhƒr“€
    /// </summary>
    public partial class MediaExportView : Window
    {
        public MediaExportView(MediaExportViewModel vm)
        {
            this.InitializeComponent();
            // The view model receives this window before it becomes the DataContext.
            vm.Win = this;
            this.DataContext = vm;
        }

        /// <summary>
        /// Filled by DataGrid_Loaded; null until then or when no check box named headerCheckBox is
        /// in the grid's visual tree.
        /// </summary>
        CheckBox checkAll;

        /// <summary>
        /// DataGrid‚ÌLoaded ƒCƒxƒ“ƒgƒnƒ“ƒhƒ‰
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // ”z’u‚³‚ê‚Ä‚¢‚éƒXƒ^ƒCƒ‹’†‚ÌCheckBox‚ðŒŸõ‚·‚é
            checkAll = FindHeaderCheckBox(ExportDataGrid);
        }

        /// <param name="parent">ƒOƒŠƒbƒh</param>
        /// <returns>“Á’èƒ`ƒFƒbƒNƒ{ƒbƒNƒX</returns>
        private CheckBox FindHeaderCheckBox(DependencyObject parent)
        {
            if (parent == null) return null;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                // Depth-first search; the first check box with that exact name in child order is
                // returned.
                if (child is CheckBox checkBox && checkBox.Name == "headerCheckBox")
                {
                    return checkBox;
                }

                var foundCheckBox = FindHeaderCheckBox(child);
                if (foundCheckBox != null)
                {
                    return foundCheckBox;
                }
            }

            return null; // Œ©‚Â‚©‚ç‚È‚©‚Á‚½ê‡
        }

        private void HeaderCheckBox_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            SetAllItemsCheckedState(true);
        }

        private void HeaderCheckBox_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            SetAllItemsCheckedState(false);
        }

        private bool isUpdatingHeaderCheckBox = true;

        private void CheckBox_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            // The row that was clicked is taken from the check box's DataContext. Without a record
            // there, no record changes and the export button is not re-evaluated.
            var selectedMedia = (sender as FrameworkElement)?.DataContext as MediaRecord;

            if (selectedMedia == null)
            {
                return;
            }

            // Set here directly so the button and header checks below already see the new state.
            selectedMedia.IsMediaChecked = true;

            var items = ExportDataGrid.ItemsSource;

            if (items is null)
            {
                return;
            }

            // Recomputed on every row change so the button follows the row just changed.
            exportButton.IsEnabled = ExportButtonStateConverter(items, VendorNameTextBox.Text);

            // The header is ticked only when every item reports true; the first other value leaves
            // it as it is.
            if (headerCheckBox.IsChecked == false)
            {
                if (items is null)
                {
                    return;
                }

                foreach (var item in items)
                {

                    if ((item.GetType().GetProperty("IsMediaChecked").GetValue(item) as bool?) != true)
                    {
                        return;
                    }
                }

                // Cleared so the header's own Checked event skips SetAllItemsCheckedState.
                isUpdatingHeaderCheckBox = false;
                headerCheckBox.IsChecked = true;
                isUpdatingHeaderCheckBox = true;
            }
        }
        private void CheckBox_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            var selectedMedia = (sender as FrameworkElement)?.DataContext as MediaRecord;

            if (selectedMedia is null)
            {
                return;
            }

            selectedMedia.IsMediaChecked = false;

            var items = ExportDataGrid.ItemsSource;

            if (items is null)
            {
                return;
            }

            exportButton.IsEnabled = ExportButtonStateConverter(items, VendorNameTextBox.Text);

            if (headerCheckBox.IsChecked == true)
            {
                if (items is null)
                {
                    return;
                }

                foreach (var item in items)
                {

                    // One item not reporting true is enough to clear the header; rows stay as they
                    // are.
                    if ((item.GetType().GetProperty("IsMediaChecked").GetValue(item) as bool?) != true)
                    {
                        isUpdatingHeaderCheckBox = false;
                        headerCheckBox.IsChecked = false;
                        isUpdatingHeaderCheckBox = true;
                        return;
                    }
                }
            }
        }

        private void InputTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var items = ExportDataGrid.ItemsSource;

            // Without items the button keeps its current state.
            if (items is null)
            {
                return;
            }

            exportButton.IsEnabled = ExportButtonStateConverter(items, VendorNameTextBox.Text);
        }

        private void SetAllItemsCheckedState(bool isChecked)
        {
            // Header CheckBox‚ÌChecked/Unchecked‚ÅŽü‚è‚ÌCheckedChanged‚Ì”­‰Î‚ð–h‚®
            if (!isUpdatingHeaderCheckBox) return;

            var items = ExportDataGrid.ItemsSource;

            if (items is null)
            {
                return;
            }

            foreach (var item in items)
            {
                // PropertyInfo ‚ð‚Á‚Ä‚« true or false ‚ðÝ’è‚·‚é
                PropertyInfo property = item.GetType().GetProperty("IsMediaChecked");
                // Only a property typed exactly bool is written.
                if (property != null && property.PropertyType == typeof(bool))
                {
                    property.SetValue(item, isChecked);
                }
            }

            // Recomputed after the bulk write, before the grid is refreshed.
            exportButton.IsEnabled = ExportButtonStateConverter(items, VendorNameTextBox.Text);

            // ƒf[ƒ^ƒOƒŠƒbƒh‚É•ÏŒX‚ð”½‰f‚³‚¹‚éˆ—
            ExportDataGrid.CommitEdit();
            // Commit then cancel ends any pending cell edit so the refresh below redraws rows with
            // the new flags.
            ExportDataGrid.CancelEdit();
            // s‚ðrefresh
            ExportDataGrid.Items.Refresh();
        }

        /// <summary>
        /// ExportButton‚Ì—L‚è–³‚µ
        /// </summary>
        /// <param name="items"></param>
        /// <param name="textBoxValue"></param>
        /// <returns></returns>
        public bool ExportButtonStateConverter(System.Collections.IEnumerable items, string textBoxValue)
        {
            // Length is checked first: a name over 60 UTF-8 bytes disables export whatever is
            // ticked, for example 61 ASCII letters or 21 three-byte characters.
            if(textBoxValue != null && Encoding.UTF8.GetBytes(textBoxValue).Length > 60)
            {
                return false;
            }

            // True at the first ticked item when the name is not blank; an empty list, no ticked
            // item or a null or blank name gives false. Example: flags false, true with name "ABC"
            // returns true on the second item.
            foreach (var item in items)
            {
                if (((bool)item.GetType().GetProperty("IsMediaChecked").GetValue(item))
                    && (string.IsNullOrWhiteSpace(textBoxValue)== false))

                {
                    return true;
                }
            }

            return false;
        }
    }
}
