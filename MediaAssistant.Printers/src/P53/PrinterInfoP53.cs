/*
 * Printer entry for the P53 series, adding only the fixed Series value "P53".
 */
using MediaAssistant.Core.Entities;

namespace MediaAssistant.Printers.P53
{
    public class PrinterInfoP53 : PrinterInfoBase
    {
        public PrinterInfoP53(string name, bool isOnline) : base(name, isOnline)
        {
        }

        public override string Series { get; } = "P53";
    }
}
