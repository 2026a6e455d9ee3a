using MediaAssistant.Core.Entities;
using MediaAssistant.Printers.SDK;

namespace MediaAssistant.Printers.P110
{
    /// <summary>
    /// P110機向けプリンタ情報
    /// </summary>
    public class PrinterInfoP110 : PrinterInfoBase
    {
        #region Constructors
        /// <summary>
        /// <para>Pass the constructor if you need to supply a name as a string, when generating.</para>
        /// </summary>
        /// <param name="name">Name of printer</param>
        /// <param name="isOnline">isOnline of state</param>
        public PrinterInfoP110(string name, bool isOnline)
            : base(name, isOnline)
        {
        }
        #endregion Constructors

        #region Properties
        /// <summary>
        /// <para>Get the product series of printer.</para>
        /// </summary>
        public override string Series => "P110";
        #endregion // Properties
    }
}
