using System.Windows.Controls;

namespace MediaAssistant.Printers.P110
{
    /// <summary>
    /// Interaction logic for EditMediaP110View.xaml
    /// </summary>
    public partial class EditMediaP110View : UserControl
    {
        /// <summary>
        /// The view has no markup content or code-behind logic of its own; it only loads its XAML.
        /// </summary>
        public EditMediaP110View()
        {
            InitializeComponent();
        }
    }
}
