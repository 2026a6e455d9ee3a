/*
 * Lays out P53 media parameters after the CPBCommon header with Pack 1. The base constructor sets
 * cbSize from the marshalled size of this subclass, so adding or removing a field changes the size
 * the library is told.
 */
using System.Runtime.InteropServices;

namespace MediaAssistant.Printers.SDK
{
    /// <summary>P53 media parameters as the printer library stores them (CPBCommon header first).</summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public class MechaParamP53 : CPBCommon
    {
        public int PlatenGap;
        public int DryTime;
        public int DryTimeforPage;
        public int Tension;
        public int PaperSuction;
        public int RollPaperSuction;
        public int RemoveSkew;
        public int PaperThickness;
        public uint RollMarginFrontEnd;
        public uint RollMarginBackEnd;
        /// <summary>
        /// A one-byte bool, matching the native field width rather than the default four-byte BOOL.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public bool AutoCutting;
        public int EjectRoller;
        [MarshalAs(UnmanagedType.U1)]
        public bool MeasurementPaperWidth;
        public int MediaCategory;
        public int CutSheetFeedOffset;
        public int RollPaperFeedOffset;
        public int PaperCassetteFeedOffset;
        public int PaperFeedOffsetBottom;
        public int RollCoreSize;
    }
}
