/*
 * Dialog for editing a media entry backed by an EditMediaViewModelBase taken from its DataContext,
 * re-read whenever the DataContext changes. OK closes it only when the view model's OnOK returns
 * true, and each close asks first: to confirm the edit after OK, or to discard changes when the
 * view model reports modifications. The OK button stays disabled while the name box is blank or
 * too long.
 */
using MediaAssistant.Core.Entities;
using MediaAssistant.Printers;
using MediaAssistant.Properties;
using System;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace MediaAssistant.Views
{
    using Properties = MediaAssistant.Printers.Properties;
    /// <summary>
    /// MediaEditDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class MediaEditDialog : Window
    {
        /// <summary>
        /// Null when the DataContext is not an EditMediaViewModelBase; the OK and closing handlers
        /// use it without a check.
        /// </summary>
        private EditMediaViewModelBase ViewModel { get; set; }

        public MediaEditDialog()
        {
            this.InitializeComponent();

            this.ViewModel = this.DataContext as EditMediaViewModelBase;
            this.DataContextChanged += (s, e) => this.ViewModel = this.DataContext as EditMediaViewModelBase;
        }

        private void OnContentRendered(object sender, EventArgs e)
        {
            // 横幅を固定する．
            this.MinWidth = this.ActualWidth;
            // Min and max both set to the rendered width lock it; the height is only capped, one
            // pixel above its rendered value.
            this.MaxWidth = this.ActualWidth;

            // 縦幅を期待する値にする．
            this.MaxHeight = this.ActualHeight + 1;
        }

        /// <summary>
        /// OK ボタンが押されたときの挙動．
        /// OK の場合は，モーダルを閉じる．
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (this.ViewModel.OnOK())
            {
                this.DialogResult = true;
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            var isModified = this.ViewModel.IsModified;

            // True only when the OK path set DialogResult; closing by other means goes to the
            // discard check.
            if (this.DialogResult == true)
            {
                if (MessageBox.Show(this, Properties.Resources.Str_Message_MediaEdit_ConfirmEditMedia, Properties.Resources.Str_Common_App_Name, MessageBoxButton.OKCancel, MessageBoxImage.Information) == MessageBoxResult.Cancel)
                {
                    // Cancelling the close keeps the dialog open for further edits.
                    e.Cancel = true;
                }
            }
            else
            {
                if (isModified)
                {
                    if (MessageBox.Show(this, Properties.Resources.Str_Message_MediaEdit_ConfirmDiscardEdit, Properties.Resources.Str_Common_App_Name, MessageBoxButton.OKCancel, MessageBoxImage.Information) == MessageBoxResult.Cancel)
                    {
                        e.Cancel = true;
                    }
                }
            }
        }

        private void InputTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Text‚ð“ü—Í‚³‚¹‚é
            if (string.IsNullOrWhiteSpace(mediaNameTextBox.Text))
            {
                okButton.IsEnabled = false;
            }
            else if (Encoding.UTF8.GetBytes(mediaNameTextBox.Text).Length > 60)
            {
                // The limit counts UTF-8 bytes: 60 ASCII letters pass, but 21 characters of three
                // bytes each make 63 bytes and disable OK.
                okButton.IsEnabled = false;
            }
            else
            {
                okButton.IsEnabled = true;
            }
        }
    }
}
