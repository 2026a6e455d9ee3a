namespace MediaAssistant.Core.UseCases.MediaManagement
{
    /// <summary>
    /// Result codes for media management; new members go at the end so the numbers of existing
    /// members stay the same.
    /// </summary>
    public enum MediaManagementErrors
    {
        // no error
        NoError,

        /// <summary>
        /// Failed to communicate via the network
        /// </summary>
        NetworkError,

        /// <summary>
        /// Failed to communicate with the printer
        /// </summary>
        PrinterConnectionError,

        /// <summary>
        /// Failed to access printer files
        /// </summary>
        EmxAccessError,

        /// <summary>
        /// Failed to read the application settings file
        /// </summary>
        ApplicationConfigurationError,

        /// <summary>
        /// Failed to import the media due to insufficient empty area
        /// </summary>
        InsufficientBankError,

        /// <summary>
        /// emx not found in printer
        /// </summary>
        EmxNotFound,

        /// <summary>
        /// Tried to import an invalid EMX format
        /// </summary>
        InvalidMediaFormat,

        /// <summary>
        /// Tried to import an unsupported EMX version
        /// </summary>
        NotSupportedMedia,

        /// <summary>
        /// Tried to import EPML and the version is not supported
        /// </summary>
        NotSupportedEpml,

        /// <summary>
        /// Tried to delete the media registered with the latest media file
        /// </summary>
        AlredyRegisteredLatestMedia,

        /// <summary>
        /// Failed to import the media file.
        /// </summary>
        ImportError,

        /// <summary>
        /// Failed to export the media file
        /// </summary>
        ExportError,

        /// <summary>
        /// Failed to synchronize media with the printer
        /// </summary>
        MediaSyncError,

        /// <summary>
        /// The media does not match what was expected.
        /// </summary>
        MediaUnmatch,

        EMYv2InvalidICCProfile,
        MediaDownloadFailed,
        MediaNotFound,
        NotFoundEMXID,
        /// <summary>
        /// The operation was stopped before it finished, not failed with an error.
        /// </summary>
        Abort,
        Unknown
    }
}
