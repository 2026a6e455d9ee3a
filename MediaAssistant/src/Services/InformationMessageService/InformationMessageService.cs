/*
 * Shows the application's information dialog, owned by the window given at construction, and
 * reduces its result to a plain bool. A null title or OK-button text falls back to the app name
 * and the common OK string from resources.
 */
using System.Windows;
using MediaAssistant.Views;
using MediaAssistant.Printers.Properties;

namespace MediaAssistant.Services.InformationMessageService
{
    public class InformationMessageService
    {
        Window _owner;

        public InformationMessageService(Window owner) => _owner = owner;

        public bool ShowDialog(string info, string title = null, bool showCancelButton = false, string okButtonText = null)
        {
            var informationDialog = new InformationDialog()
            {
                Owner = _owner,
                Information = info,
                Title = title ?? Resources.Str_Common_App_Name,
                ShowCancelButton = showCancelButton,
                OkButtonText = okButtonText ?? Resources.Str_Common_Button_Ok
            };
            // A null dialog result counts as false, the same as cancel.
            return informationDialog.ShowDialog() ?? false;
        }
    }
}
