using System.Windows.Controls;

namespace MediaAssistant.Printers.P205
{
    /// <summary>
    /// EditMediaP205View.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class EditMediaP205View : UserControl
    {
        /// <summary>
        /// Loads the XAML layout for the P205 edit view.
        /// </summary>
        public EditMediaP205View()
        {
            InitializeComponent();
        }
    }
}
