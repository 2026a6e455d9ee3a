/*
 * Holds P85 media parameters, including two MultiDutyFactor fields and an EjectRollerForStacker
 * field. cbSize and EP_GetMediaInfoID, which steps through native memory by the marshalled size,
 * both depend on this exact layout. Fields stay in native order with Pack 1.
 */
using System.Runtime.InteropServices;

namespace MediaAssistant.Printers.SDK
{
    /// <summary>P85 media parameters as the printer library stores them (CPBCommon header first).</summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public class MechaParamP85 : CPBCommon
    {
        public int PlatenGap;
        public int DryTime;
        public int DryTimeforPage;
        public int TensionA;
        public int CutSheetSuction;
        public int RollPaperSuction;
        public int RemoveSkew;
        public int WindingUpTension;
        public int PaperThickness;
        public int TensionB;
        public int EjectRollerForStacker;
        public uint RollMarginFrontEnd;
        public uint RollMarginBackEnd;
        [MarshalAs(UnmanagedType.U1)]
        public bool MediaFeedLateralAdjustment;
        public int MarginPerPage;
        [MarshalAs(UnmanagedType.U1)]
        public bool AutoCutting;
        public int EjectRoller;
        [MarshalAs(UnmanagedType.U1)]
        public bool MeasurementPaperWidth;
        public int MediaCategory;
        public int MultiDutyFactorColor;
        public int MultiDutyFactorBlack;
        public int RollPaper1FeedOffset;
        public int RollPaper2FeedOffset;
        public int CutSheetFeedOffset;
        public int RollCoreSize;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 260)]
        public byte[] IccProfile;

        /// <summary>
        /// Preallocated at the 260-byte SizeConst, so an instance built in code has a buffer of the
        /// declared length when sent to the native calls.
        /// </summary>
        public MechaParamP85()
        {
            IccProfile = new byte[260];
        }
    }
}
