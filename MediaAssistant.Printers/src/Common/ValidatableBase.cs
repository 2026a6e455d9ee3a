/*
 * Adds per-property validation to a bindable base class by implementing INotifyDataErrorInfo over
 * a dictionary of error messages keyed by property name. Each SetProperty call that the base
 * reports as a change runs data-annotation validation on the new value. That validation either
 * stores the resulting messages or clears the entry. SetErrors, SetError and ClearErrors can also
 * be called directly for checks the attributes cannot express. Every real change to the dictionary
 * raises ErrorsChanged for that property and a change notification for HasErrors, so bound views
 * refresh both.
 */
using MediaAssistant.Core.Entities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.CompilerServices;

namespace MediaAssistant.Printers.Common
{
    public abstract class ValidatableBase : BindableBase, INotifyDataErrorInfo
    {
        #region public

        #region constructor
        #endregion

        #region member

        #region eventHandler
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;
        #endregion

        public bool HasErrors
        {
            // Entries are removed rather than left empty, so any entry means at least one message
            // is stored.
            get { return _currentErrors.Count > 0; }
        }

        public IEnumerable GetErrors(string propertyName)
        {
            // A null or empty name, or a property with no entry, gives null rather than an empty
            // sequence, so entity-level errors are never reported here.
            if (string.IsNullOrEmpty(propertyName) || !_currentErrors.ContainsKey(propertyName))
                return null;

            return _currentErrors[propertyName];
        }
        #endregion

        #region static
        #endregion

        #endregion


        #region internal

        #region constructor
        #endregion

        #region member

        protected override bool SetProperty<T1>(ref T1 storage, T1 value, [CallerMemberName] string propertyName = null)
        {
            // Validation runs only when the base call returns true, so assigning an equal value
            // leaves existing errors as they were.
            var result = base.SetProperty<T1>(ref storage, value, propertyName);
            if (result)
                ValidateProperty(value, propertyName);
            return result;
        }

        protected virtual void ValidateProperty(object value, [CallerMemberName] string propertyName = null)
        {
            var validacionContext = new ValidationContext(this) { MemberName = propertyName };
            var validationErrors = new List<ValidationResult>();

            // TryValidateProperty checks the data-annotation attributes on the property named by
            // MemberName against the given value and fills validationErrors with the failures.
            if (!Validator.TryValidateProperty(value, validacionContext, validationErrors))
            {
                var errors = validationErrors.Select(error => error.ErrorMessage);
                SetErrors(propertyName, errors);
            }
            else
            {
                ClearErrors(propertyName);
            }
        }

        protected void SetErrors(string propertyName, IEnumerable<string> errors)
        {
            bool propertyHasErrors = _currentErrors.ContainsKey(propertyName);
            // Count() enumerates the sequence, which may be a lazy LINQ query such as the one from
            // ValidateProperty, and the copy below enumerates it again.
            bool propertyNewHasErrors = errors != null && errors.Count() > 0;

            // If there is nothing to store and nothing to remove, no event is raised, so repeated
            // valid assignments cause no notifications.
            if (!propertyHasErrors && !propertyNewHasErrors)
                return;

            // A null or empty errors sequence removes the entry, which has the same effect as
            // ClearErrors.
            if (propertyNewHasErrors)
                _currentErrors[propertyName] = new System.Collections.Generic.List<string>(errors);
            else
                _currentErrors.Remove(propertyName);

            OnErrorsChanged(propertyName);
        }

        protected void SetError(string propertyName, string error)
        {
            SetErrors(propertyName, new System.Collections.Generic.List<string> { error });
        }

        protected void ClearErrors(string propertyName)
        {
            if (_currentErrors.ContainsKey(propertyName))
            {
                _currentErrors.Remove(propertyName);
                OnErrorsChanged(propertyName);
            }
        }

        private void OnErrorsChanged(string propertyName)
        {
            this.ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
            // HasErrors is computed from the dictionary and has no backing field, so its change
            // must be announced here.
            this.OnPropertyChanged(nameof(HasErrors));
        }
        #endregion

        #region static
        #endregion

        #endregion

        #region private

        #region constructor
        #endregion

        #region member

        private readonly Dictionary<string, List<string>> _currentErrors
            = new Dictionary<string, List<string>>();
        #endregion

        #region static
        #endregion

        #endregion
    }
}
