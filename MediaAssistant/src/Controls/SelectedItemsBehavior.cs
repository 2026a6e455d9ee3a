/*
 * On every selection change, pushes a snapshot of the attached selector's selected items into a
 * SelectedItems property that binds two-way by default.
 */
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Xaml.Behaviors;

namespace MediaAssistant.Controls
{
    /// <summary>
    /// 선택된 컨트롤의 배열을 추적하는 Behavior
    /// </summary>
    [TypeConstraint(typeof(Selector))]
    public class SelectedItemsBehavior : Behavior<Selector>
    {
        public static readonly DependencyProperty SelectedItemsProperty =
            DependencyProperty.Register("SelectedItems", typeof(IEnumerable), typeof(SelectedItemsBehavior),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public IEnumerable SelectedItems
        {
            get { return (IEnumerable)GetValue(SelectedItemsProperty); }
            set { SetValue(SelectedItemsProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.SelectionChanged += SelectionChanged;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.SelectionChanged -= SelectionChanged;

            base.OnDetaching();
        }

        private void SelectionChanged(object sender, SelectionChangedEventArgs args)
        {
            // dynamic is used because Selector itself exposes no public SelectedItems; the call
            // resolves at run time on controls such as ListBox or DataGrid. Enumerable.ToArray is
            // called directly because extension methods cannot bind on dynamic, and the new array
            // gives the binding a fresh reference each time.
            dynamic associatedObject = AssociatedObject;
            SelectedItems = Enumerable.ToArray(associatedObject.SelectedItems);
        }
    }
}
