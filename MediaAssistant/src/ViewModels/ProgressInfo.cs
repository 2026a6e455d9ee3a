/*
 * Holds progress state for binding: a message, a total and a current value. It derives IsWorking
 * and a percentage text from them. Setting Total or Value also raises change notifications for the
 * derived properties.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MediaAssistant.Printers.Properties;

namespace MediaAssistant.ViewModels
{
    using MediaAssistant.Printers.Common;

    public class ProgressInfo : BindableBase
    {
        private string message;
        private int total;
        private int value;


        public bool IsWorking => Total != Value;

        public string Message
        {
            get => message;
            set => SetProperty(ref message, value);
        }

        public int Total
        {
            get => total;
            set
            {
                if (SetProperty(ref total, value))
                {
                    OnPropertyChanged(nameof(Percent));
                    OnPropertyChanged(nameof(IsWorking));
                }
            }
        }

        public int Value
        {
            get => value;
            set
            {
                if (SetProperty(ref this.value, value))
                {
                    OnPropertyChanged(nameof(Percent));
                    OnPropertyChanged(nameof(IsWorking));
                }
            }
        }

        /// <summary>
        /// Rounds with Convert.ToInt32, which rounds halves to even. Example: Value 1 and Total 8
        /// give 12.5, which becomes 12. A Total of 0 yields 0.
        /// </summary>
        public string Percent => $@"{(Total > 0 ? Convert.ToInt32(Convert.ToDecimal(Value) / Convert.ToDecimal(Total) * 100) : 0)}{Resources.Str_Common_Scale_Percent}";


        /// <summary>
        /// Fills Value to Total and waits one second. If Total or Value has changed during the
        /// wait, IsWorking is true again and the message is kept.
        /// </summary>
        public async void Completed()
        {
            SetProperty(ref value, Total, nameof(Value));
            OnPropertyChanged(nameof(Percent));
            await Task.Delay(1000);
            if (!IsWorking)
            {
                Message = string.Empty;
                OnPropertyChanged(nameof(IsWorking));
            }
        }

        public void Clear()
        {
            Total = 0;
            Value = 0;
            Message = string.Empty;
        }
    }
}
