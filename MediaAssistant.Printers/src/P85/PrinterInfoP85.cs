using MediaAssistant.Core.Entities;

namespace MediaAssistant.Printers.P85
{
    /// <summary>
    /// Info about P85 printers.
    /// </summary>
    public class PrinterInfoP85 : PrinterInfoBase
    {
        /// <summary>
        /// Series.
        /// </summary>
        public override string Series => "P85";

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name">Name.</param>
        /// <param name="isOnline">Is online.</param>
        public PrinterInfoP85(string name, bool isOnline) : base(name, isOnline) { }
    }
}
