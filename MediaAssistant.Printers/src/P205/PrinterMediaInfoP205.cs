/*
 * Holds the P205 mechanical media settings on top of MechaParamInfoBase and gives them value
 * semantics. Equality first compares the base data through the base class, then each P205 field.
 * GetHashCode folds the same fields, and both operators go through EqualityComparer so that null
 * operands are handled. Clone makes a shallow copy.
 */
using MediaAssistant.Core.Entities;
using System.Collections.Generic;

namespace MediaAssistant.Printers.P205
{
    public class PrinterMediaInfoP205 : MechaParamInfoBase, System.IEquatable<PrinterMediaInfoP205>
    {
        public uint LegacyBaseMedia { get; set; }
        public int PlatenGap { get; set; }
        public int DryTime { get; set; }
        public int DryTimeforPage { get; set; }
        public int Tension { get; set; }
        public int RollPaperSuction { get; set; }
        public int PaperThickness { get; set; }
        public uint RollMarginFrontEnd { get; set; }
        public uint RollMarginBackEnd { get; set; }
        public bool AutoCutting { get; set; }
        public bool MeasurementPaperWidth { get; set; }
        public int MediaCategory { get; set; }
        public int CutSheetFeedOffset { get; set; }
        public int RollPaperFeedOffset { get; set; }
        public int PaperCassetteFeedOffset { get; set; }

        /// <summary>
        /// MemberwiseClone copies every field. All the P205 properties are value types, so the
        /// copy's settings can change without touching the source.
        /// </summary>
        public override object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// Uses the typed comparison when the other object is a PrinterMediaInfoP205; otherwise
        /// falls back to the base comparison.
        /// </summary>
        public override bool Equals(MechaParamInfoBase other)
        {
            if (other is PrinterMediaInfoP205 infoEqualsCompare)
                return Equals(infoEqualsCompare);
            else
                return base.Equals(other);
        }

        /// <summary>
        /// The as cast yields null for any other type, and the typed Equals treats null as unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as PrinterMediaInfoP205);
        }

        /// <summary>
        /// other != null goes through the overloaded operator to EqualityComparer.Default, which
        /// checks for null before calling Equals, so this does not recurse. A new field must be
        /// added both here and in GetHashCode to keep equal objects hashing alike.
        /// </summary>
        public bool Equals(PrinterMediaInfoP205 other)
        {
            return other != null &&
                   base.Equals(other) &&
                   LegacyBaseMedia == other.LegacyBaseMedia &&
                   PlatenGap == other.PlatenGap &&
                   DryTime == other.DryTime &&
                   DryTimeforPage == other.DryTimeforPage &&
                   Tension == other.Tension &&
                   RollPaperSuction == other.RollPaperSuction &&
                   PaperThickness == other.PaperThickness &&
                   RollMarginFrontEnd == other.RollMarginFrontEnd &&
                   RollMarginBackEnd == other.RollMarginBackEnd &&
                   AutoCutting == other.AutoCutting &&
                   MeasurementPaperWidth == other.MeasurementPaperWidth &&
                   MediaCategory == other.MediaCategory &&
                   CutSheetFeedOffset == other.CutSheetFeedOffset &&
                   RollPaperFeedOffset == other.RollPaperFeedOffset &&
                   PaperCassetteFeedOffset == other.PaperCassetteFeedOffset;
        }

        /// <summary>
        /// Folds each compared field in with the multiplier -1521134295. Overflow wraps in the
        /// default unchecked context, so the large intermediate products are expected.
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode = base.GetHashCode() * -1521134295;
            hashCode = hashCode * -1521134295 + LegacyBaseMedia.GetHashCode();
            hashCode = hashCode * -1521134295 + PlatenGap.GetHashCode();
            hashCode = hashCode * -1521134295 + DryTime.GetHashCode();
            hashCode = hashCode * -1521134295 + DryTimeforPage.GetHashCode();
            hashCode = hashCode * -1521134295 + Tension.GetHashCode();
            hashCode = hashCode * -1521134295 + RollPaperSuction.GetHashCode();
            hashCode = hashCode * -1521134295 + PaperThickness.GetHashCode();
            hashCode = hashCode * -1521134295 + RollMarginFrontEnd.GetHashCode();
            hashCode = hashCode * -1521134295 + RollMarginBackEnd.GetHashCode();
            hashCode = hashCode * -1521134295 + AutoCutting.GetHashCode();
            hashCode = hashCode * -1521134295 + MeasurementPaperWidth.GetHashCode();
            hashCode = hashCode * -1521134295 + MediaCategory.GetHashCode();
            hashCode = hashCode * -1521134295 + CutSheetFeedOffset.GetHashCode();
            hashCode = hashCode * -1521134295 + RollPaperFeedOffset.GetHashCode();
            hashCode = hashCode * -1521134295 + PaperCassetteFeedOffset.GetHashCode();
            return hashCode;
        }

        /// <summary>
        /// Two nulls are equal and a single null is unequal; otherwise the typed Equals decides.
        /// </summary>
        public static bool operator ==(PrinterMediaInfoP205 left, PrinterMediaInfoP205 right)
        {
            return EqualityComparer<PrinterMediaInfoP205>.Default.Equals(left, right);
        }

        public static bool operator !=(PrinterMediaInfoP205 left, PrinterMediaInfoP205 right)
        {
            return !(left == right);
        }
    }
}
