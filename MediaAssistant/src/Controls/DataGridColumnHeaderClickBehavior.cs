/*
 * Attached property that runs a command when a DataGrid column header is clicked, passing the
 * column's SortMemberPath, but only when that column's values are not all the same. Setting
 * Command on a grid hooks the grid's Loaded event once. On load, each column's header is found in
 * the visual tree and given a Click handler. That handler reads the command at click time,
 * compares each row's value for the column through reflection, and executes the command at the
 * first difference.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

/// <summary>
/// Header의 Click 이벤트를 추적하여 Command를 발동
/// </summary>
namespace MediaAssistant.Controls
{
    public static class DataGridColumnHeaderClickBehavior
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.RegisterAttached("Command", typeof(ICommand),
            typeof(DataGridColumnHeaderClickBehavior), new PropertyMetadata(null, OnCommandChanged));

        /// <summary>
        /// Marker set on the grid the first time Command is assigned, so a later change of Command
        /// adds no second Loaded handler; the click handlers read the current Command when clicked,
        /// so a replaced command still takes effect.
        /// </summary>
        private static readonly DependencyProperty IsHookedProperty =
            DependencyProperty.RegisterAttached("IsHooked", typeof(bool),
            typeof(DataGridColumnHeaderClickBehavior), new PropertyMetadata(false));

        /// <summary>
        /// 컬럼의 Header에 대한 Command
        /// </summary>
        public static void SetCommand(DependencyObject target, ICommand value)
        {
            target.SetValue(CommandProperty, value);
        }
        
        /// <summary>
        /// 컬럼의 Header에 대한 Command
        /// </summary>
        public static ICommand GetCommand(DependencyObject target)
        {
            return (ICommand)target.GetValue(CommandProperty);
        }

        /// <summary>
        /// Command에 연결된 데이터대상(기본은 DataGrid)이 변경 될 때 동작 정의
        /// </summary>
        private static void OnCommandChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            // Created once per hook and captured by the Loaded handler, so it survives repeated
            // Loaded events on the same grid and prevents a second Click handler on a header.
            // Columns are keyed by SortMemberPath, so when two columns share one, only the first
            // gets a handler.
            List<string> eventAddedColumns = new List<string>();

            // Targets other than a DataGrid are ignored.
            if (target is DataGrid dataGrid && !(bool)dataGrid.GetValue(IsHookedProperty))
            {
                dataGrid.SetValue(IsHookedProperty, true);
                //데이터그리드가 로딩이 될때까지 기다린 후
                dataGrid.Loaded += (sender, args) =>
                {
                    var header = FindVisualChild<DataGridColumnHeadersPresenter>(dataGrid);

                    if (header != null)
                    {
                        //각 컬럼 헤더에 클릭 이벤트 핸들러를 추가
                        var headerCount = header.Items.Count;
                        // The i-th item of the header presenter is paired with dataGrid.Columns[i]
                        // by index.
                        for (var i = 0; i < headerCount; i++)
                        {
                            var column = dataGrid.Columns[i];

                            var currentHeader = GetHeader(column, dataGrid);
                            if (currentHeader != null && !eventAddedColumns.Contains(column.SortMemberPath))
                            {
                                currentHeader.Click += (o, clickEventArgs) =>
                                {
                                    var command = GetCommand(dataGrid);
                                    if (command != null && command.CanExecute(null))
                                    {
                                        var gridItemCount = dataGrid.Items.Count;
                                        string gridItemCompareValue = null;

                                        //이미 정렬된 상태일 수도 있어서 잠시 정렬 비활성이 필요
                                        column.CanUserSort = false;

                                        if (gridItemCount > 0)
                                        {
                                            for (var 
                                            index = 0; index < gridItemCount; index++)
                                            {
                                                var value = GetValueByKeyName(dataGrid.Items[index],
                                                    column.SortMemberPath);

                                                // Null values are skipped and never compared. The
                                                // first row sets the reference string; if the first
                                                // row's value is null, the reference stays null and
                                                // the next non-null value counts as a difference.
                                                if (value != null)
                                                {
                                                    var valueType = value.GetType();

                                                    if (index == 0)
                                                    {
                                                        if (value != null)
                                                            gridItemCompareValue = System.Convert.ChangeType(value, valueType).ToString();
                                                    }
                                                    else
                                                    {
                                                        // Values are compared by their ToString form. For
                                                        // example, with column values "A", "A", "B", the
                                                        // third row differs, so sorting is re-enabled, the
                                                        // command runs with the SortMemberPath and the scan
                                                        // stops.
                                                        if (System.Convert.ChangeType(value, valueType).ToString() !=
                                                            gridItemCompareValue)
                                                        {
                                                            column.CanUserSort = true;
                                                            command.Execute(column.SortMemberPath);
                                                            return;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                };
                                eventAddedColumns.Add(column.SortMemberPath);
                            }
                        }
                    }
                };

            }
        }

        /// <summary>
        /// 동적으로 객체에서 값 OUTPUT
        /// </summary>
        private static object GetValueByKeyName(object obj, string name)
        {
            // Scans public properties for an exact, case-sensitive name match and skips indexers;
            // it returns null when nothing matches, which the caller then treats like a null
            // value.
            object returnObject = null;

            var t = obj.GetType();

            foreach (PropertyInfo prpInfo in t.GetProperties())
            {
                if (prpInfo.GetIndexParameters().Length == 0
                    && prpInfo.Name.Equals(name))
                {
                    returnObject = prpInfo.GetValue(obj);
                    break;
                }
            }

            return returnObject;
        }

        /// <summary>
        /// 컬럼에 매칭된 데이터그리드의 Child값 반환(재귀)
        /// </summary>
        private static DataGridColumnHeader GetHeader(DataGridColumn column, DependencyObject reference)
        {
            // Depth-first search that returns the first DataGridColumnHeader whose Column is this
            // column, or null if the subtree has none.
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(reference); i++)
            {
                var child = VisualTreeHelper.GetChild(reference, i);
                var header = child as DataGridColumnHeader;

                if (header != null && header.Column == column)
                {
                    return header;
                }
                header = GetHeader(column, child);
                if (header != null)
                {
                    return header;
                }
            }

            return null;
        }

        /// <summary>
        /// 데이터그리드 컨트롤의 자식(Child) 값 반환
        /// </summary>
        private static T FindVisualChild<T>(DependencyObject obj) where T : DependencyObject
        {
            // Depth-first, so the first match in child order wins even when another match sits
            // nearer the root in a later branch.
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                var child = VisualTreeHelper.GetChild(obj, i);
                if (child is T variable)
                {
                    return variable;
                }

                var childOfChild = FindVisualChild<T>(child);
                if (childOfChild != null)
                {
                    return childOfChild;
                }
            }
            return null;
        }
    }
}
