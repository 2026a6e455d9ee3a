/*
 * Holds P900 media parameters. EP_GetMediaInfoID steps through native memory by their marshalled
 * size, so the fields must match the native record exactly.
 */
using System.Runtime.InteropServices;

namespace MediaAssistant.Printers.SDK
{
    /// <summary>P900 media parameters as the printer library stores them (CPBCommon header first).</summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public class MechaParamP900 : CPBCommon
    {
        public int MediaCategory;
        public int DryTime;
        [MarshalAs(UnmanagedType.U1)]
        public bool MeasurementPaperWidth;
        public int PaperThickness;
        public int RollPaperFeedOffset;
        public int CutSheetFeedOffset;
        public int PlatenGap;
        public int NumberOfSheetsCanSet;
        /// <summary>
        /// Holds at most 63 Ansi characters plus the terminating NUL.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string MediaTable;
    }
}
