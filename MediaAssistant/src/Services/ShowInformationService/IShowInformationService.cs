namespace MediaAssistant.Services.ShowInformationService
{
    /// <summary>
    /// Shows the program's version information.
    /// </summary>
    interface IShowInformationService
    {
        void ShowVersionInfo();
    }
}
