/*
 * Holds P75 media parameters; MediaRecordP75 reads the category, name and ICC profile from them.
 * Here MediaCategory comes first after the header and IccProfile sits in the middle, so this class
 * follows its own native layout and shares no field order with the other models.
 */
using System.Runtime.InteropServices;

namespace MediaAssistant.Printers.SDK
{
    /// <summary>P75 media parameters as the printer library stores them (CPBCommon header first).</summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public class MechaParamP75 : CPBCommon
    {
        public int MediaCategory;
        [MarshalAs(UnmanagedType.U1)]
        public bool AutoCutting;
        public int DryTime;
        public int DryTimeforPage;
        public int EjectRoller;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 260)]
        public byte[] IccProfile;
        [MarshalAs(UnmanagedType.U1)]
        public bool MeasurementPaperWidth;
        [MarshalAs(UnmanagedType.U1)]
        public bool MediaFeedLateralAdjustment;
        public int MultiDutyFactor;
        public int PaperSuction;
        public int PaperThickness;
        public int RollPaperFeedOffset;
        public int CutSheetFeedOffset;
        public int PlatenGap;
        public int MarginPerPage;
        public uint RollMarginFrontEnd;
        public uint RollMarginBackEnd;
        public int RollCoreSize;
        public int RemoveSkew;
        public int Tension;
        /// <summary>
        /// A 64-byte Ansi ByValTStr holds at most 63 characters plus the terminating NUL, and
        /// longer strings are cut off when marshalled.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string MediaTable;

        public MechaParamP75()
        {
            IccProfile = new byte[260];
        }
    }
}
