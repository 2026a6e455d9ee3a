/*
 * Modal dialog that asks for a vendor name: OK copies the text into VendorName and closes with a
 * true result, Cancel closes with false, and OK is enabled only while the text is non-blank and at
 * most 60 UTF-8 bytes.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace MediaAssistant.Views
{
    /// <summary>
    /// Interaction logic for InputVendorNameDialog.xaml
    /// </summary>
    public partial class InputVendorNameDialog : Window
    {
        public InputVendorNameDialog()
        {
            InitializeComponent();
        }

        public string VendorName { get; set; }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            VendorName = vendorNameTextBox.Text;
            this.DialogResult = true;
            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void InputTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(vendorNameTextBox.Text))
            {
                okButton.IsEnabled = false;
            }
            else
            {
                // The limit counts bytes, not characters: 60 ASCII letters pass, but 21 three-byte
                // characters make 63 bytes and disable OK.
                byte[] asciiBytes = System.Text.Encoding.UTF8.GetBytes(vendorNameTextBox.Text);
                if (asciiBytes.Length <= 60)
                {
                    okButton.IsEnabled = true;
                }
                else
                {
                    okButton.IsEnabled = false;
                }
            }
        }
    }
}
