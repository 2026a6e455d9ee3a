/*
 * Message box wrapper whose owner, buttons and icon are fixed at construction, so one instance
 * serves one kind of question. The shorter constructors default to an OK button and no icon. Show
 * maps the box result to three states: OK or Yes to true, Cancel or No to false, anything else to
 * null.
 */
using MediaAssistant.Core.Services;
using System.Windows;

namespace MediaAssistant.Services.ShowMessageBoxService
{
    class ShowMessageBoxService : IShowMessageService
    {
        Window _owner;

        MessageBoxButton _button;

        MessageBoxImage _icon;

        public ShowMessageBoxService(Window owner) : this(owner, MessageBoxButton.OK) { }

        public ShowMessageBoxService(Window owner, MessageBoxButton button) : this(owner, button, MessageBoxImage.None) { }

        public ShowMessageBoxService(Window owner, MessageBoxButton button, MessageBoxImage icon)
        {
            _owner = owner;
            _button = button;
            _icon = icon;
        }

        public bool? Show(string message, string caption)
        {
            var ret = MessageBox.Show(_owner, message, caption, _button, _icon);

            // For example, with a YesNoCancel box, both Cancel and No give false.
            switch (ret)
            {
                case MessageBoxResult.OK:
                case MessageBoxResult.Yes:
                    return true;
                case MessageBoxResult.Cancel:
                case MessageBoxResult.No:
                    return false;    
                case MessageBoxResult.None:
                default:
                    return null;
            }
        }
    }
}
