/*
 * DataGrid that keeps its column sort arrows in step with the sort of its item source. It moves
 * its CollectionChanged subscription from the old source to the new one. On each change, when the
 * source is a collection view, it reads the last sort description and sets the matching column's
 * SortDirection.
 */
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;

namespace MediaAssistant.ViewModels
{
    public class MediaManagementCustomDataGrid : DataGrid
    {
        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            // Unsubscribing from the old source stops a replaced collection from updating this
            // grid's columns.
            if (oldValue is INotifyCollectionChanged incc)
                incc.CollectionChanged -= View_CollectionChanged;

            if (newValue is INotifyCollectionChanged inct)
                inct.CollectionChanged += View_CollectionChanged;
        }

        private void View_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var dgView = sender as ICollectionView;
            if (dgView != null)
            {
                // With no sort descriptions, LastOrDefault gives the default value, whose
                // PropertyName is null. Then only a column with a null SortMemberPath can match.
                var sd = dgView.SortDescriptions.LastOrDefault();
                var dgCol = this.Columns.FirstOrDefault(x => x.SortMemberPath == sd.PropertyName);
                if (dgCol != null)
                    dgCol.SortDirection = sd.Direction;
            }
        }
    }
}
