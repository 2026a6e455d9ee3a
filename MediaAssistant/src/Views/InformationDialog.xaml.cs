/*
 * Message dialog that the caller sets up before showing it: Information, ShowCancelButton, and
 * optionally OkButtonText, which defaults to the common OK resource string. CancelButtonVisibility
 * turns the flag into Visible or Collapsed.
 */
using MediaAssistant.Properties;
using System.Windows;
using System.Windows.Controls;

namespace MediaAssistant.Views
{
    using Properties = MediaAssistant.Printers.Properties;
    /// <summary>
    /// Interaction logic for InformationDialog.xaml
    /// </summary>
    public partial class InformationDialog : Window
    {
        public InformationDialog()
        {
            InitializeComponent();
        }
        public string Information { get; set; }
        public bool ShowCancelButton { private get; set; }
        public Visibility CancelButtonVisibility
        {
            get
            {
                return ShowCancelButton ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public string OkButtonText { get; set; } = Properties.Resources.Str_Common_Button_Ok;

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a dialog opened with ShowDialog.
            DialogResult = true;
        }
    }
}
