/*
 * Code-behind for a WPF user control whose constructor loads its XAML-defined content through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace MediaAssistant.Printers.P85
{
    /// <summary>
    /// EditMediaP85View.xaml の相互作用ロジック
    /// </summary>
    public partial class EditMediaP85View : UserControl
    {
        public EditMediaP85View()
        {
            InitializeComponent();
        }
    }
}
