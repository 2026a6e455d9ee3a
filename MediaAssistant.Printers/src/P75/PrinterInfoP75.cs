/*
 * Printer list entry that reports its series as "P75" and otherwise uses the base name and online
 * state.
 */
using MediaAssistant.Core.Entities;

namespace MediaAssistant.Printers.P75
{
    public class PrinterInfoP75 : PrinterInfoBase
    {
        public override string Series
        {
            get
            {
                return "P75";
            }
        }

        public PrinterInfoP75(string name, bool isOnline)
            : base(name, isOnline)
        {
        }
    }
}
