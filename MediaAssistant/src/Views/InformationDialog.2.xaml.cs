/*
 * Code-behind for a modal message window: callers set Information, ShowCancelButton and
 * OkButtonText before showing it, and the OK click closes it with a true result.
 */
using System.Windows;
using MediaAssistant.Properties;

namespace MediaAssistant.Views
{
    public partial class InformationDialog : Window
    {
        public InformationDialog()
        {
            this.InitializeComponent();
        }

        public string Information { private get; set; }

        public bool ShowCancelButton { private get; set; } = false;

        /// <summary>
        /// Computed on each read from ShowCancelButton; nothing here raises a change notification,
        /// so set that flag before the window is displayed.
        /// </summary>
        public Visibility CancelButtonVisibility
        {
            get
            {
                if (ShowCancelButton)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        public string OkButtonText { private get; set; } = Properties.Resources.Str_Common_Button_Ok;

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
