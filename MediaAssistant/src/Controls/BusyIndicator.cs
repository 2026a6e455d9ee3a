/*
 * Busy overlay control whose state lives entirely in dependency properties, so a view model can
 * bind to it. Beyond registering those properties, it only points WPF at a default style keyed by
 * its own type, and that style supplies whatever is drawn. The properties are independent of one
 * another: nothing here links IsProgress to IsBusy or keeps ProgressValue within ProgressTotal, so
 * callers set each one themselves.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MediaAssistant.Controls
{
    public class BusyIndicator : Control
    {
        /// <summary>
        /// Each registration carries a default that applies until a binding or setter supplies a
        /// value: false here, Geometry.Empty for the icon, null for both messages and 0 for both
        /// progress counts.
        /// </summary>
        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register("IsBusy", typeof(bool), typeof(BusyIndicator), new PropertyMetadata(false));

        public static readonly DependencyProperty IconPathProperty = DependencyProperty.Register("IconPath", typeof(Geometry), typeof(BusyIndicator), new PropertyMetadata(Geometry.Empty));

        public static readonly DependencyProperty Message1Property = DependencyProperty.Register("Message1", typeof(string), typeof(BusyIndicator), new PropertyMetadata(null));

        public static readonly DependencyProperty Message2Property = DependencyProperty.Register("Message2", typeof(string), typeof(BusyIndicator), new PropertyMetadata(null));

        /// <summary>
        /// Both counts are plain ints with no coercion or validation callback, so negative values
        /// or a value above the total are stored as given.
        /// </summary>
        public static readonly DependencyProperty ProgressTotalProperty = DependencyProperty.Register("ProgressTotal", typeof(int), typeof(BusyIndicator), new PropertyMetadata(0));

        public static readonly DependencyProperty ProgressValueProperty = DependencyProperty.Register("ProgressValue", typeof(int), typeof(BusyIndicator), new PropertyMetadata(0));

        public static readonly DependencyProperty IsProgressProperty = DependencyProperty.Register("IsProgress", typeof(bool), typeof(BusyIndicator), new PropertyMetadata(false));

        static BusyIndicator()
        {
            // Without this override the control keeps the Control default style key and would not
            // pick up a style written for BusyIndicator.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BusyIndicator), new FrameworkPropertyMetadata(typeof(BusyIndicator)));
        }

        public bool IsBusy
        {
            get
            {
                return (bool)GetValue(IsBusyProperty);
            }
            set
            {
                SetValue(IsBusyProperty, value);
            }
        }

        public Geometry IconPath
        {
            get { return (Geometry)GetValue(IconPathProperty); }
            set { SetValue(IconPathProperty, value); }
        }

        public string Message1
        {
            get { return (string)GetValue(Message1Property); }
            set { SetValue(Message1Property, value); }
        }

        public string Message2
        {
            get { return (string)GetValue(Message2Property); }
            set { SetValue(Message2Property, value); }
        }

        public int ProgressTotal
        {
            get { return (int)GetValue(ProgressTotalProperty); }
            set { SetValue(ProgressTotalProperty, value); }
        }

        public int ProgressValue
        {
            get { return (int)GetValue(ProgressValueProperty); }
            set { SetValue(ProgressValueProperty, value); }
        }

        public bool IsProgress
        {
            get { return (bool)GetValue(IsProgressProperty); }
            set { SetValue(IsProgressProperty, value); }
        }
    }
}
