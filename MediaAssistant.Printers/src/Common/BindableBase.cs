/*
 * Lets view-model setters store a value and notify bindings in one call: SetProperty compares,
 * stores, then raises PropertyChanged through OnPropertyChanged, and returns whether anything
 * changed.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace MediaAssistant.Printers.Common
{
    /// <summary>
    /// Base of the view models: raises PropertyChanged when a property setter stores a new value.
    /// </summary>
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            // An equal value returns false and raises no event, so setting the same value twice
            // notifies only once.
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;

            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
