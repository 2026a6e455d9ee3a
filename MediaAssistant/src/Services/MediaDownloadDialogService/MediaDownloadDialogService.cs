/*
 * Asks the user, in a Yes/No question box owned by the given window, whether to register the media
 * to the printer. Yes maps to true; No and any unmapped result map to false.
 */
using System.Windows;

using MediaAssistant.Core.UseCases.MediaDownload;
using MediaAssistant.Printers.Properties;
using MediaAssistant.Services.ShowMessageBoxService;

namespace MediaAssistant.Services.MediaDownloadDialogService
{
    class MediaDownloadDialogService : IMediaDownloadDialogService
    {
        ShowMessageBoxService.ShowMessageBoxService _selectService;

        public MediaDownloadDialogService(Window owner)
        {
            _selectService = new ShowMessageBoxService.ShowMessageBoxService(owner, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);
        }

        public bool ConfirmRegisterMedia()
        {
            var result = _selectService.Show("メディアをプリンターに登録しますか？", Resources.Str_Common_App_Name);
            // Show returns null for results other than OK, Yes, Cancel and No; that counts as no.
            if (result == null) return false;
            return (bool)result;
        }
    }
}
