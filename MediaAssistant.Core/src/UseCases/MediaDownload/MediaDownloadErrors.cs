namespace MediaAssistant.Core.UseCases.MediaDownload
{
    /// <summary>
    /// Result codes for a media download; NoError is the first member, so it is the value 0 and the
    /// default of an unset field.
    /// </summary>
    public enum MediaDownloadErrors
    {
        // no error
        NoError,

        /// <summary>
        /// Failed to download supplement files
        /// </summary>
        DownloadError,

        /// <summary>
        /// Failed to communicate with the printer
        /// </summary>
        PrinterError,

        /// <summary>
        /// Failed to import the media due to insufficient empty area
        /// </summary>
        InsufficientBankError
    }
}
