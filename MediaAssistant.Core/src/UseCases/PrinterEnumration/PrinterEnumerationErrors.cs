namespace MediaAssistant.Core.UseCases.PrinterEnumration
{
    /// <summary>
    /// Result codes for printer enumeration; new members go at the end so the numbers of existing
    /// members stay the same.
    /// </summary>
    public enum PrinterEnumerationErrors
    {
        // no error
        NoError,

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
        /// Tried to import an invalid EMX format
        /// </summary>
        InvalidMediaFormat,

        /// <summary>
        /// Tried to import an unsupported EMX version
        /// </summary>
        NotSupportedMedia,

        /// <summary>
        /// Tried to delete the media registered with the latest media file
        /// </summary>
        AlredyRegisteredLatestMedia,

        /// <summary>
        /// Failed to import the media file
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
        /// The operation was stopped before it finished, not failed with an error.
        /// </summary>
        Abort,
        Unknown
    }
}
