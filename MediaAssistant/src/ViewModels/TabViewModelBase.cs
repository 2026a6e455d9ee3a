/*
 * Base for tab view models. It holds the printer list, the selected printer and the working and
 * active flags as bindable properties, plus a logger taken at construction and a message service
 * for derived classes. Setting SelectedPrinter notifies bindings and then calls the overridable
 * OnSelectedPrinterChanged. SetInitialPrinter writes the field directly and only raises the
 * notification. OnActivate has an empty body here, so derived tabs supply any activation
 * behaviour.
 */
using MediaAssistant.Core.Entities;
using MediaAssistant.Core.Services.LoggerService;
using MediaAssistant.Core.Services;
using MediaAssistant.Printers.Common;
using System.Collections.ObjectModel;

namespace MediaAssistant.ViewModels
{
    public abstract class TabViewModelBase : BindableBase
    {
        protected readonly ILogger _logger;

        protected IShowMessageService _showMessageService;

        #region Property

        ObservableCollection<IEmxPrinter> printerList;
        public ObservableCollection<IEmxPrinter> PrinterList 
        {
            get => printerList;
            set => SetProperty(ref printerList, value);
        }

        IEmxPrinter selectedPrinter;
        public IEmxPrinter SelectedPrinter
        {
            get => selectedPrinter;
            set
            {
                // The hook runs only when SetProperty returns true, after the new value is already
                // stored.
                if (SetProperty(ref selectedPrinter, value)) OnSelectedPrinterChanged();
            }
        }

        /// <summary>
        /// Overrides see the new SelectedPrinter value. The base body has no lasting effect.
        /// </summary>
        protected virtual void OnSelectedPrinterChanged()
        {
            // UseCaseがEmxPrinterのドライバ接続状態を知り、実施できるUseCaseを変更する等しなければならず、その確認用。
            // 本来はこうではないが。。暫定対応
            if(SelectedPrinter != null && !SelectedPrinter.IsDriverSupported && isActive) return;
        }

        bool isWorking;
        public bool IsWorking
        {
            get => isWorking;
            set => SetProperty(ref isWorking, value);
        }

        bool isActive;
        public bool IsActive
        {
            get => isActive;
            set => SetProperty(ref isActive, value);
        }

        #endregion


        public TabViewModelBase()
        {
            // Each tab gets its logger from the shared logger service at construction.
            _logger = LoggerService.GetLogger();
        }

        public virtual void SetInitialPrinter(IEmxPrinter selectPrinter, bool isPrinterOnline)
        {
            // Writing the field bypasses the setter, so OnSelectedPrinterChanged does not run for
            // the initial printer. The notification on the next line still refreshes bindings.
            selectedPrinter = selectPrinter;

            OnPropertyChanged(nameof(SelectedPrinter));
        }

        public virtual void OnActivate(bool isActive = true, bool isPrinterChanged = false) 
        {
        }
    }
}
