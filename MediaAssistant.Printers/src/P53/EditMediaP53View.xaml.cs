/*
 * Code-behind for a WPF user control whose constructor loads its XAML through InitializeComponent.
 */
using System.Windows.Controls;

namespace MediaAssistant.Printers.P53
{
    /// <summary>
    /// P53向け EditMediaView.xaml の相互作用ロジック
    /// </summary>
    public partial class EditMediaP53View : UserControl
    {
        public EditMediaP53View()
        {
            InitializeComponent();
        }
    }
}
