/*
 * Keeps a DataGrid's column header sort arrows in step with the sort of its items source: when a
 * new source is set, the grid moves its CollectionChanged subscription from the old source to the
 * new one, and each change notification copies the last sort description of the sending view onto
 * the matching column.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Collections;
using System.Collections.Specialized;

using MediaAssistant.Printers.Common;

namespace MediaAssistant.ViewModels
{
    public class MediaDownloadCustomDataGrid : DataGrid
    {
        /// <summary>
        /// ItemsSourceプロパティにセットされたときのイベントハンドラ
        /// </summary>
        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);

            // Unsubscribing the old source keeps a replaced collection from still driving this
            // grid's arrows.
            var oldCollectionChangedEvent = oldValue as INotifyCollectionChanged;
            if (oldCollectionChangedEvent != null)
            {
                oldCollectionChangedEvent.CollectionChanged -= View_CollectionChanged;
            }

            var newCollectionChangedEvent = newValue as INotifyCollectionChanged;
            if (newCollectionChangedEvent != null)
            {
                newCollectionChangedEvent.CollectionChanged += View_CollectionChanged;
            }
        }

        private void View_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            //Collectionの変更を検知
            var collection = sender as ICollectionView;
            if (collection != null)
            {
                // SortDescription is a struct, so with no sort LastOrDefault gives a default whose
                // PropertyName is null. In that case every column with a SortMemberPath is
                // cleared, and the first column without one, if any, is set to ascending.
                var sd = collection.SortDescriptions.LastOrDefault();
                foreach (var other in this.Columns)
                {
                    if (other.SortMemberPath != sd.PropertyName)
                    {
                        other.SortDirection = null;
                    }
                }
                var c = this.Columns.FirstOrDefault(x => x.SortMemberPath == sd.PropertyName);
                if (c != null)
                {
                    c.SortDirection = sd.Direction;
                }

            }
        }
    }
}
