/*
 * Describes a printer of the P900 series: the series string is fixed to "P900", and name and
 * online state go to the base.
 */
using MediaAssistant.Core.Entities;

namespace MediaAssistant.Printers.P900 {
    public class PrinterInfoP900 : PrinterInfoBase {

        public override string Series {
            get {
                return "P900";
            }
        }

        public PrinterInfoP900(string name, bool isOnline) : base(name, isOnline) {
        }
    }
}
