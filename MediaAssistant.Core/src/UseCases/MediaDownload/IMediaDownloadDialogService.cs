namespace MediaAssistant.Core.UseCases.MediaDownload
{
    /// <summary>
    /// Define methods for interacting with the user
    /// </summary>
    public interface IMediaDownloadDialogService
    {
        /// <summary>
        /// media registration required message
        /// </summary>
        bool ConfirmRegisterMedia();
    }
}
