/*
 * Extends DataGrid so that the header sort arrow follows the sort held by its items source. It
 * moves the CollectionChanged handler from the old source to the new one. When the view changes,
 * it copies the last sort description's direction onto the column whose SortMemberPath matches.
 */
using System.Linq;
using System.Windows.Controls;

namespace MediaAssistant.ViewModels
{
    public class MediaExportManagementCustomDataGrid : DataGrid
    {
        protected override void OnItemsSourceChanged(System.Collections.IEnumerable oldValue, System.Collections.IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            

            var oldView = oldValue as System.Collections.Specialized.INotifyCollectionChanged;
            if (oldView != null)
            {
                oldView.CollectionChanged -= View_CollectionChanged;
            }

            var newView = newValue as System.Collections.Specialized.INotifyCollectionChanged;
            if (newView != null)
            {
                newView.CollectionChanged += View_CollectionChanged;
            }
        }

        void View_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {

            var view = sender as System.ComponentModel.ICollectionView;
            if (view != null)
            {
                // Only the last sort description is shown. Columns are matched by SortMemberPath,
                // so a column without a match has its arrow cleared.
                var sortField = view.SortDescriptions.LastOrDefault();
                var column = view.SortDescriptions.Count == 0 ? null : Columns.FirstOrDefault(x => x.SortMemberPath == sortField.PropertyName);
                foreach (var other in Columns)
                {
                    if (other != column)
                    {
                        other.SortDirection = null;
                    }
                }
                if (column != null)
                {
                    column.SortDirection = sortField.Direction;
                }
            }

        }

    }
}
