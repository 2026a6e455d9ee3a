namespace MediaAssistant.Core.UseCases.MediaInfoSearch
{
    /// <summary>
    /// Result codes for a media info search; NoError comes first, so it is the value 0 and the
    /// default of a field that is never assigned.
    /// </summary>
    public enum MediaInfoSearchErrors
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
