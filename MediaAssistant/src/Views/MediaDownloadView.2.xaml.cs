/*
 * Keeps a DataGrid's header select-all check box and the IsMediaChecked flag of each row item in
 * step. When the grid loads, its visual tree is searched for a check box named headerCheckBox,
 * which is cached; the row handlers then read that field, so they need the grid loaded first. Row
 * check changes tick or clear the header, and header changes write the new state to the items
 * through reflection. The isUpdatingHeaderCheckBox flag is cleared while a row handler sets the
 * header, so that header event does not rewrite every row.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MediaAssistant.Views
{
    /// <summary>
    /// MediaDownloadView.xaml‚Ì‘Î‰žƒR[ƒhƒr“€
    /// </summary>
    public partial class MediaDownloadView : UserControl
    {
        /// <summary>
        /// Null until DataGrid_Loaded finds it; stays null if no matching check box is in the
        /// grid's visual tree.
        /// </summary>
        private CheckBox headerCheckBox;

        public MediaDownloadView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// DataGrid‚ÌLoaded ƒCƒxƒ“ƒgƒnƒ“ƒhƒ‰
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // ”z’u‚³‚ê‚Ä‚¢‚éƒXƒ^ƒCƒ‹’†‚ÌCheckBox‚ðŒŸõ‚·‚é
            headerCheckBox = FindHeaderCheckBox(dgSearchResult);
        }

        /// <param name="parent">ƒOƒŠƒbƒh</param>
        /// <returns>“Á’èƒ`ƒFƒbƒNƒ{ƒbƒNƒX</returns>
        private CheckBox FindHeaderCheckBox(DependencyObject parent)
        {
            if (parent == null) return null;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                // Depth-first: a child is tested, then its own subtree, before the next sibling,
                // so the first match in that order wins.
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

            return null;
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Only an unchecked header can need ticking; it is ticked once every item reports
            // true, and an empty source also ticks it because the loop never returns.
            if (headerCheckBox.IsChecked == false)
            {
                var items = dgSearchResult.ItemsSource;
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
                // Cleared so the HeaderCheckBox_Checked raised by the next line returns early
                // instead of setting all rows.
                isUpdatingHeaderCheckBox = false;
                headerCheckBox.IsChecked = true;
                isUpdatingHeaderCheckBox = true;
            }
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (headerCheckBox.IsChecked == true)
            {
                var items = dgSearchResult.ItemsSource;
                if (items is null)
                {
                    return;
                }

                foreach (var item in items)
                {

                    // The first item not reporting true clears the header, without touching any
                    // row.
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
        private bool isUpdatingHeaderCheckBox = true;

        private void HeaderCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            SetAllItemsCheckedState(true);
        }

        private void HeaderCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            SetAllItemsCheckedState(false);
        }

        private void SetAllItemsCheckedState(bool isChecked)
        {
            // Header CheckBox‚ÌChecked/Unchecked‚ÅŽü‚è‚ÌCheckedChanged‚Ì”­‰Î‚ð–h‚®
            if (!isUpdatingHeaderCheckBox) return;

            var items = dgSearchResult.ItemsSource;

            if (items is null)
            {
                return;
            }

            foreach (var item in items)
            {
                // PropertyInfo ‚ð‚Á‚Ä‚« true or false ‚ðÝ’è‚·‚é
                PropertyInfo property = item.GetType().GetProperty("IsMediaChecked");
                // Only a property typed exactly bool is written; a bool? property is skipped.
                if (property != null && property.PropertyType == typeof(bool))
                {
                    property.SetValue(item, isChecked);
                }
            }

            // ƒf[ƒ^ƒOƒŠƒbƒh‚É•ÏŒX‚ð”½‰f‚³‚¹‚éˆ—
            dgSearchResult.CommitEdit();
            // Commit then cancel ends any pending cell edit before Items.Refresh redraws the rows
            // with the new values.
            dgSearchResult.CancelEdit();
            // s‚ðrefresh
            dgSearchResult.Items.Refresh();
        }
    }
}
