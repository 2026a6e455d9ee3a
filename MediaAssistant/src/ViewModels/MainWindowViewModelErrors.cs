namespace MediaAssistant.ViewModels
{
    /// <summary>
    /// Result of MainWindowViewModel.InitializeAsync, read by App.OnStartup.
    /// </summary>
    public enum MainWindowViewModelErrors
    {
        NoError,
        PrinterNotFound,
        NotSupportedPrinter
    }
}
