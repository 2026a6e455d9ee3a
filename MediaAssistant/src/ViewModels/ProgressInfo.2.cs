/*
 * Holds bindable progress state for display: Total and Value drive the derived Percent text and
 * the IsWorking flag, and each setter raises change notices for both. Completed snaps Value to
 * Total and then clears the message after a delay, while Clear resets all state.
 */
using System.Threading.Tasks;
using MediaAssistant.Common;

namespace MediaAssistant.ViewModels {
    public class ProgressInfo : BindableBase {
        private string message;

        private int total;

        private int value;

        public bool IsWorking {
            // False whenever Value equals Total, including the 0/0 state left by Clear.
            get { return !(Total == Value); }
        }

        public string Message {
            get { return message; }
            set { SetProperty(ref message, value); }
        }

        public int Total {
            get { return total; }
            set {
                if (SetProperty(ref total, value)) {
                    OnPropertyChanged("Percent");
                    OnPropertyChanged("IsWorking");
                }
            }
        }

        public int Value {
            get { return value; }
            set {
                if (SetProperty(ref this.value, value)) {
                    OnPropertyChanged("Percent");
                    OnPropertyChanged("IsWorking");
                }
            }
        }

        public string Percent {
            get {
                // Uses decimal division, so 1 of 3 gives 33 after Convert.ToInt32 rounding. A
                // Total of 0 or less shows 0, avoiding division by zero.
                return string.Format(
                    "{0}{1}", Total > 0 ? System.Convert.ToInt32(System.Convert.ToDecimal(Value) / System.Convert.ToDecimal(Total) * 100) : 0,
                    Properties.Resources.Str_Common_Scale_Percent);
            }
        }

        public async void Completed() {
            // Writes the field directly, so IsWorking is raised only after the delay.
            SetProperty(ref value, Total, "Value");
            OnPropertyChanged("Percent");

            await Task.Delay(1000);
            // Rechecks because new work may start during the delay.
            if (!IsWorking) {
                Message = string.Empty;
                OnPropertyChanged("IsWorking");
            }
        }

        public void Clear() {
            Total = 0;
            Value = 0;
            Message = string.Empty;
        }
    }
}
