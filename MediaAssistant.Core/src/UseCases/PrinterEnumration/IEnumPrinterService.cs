/*
 * Lists printers as EnumPrinterItem entries, either blocking the caller or as an awaitable task.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MediaAssistant.Core.UseCases.PrinterEnumration
{
    public interface IEnumPrinterService
    {
        IEnumerable<EnumPrinterItem> EnumPrinter();
        Task<IEnumerable<EnumPrinterItem>> EnumPrinterAsync();
    }
}
