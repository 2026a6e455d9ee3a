/*
 * Gives P205 printers their series name "P205"; everything else comes from PrinterInfoBase.
 */
using MediaAssistant.Core.Entities;
using MediaAssistant.Core.UseCases.MediaManagement;
using MediaAssistant.Printers.Properties;

namespace MediaAssistant.Printers.P205
{
    public class PrinterInfoP205 : PrinterInfoBase
    {
        public override string Series { get { return "P205"; } }

        public PrinterInfoP205(string name, bool isOnline)
            : base(name, isOnline)
        {
        }
    }
}
