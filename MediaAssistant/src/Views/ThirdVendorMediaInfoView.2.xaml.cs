/*
 * View whose code-behind only loads its XAML-defined content through InitializeComponent.
 */
namespace MediaAssistant.Views
{
    /// <summary>
    /// ThirdVendorMediaInfoView.xaml ‚Ì‘Î‰žƒR[ƒhƒr“€
    /// </summary>
    public partial class ThirdVendorMediaInfoView
    {
        public ThirdVendorMediaInfoView()
        {
            InitializeComponent();
        }
    }
}
