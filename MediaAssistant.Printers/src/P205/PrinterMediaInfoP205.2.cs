/*
 * Holds the P205 media parameters as plain properties and gives them value semantics. Clone copies
 * them, and equality and hashing cover the base part plus every property declared here. The == and
 * != operators route through the same IEquatable comparison, so two separately built instances
 * with equal settings compare equal.
 */
using System;
using System.Collections.Generic;
using MediaAssistant.Core.Entities;
using System.ComponentModel.DataAnnotations;

namespace MediaAssistant.Printers.P205
{
    public class PrinterMediaInfoP205 : MechaParamInfoBase, IEquatable<PrinterMediaInfoP205>
    {
        public uint LegacyBaseMedia { get; set; }
        public int PlatenGap { get; set; }
        public int DryTime { get; set; }
        public int DryTimeforPage { get; set; }
        public int Tension { get; set; }
        public int CutSheetSuction { get; set; }
        public int RollPaperSuction { get; set; }
        public int RemoveSkew { get; set; }
        public int PaperThickness { get; set; }
        public uint RollMarginFrontEnd { get; set; }
        public uint RollMarginBackEnd { get; set; }
        public int MediaFeedLateralAdjustment { get; set; }
        public int MarginPerPage { get; set; }
        public bool AutoCutting { get; set; }
        public int EjectRoller { get; set; }
        public bool MeasurementPaperWidth { get; set; }
        public int MediaCategory { get; set; }
        public int MultiDutyFactor { get; set; }
        public int RollPaperFeedOffset { get; set; }
        public int CutSheetFeedOffset { get; set; }
        public int RollCoreSize { get; set; }
        public string IccProfile { get; set; }

        /// <summary>
        /// A shallow MemberwiseClone. Every property declared here is a value type or a string, so
        /// edits to the copy do not reach the original through these fields.
        /// </summary>
        public override object Clone()
        {
            return MemberwiseClone() as PrinterMediaInfoP205;
        }

        /// <summary>
        /// Uses the full comparison when the other object is a P205 parameter set; otherwise falls
        /// back to the base comparison.
        /// </summary>
        public override bool Equals(MechaParamInfoBase other)
        {
            if (other is PrinterMediaInfoP205 o)
            {
                return Equals(o);
            }
            return base.Equals(other);
        }

        /// <summary>
        /// Any object that is not a PrinterMediaInfoP205, including null, becomes null and compares
        /// unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as PrinterMediaInfoP205);
        }

        /// <summary>
        /// Checks the base part first, then each property in declaration order, stopping at the
        /// first difference. A property added to the class must be added here and in GetHashCode,
        /// or equal-looking copies can differ in hash.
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
                   CutSheetSuction == other.CutSheetSuction &&
                   RollPaperSuction == other.RollPaperSuction &&
                   RemoveSkew == other.RemoveSkew &&
                   PaperThickness == other.PaperThickness &&
                   RollMarginFrontEnd == other.RollMarginFrontEnd &&
                   RollMarginBackEnd == other.RollMarginBackEnd &&
                   MediaFeedLateralAdjustment == other.MediaFeedLateralAdjustment &&
                   MarginPerPage == other.MarginPerPage &&
                   AutoCutting == other.AutoCutting &&
                   EjectRoller == other.EjectRoller &&
                   MeasurementPaperWidth == other.MeasurementPaperWidth &&
                   MediaCategory == other.MediaCategory &&
                   MultiDutyFactor == other.MultiDutyFactor &&
                   RollPaperFeedOffset == other.RollPaperFeedOffset &&
                   CutSheetFeedOffset == other.CutSheetFeedOffset &&
                   RollCoreSize == other.RollCoreSize &&
                   IccProfile == other.IccProfile;
        }

        /// <summary>
        /// Starts from the base hash and folds in each property with multiply-and-add, in the same
        /// set as Equals. The int arithmetic runs unchecked, so overflow wraps instead of throwing.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = base.GetHashCode();
            hashCode = hashCode * -1521134295 + LegacyBaseMedia.GetHashCode();
            hashCode = hashCode * -1521134295 + PlatenGap.GetHashCode();
            hashCode = hashCode * -1521134295 + DryTime.GetHashCode();
            hashCode = hashCode * -1521134295 + DryTimeforPage.GetHashCode();
            hashCode = hashCode * -1521134295 + Tension.GetHashCode();
            hashCode = hashCode * -1521134295 + CutSheetSuction.GetHashCode();
            hashCode = hashCode * -1521134295 + RollPaperSuction.GetHashCode();
            hashCode = hashCode * -1521134295 + RemoveSkew.GetHashCode();
            hashCode = hashCode * -1521134295 + PaperThickness.GetHashCode();
            hashCode = hashCode * -1521134295 + RollMarginFrontEnd.GetHashCode();
            hashCode = hashCode * -1521134295 + RollMarginBackEnd.GetHashCode();
            hashCode = hashCode * -1521134295 + MediaFeedLateralAdjustment.GetHashCode();
            hashCode = hashCode * -1521134295 + MarginPerPage.GetHashCode();
            hashCode = hashCode * -1521134295 + AutoCutting.GetHashCode();
            hashCode = hashCode * -1521134295 + EjectRoller.GetHashCode();
            hashCode = hashCode * -1521134295 + MeasurementPaperWidth.GetHashCode();
            hashCode = hashCode * -1521134295 + MediaCategory.GetHashCode();
            hashCode = hashCode * -1521134295 + MultiDutyFactor.GetHashCode();
            hashCode = hashCode * -1521134295 + RollPaperFeedOffset.GetHashCode();
            hashCode = hashCode * -1521134295 + CutSheetFeedOffset.GetHashCode();
            hashCode = hashCode * -1521134295 + RollCoreSize.GetHashCode();
            // The default comparer gives a null IccProfile a fixed hash instead of throwing.
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(IccProfile);
            return hashCode;
        }

        /// <summary>
        /// EqualityComparer.Default treats two nulls as equal and a single null as unequal;
        /// otherwise it calls Equals(PrinterMediaInfoP205).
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
