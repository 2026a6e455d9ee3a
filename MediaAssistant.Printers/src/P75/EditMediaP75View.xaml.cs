using System.Windows.Controls;

namespace MediaAssistant.Printers.P75
{
    /// <summary>
    /// Interaction logic for EditMediaP75View.xaml
    /// </summary>
    public partial class EditMediaP75View : UserControl
    {
        /// <summary>
        /// Code-behind for the P75 edit view. It only loads the XAML.
        /// </summary>
        public EditMediaP75View()
        {
            InitializeComponent();
        }
    }
}
