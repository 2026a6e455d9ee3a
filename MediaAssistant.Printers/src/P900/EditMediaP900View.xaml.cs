using System.Windows.Controls;

namespace MediaAssistant.Printers.P900
{
    /// <summary>
    /// Interaction logic for EditMediaP900View.xaml
    /// </summary>
    public partial class EditMediaP900View : UserControl
    {
        /// <summary>
        /// Code-behind for the P900 edit view. It only loads the XAML.
        /// </summary>
        public EditMediaP900View()
        {
            InitializeComponent();
        }
    }
}
