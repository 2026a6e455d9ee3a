/*
 * Holds the P53 mechanical media settings on top of MechaParamInfoBase and gives them value
 * semantics. Equality compares the base data through the base class and then every P53 field,
 * including the suction, skew, eject roller, bottom offset and roll core settings. GetHashCode
 * folds the same fields. The operators route through EqualityComparer so that null operands are
 * handled, and Clone makes a shallow copy.
 */
using MediaAssistant.Core.Entities;
using System.Collections.Generic;

namespace MediaAssistant.Printers.P53
{
    public class PrinterMediaInfoP53 : MechaParamInfoBase, System.IEquatable<PrinterMediaInfoP53>
    {
        public uint LegacyBaseMedia { get; set; }
        public int PlatenGap { get; set; }
        public int DryTime { get; set; }
        public int DryTimeforPage { get; set; }
        public int Tension { get; set; }
        public int PaperSuction { get; set; }
        public int RollPaperSuction { get; set; }
        public int RemoveSkew { get; set; }
        public int PaperThickness { get; set; }
        public uint RollMarginFrontEnd { get; set; }
        public uint RollMarginBackEnd { get; set; }
        public bool AutoCutting { get; set; }
        public int EjectRoller { get; set; }
        public bool MeasurementPaperWidth { get; set; }
        public int MediaCategory { get; set; }
        public int CutSheetFeedOffset { get; set; }
        public int RollPaperFeedOffset { get; set; }
        public int PaperCassetteFeedOffset { get; set; }
        public int PaperFeedOffsetBottom { get; set; }
        public int RollCoreSize { get; set; }

        /// <summary>
        /// MemberwiseClone copies every field. The P53 properties are all value types, so edits to
        /// the copy leave the source's settings unchanged.
        /// </summary>
        public override object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// Uses the typed comparison for another PrinterMediaInfoP53; any other MechaParamInfoBase
        /// falls back to the base comparison.
        /// </summary>
        public override bool Equals(MechaParamInfoBase other)
        {
            if (other is PrinterMediaInfoP53 infoEqualsCompare)
                return Equals(infoEqualsCompare);
            else
                return base.Equals(other);
        }

        /// <summary>
        /// as yields null for other types, which the typed Equals reports as unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as PrinterMediaInfoP53);
        }

        /// <summary>
        /// other != null uses the overloaded operator, i.e. EqualityComparer.Default, which returns
        /// on null before calling Equals again, so there is no recursion. Adding a field means
        /// updating this method and GetHashCode together, or equal objects could hash differently.
        /// </summary>
        public bool Equals(PrinterMediaInfoP53 other)
        {
            return other != null &&
                   base.Equals(other) &&
                   LegacyBaseMedia == other.LegacyBaseMedia &&
                   PlatenGap == other.PlatenGap &&
                   DryTime == other.DryTime &&
                   DryTimeforPage == other.DryTimeforPage &&
                   Tension == other.Tension &&
                   PaperSuction == other.PaperSuction &&
                   RollPaperSuction == other.RollPaperSuction &&
                   RemoveSkew == other.RemoveSkew &&
                   PaperThickness == other.PaperThickness &&
                   RollMarginFrontEnd == other.RollMarginFrontEnd &&
                   RollMarginBackEnd == other.RollMarginBackEnd &&
                   AutoCutting == other.AutoCutting &&
                   EjectRoller == other.EjectRoller &&
                   MeasurementPaperWidth == other.MeasurementPaperWidth &&
                   MediaCategory == other.MediaCategory &&
                   CutSheetFeedOffset == other.CutSheetFeedOffset &&
                   RollPaperFeedOffset == other.RollPaperFeedOffset &&
                   PaperCassetteFeedOffset == other.PaperCassetteFeedOffset &&
                   PaperFeedOffsetBottom == other.PaperFeedOffsetBottom &&
                   RollCoreSize == other.RollCoreSize;
        }

        /// <summary>
        /// Starts from the base hash, then folds in each compared field with the multiplier
        /// -1521134295. Overflow wraps silently in the default unchecked context.
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode = base.GetHashCode();
            hashCode = hashCode * -1521134295 + LegacyBaseMedia.GetHashCode();
            hashCode = hashCode * -1521134295 + PlatenGap.GetHashCode();
            hashCode = hashCode * -1521134295 + DryTime.GetHashCode();
            hashCode = hashCode * -1521134295 + DryTimeforPage.GetHashCode();
            hashCode = hashCode * -1521134295 + Tension.GetHashCode();
            hashCode = hashCode * -1521134295 + PaperSuction.GetHashCode();
            hashCode = hashCode * -1521134295 + RollPaperSuction.GetHashCode();
            hashCode = hashCode * -1521134295 + RemoveSkew.GetHashCode();
            hashCode = hashCode * -1521134295 + PaperThickness.GetHashCode();
            hashCode = hashCode * -1521134295 + RollMarginFrontEnd.GetHashCode();
            hashCode = hashCode * -1521134295 + RollMarginBackEnd.GetHashCode();
            hashCode = hashCode * -1521134295 + AutoCutting.GetHashCode();
            hashCode = hashCode * -1521134295 + EjectRoller.GetHashCode();
            hashCode = hashCode * -1521134295 + MeasurementPaperWidth.GetHashCode();
            hashCode = hashCode * -1521134295 + MediaCategory.GetHashCode();
            hashCode = hashCode * -1521134295 + CutSheetFeedOffset.GetHashCode();
            hashCode = hashCode * -1521134295 + RollPaperFeedOffset.GetHashCode();
            hashCode = hashCode * -1521134295 + PaperCassetteFeedOffset.GetHashCode();
            hashCode = hashCode * -1521134295 + PaperFeedOffsetBottom.GetHashCode();
            hashCode = hashCode * -1521134295 + RollCoreSize.GetHashCode();
            return hashCode;
        }

        /// <summary>
        /// Two nulls compare equal and a single null compares unequal; otherwise the typed Equals
        /// decides.
        /// </summary>
        public static bool operator ==(PrinterMediaInfoP53 left, PrinterMediaInfoP53 right)
        {
            return EqualityComparer<PrinterMediaInfoP53>.Default.Equals(left, right);
        }

        public static bool operator !=(PrinterMediaInfoP53 left, PrinterMediaInfoP53 right)
        {
            return !(left == right);
        }
    }
}
