namespace MediaAssistant.Core.UseCases.MediaSearch
{
    /// <summary>
    /// Result codes for a media search; NoError comes first, so it is the value 0 and the default.
    /// </summary>
    public enum MediaSearchErrors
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
        /// Failed to read the application settings file
        /// </summary>
        ApplicationConfigurationError
    }
}
