/*
 * Holds P205 media parameters read from the library. MediaRecordP205 takes MediaCategory for its
 * category name and sort value, and decodes IccProfile to decide PS unit support. With Pack 1 the
 * fields sit back to back in declared order.
 */
using System.Runtime.InteropServices;

namespace MediaAssistant.Printers.SDK
{
    /// <summary>P205 media parameters as the printer library stores them (CPBCommon header first).</summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public class MechaParamP205 : CPBCommon
    {
        public int PlatenGap;
        public int DryTime;
        public int DryTimeforPage;
        public int Tension;
        public int CutSheetSuction;
        public int RollPaperSuction;
        public int RemoveSkew;
        public int PaperThickness;
        public uint RollMarginFrontEnd;
        public uint RollMarginBackEnd;
        public int MediaFeedLateralAdjustment;
        public int MarginPerPage;
        [MarshalAs(UnmanagedType.U1)]
        public bool AutoCutting;
        public int EjectRoller;
        [MarshalAs(UnmanagedType.U1)]
        public bool MeasurementPaperWidth;
        public int MediaCategory;
        public int MultiDutyFactor;
        public int CutSheetFeedOffset;
        public int RollPaperFeedOffset;
        public int RollCoreSize;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 260)]
        public byte[] IccProfile;

        /// <summary>
        /// The constructor allocates the full 260 bytes, so a freshly built instance matches the
        /// declared size when it is marshalled to the native edit or update calls.
        /// </summary>
        public MechaParamP205()
        {
            IccProfile = new byte[260];
        }
    }
}
