/*
 * Attached to a DataGrid, flips a bool property on the data item of whichever row the user presses
 * the left mouse button over. The handler runs on the tunnelling preview event and hit-tests the
 * window at the pointer. It then climbs the visual tree to the enclosing DataGridRow and reads and
 * writes the property named by IsCheckedPropertyName through reflection.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Xaml.Behaviors;

namespace MediaAssistant.Controls
{
    /// <summary>
    /// 그리드 Row를 클릭하면 해당 DataItem의 체크 속성(기본값 IsMediaChecked)을 반전시키는 Behavior
    /// </summary>
    public class CheckDataGirdBahavior : Behavior<DataGrid>
    {
        /// <summary>
        /// Resolved against each clicked item's runtime type at click time, so rows whose items
        /// have different types each look it up separately.
        /// </summary>
        public static readonly DependencyProperty IsCheckedPropertyNameProperty = DependencyProperty.Register("IsCheckedPropertyName", typeof(string), typeof(CheckDataGirdBahavior),new PropertyMetadata("IsMediaChecked"));

        public string IsCheckedPropertyName
        {
            get { return (string)GetValue(IsCheckedPropertyNameProperty); }
            set { SetValue(IsCheckedPropertyNameProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            // this.AssociatedObject is the view visual element you attached the behavior
            this.AssociatedObject.PreviewMouseLeftButtonDown += DataGrid_PreviewMouseLeftButtonDown;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // release event subscription to avoid memory leak.
            this.AssociatedObject.PreviewMouseLeftButtonDown -= DataGrid_PreviewMouseLeftButtonDown;
        }

        private void DataGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DependencyObject obj = e.Source as DependencyObject;

            if (obj == null)
            {
                return;
            }

            Window parentWindow = Window.GetWindow(obj) as Window;

            // The position is relative to the window and the hit test covers the whole window, so
            // the row comes from what is actually under the pointer rather than from the event
            // source.
            Point position = e.GetPosition(parentWindow);

            HitTestResult hitTestResult = VisualTreeHelper.HitTest(parentWindow, position);

            if (hitTestResult == null)
            {
                return;
            }

            DependencyObject originalSource = hitTestResult.VisualHit;

            // Walks up from the hit visual; a click on a header or on empty grid space never
            // reaches a DataGridRow, ends with null and returns below.
            while (originalSource != null)
            {
                if (originalSource is DataGridRow)
                    break;
                originalSource = VisualTreeHelper.GetParent(originalSource);
            }


            DataGridRow originalContextRow = originalSource as DataGridRow;

            if (originalContextRow == null)
            {
                return;
            }

            // DataContext can be null or the placeholder new-item row, and then there is nothing
            // to toggle.
            object item = originalContextRow.DataContext;   // Dataitem of Data Grid row

            if (item == null || item == CollectionView.NewItemPlaceholder)
            {
                return;
            }

            Type objectType = item.GetType();

            // If the item has no property with that name, or its value is not a bool, the
            // exception from the reflection call or the cast propagates out of the mouse handler.
            try
            {
                PropertyInfo isCheckedProperty = objectType.GetProperty(IsCheckedPropertyName);

                bool oldIsChecked = (bool)(isCheckedProperty.GetValue(item));   // Dataitem's IsChecked Status

                // The event is not marked handled, so the grid's own selection and cell handling
                // still run after the toggle.
                isCheckedProperty.SetValue(originalContextRow.DataContext, !oldIsChecked);  // change the Old value!
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
