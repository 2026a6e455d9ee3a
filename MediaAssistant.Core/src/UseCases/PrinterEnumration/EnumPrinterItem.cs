/*
 * Pairs a printer with whether enumeration found it online; both values are fixed at construction.
 */
using MediaAssistant.Core.Entities;

namespace MediaAssistant.Core.UseCases.PrinterEnumration
{
    public class EnumPrinterItem
    {
        public IEmxPrinter Printer { get; }
        public bool IsOnline { get; }

        public EnumPrinterItem(IEmxPrinter printer, bool isOnline)
        {
            Printer = printer;
            IsOnline = isOnline;
        }
    }
}
