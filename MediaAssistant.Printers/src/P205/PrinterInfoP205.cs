/*
 * Printer entry for the P205 series, adding only the fixed Series value "P205".
 */
using MediaAssistant.Core.Entities;

namespace MediaAssistant.Printers.P205
{
    public class PrinterInfoP205 : PrinterInfoBase
    {
        public PrinterInfoP205(string name, bool isOnline) : base(name, isOnline)
        {
        }

        public override string Series { get; } = "P205";
    }
}
