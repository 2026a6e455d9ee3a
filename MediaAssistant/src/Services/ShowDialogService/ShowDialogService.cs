/*
 * Generic MVVM dialog service. Each call creates a fresh window of type T, sets its owner when one
 * is given, binds the passed object as DataContext, and shows it modally, returning the window's
 * result.
 */
using System.Windows;

using MediaAssistant.Core.Services;

namespace MediaAssistant.Services.ShowDialogService
{
    /// <summary>
    /// MVVM用のダイアログ表示
    /// </summary>
    /// <typeparam name="T">Windowを継承しているダイアログ</typeparam>
    class ShowDialogService<T> : IShowDialogService where T : Window, new()
    {
        public Window Owner { get; set; }

        public bool? ShowDialog(object context)
        {
            var dialog = new T();

            // Without an owner, the dialog is shown with no parent window.
            if(Owner != null) dialog.Owner = Owner;

            dialog.DataContext = context;
            return dialog.ShowDialog(); 
        }
    }
}
