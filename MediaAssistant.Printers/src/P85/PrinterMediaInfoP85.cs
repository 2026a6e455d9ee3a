/*
 * Holds one P85 media's mechanical settings on top of the shared MechaParamInfoBase and gives them
 * value semantics. Equality runs the base comparison and then checks every property declared here.
 * GetHashCode mixes the same properties in the same order. The == and != operators go through the
 * typed Equals, so a property added to the class must be added to Equals and GetHashCode alike.
 * Clone makes a field-by-field copy, so one set of settings can be changed apart from the other.
 */
using System;
using System.Collections.Generic;
using MediaAssistant.Core.Entities;

namespace MediaAssistant.Printers.P85
{
    /// <summary>
    /// Mecha param for P85.
    /// </summary>
    public class PrinterMediaInfoP85 : MechaParamInfoBase, IEquatable<PrinterMediaInfoP85>
    {
        /// <summary>
        /// Legacy base media.
        /// </summary>
        public uint LegacyBaseMedia { get; set; }

        /// <summary>
        /// Platen gap.
        /// </summary>
        public int PlatenGap { get; set; }

        /// <summary>
        /// Dry time.
        /// </summary>
        public int DryTime { get; set; }

        /// <summary>
        /// Dry time for page.
        /// </summary>
        public int DryTimeforPage { get; set; }

        /// <summary>
        /// Tension A.
        /// </summary>
        public int TensionA { get; set; }
 
        /// <summary>
        /// Cut sheet suction.
        /// </summary>
        public int CutSheetSuction { get; set; }

        /// <summary>
        /// Roll paper suction.
        /// </summary>
        public int RollPaperSuction { get; set; }

        /// <summary>
        /// Remove skew.
        /// </summary>
        public int RemoveSkew { get; set; }

        /// <summary>
        /// Winding up tension.
        /// </summary>
        public int WindingUpTension { get; set; }

        /// <summary>
        /// Paper thickness.
        /// </summary>
        public int PaperThickness { get; set; }
 
        /// <summary>
        /// Tension B.
        /// </summary>
        public int TensionB { get; set; }

        /// <summary>
        /// Eject roller for stacker.
        /// </summary>
        public int EjectRollerForStacker { get; set; }

        public uint RollMarginFrontEnd { get; set; }

        public uint RollMarginBackEnd { get; set; }

        public bool MediaFeedLateralAdjustment { get; set; }

        public int MarginPerPage { get; set; }
 
        /// <summary>
        /// Auto cutting.
        /// </summary>
        public bool AutoCutting { get; set; }

        /// <summary>
        /// Eject roller.
        /// </summary>
        public int EjectRoller { get; set; }

        /// <summary>
        /// Measurement paper width.
        /// </summary>
        public bool MeasurementPaperWidth { get; set; }

        public int MediaCategory { get; set; }

        public int MultiDutyFactorColor { get; set; }

        public int MultiDutyFactorBlack { get; set; }

        public int RollPaper1FeedOffset { get; set; }

        public int RollPaper2FeedOffset { get; set; }

        public int CutSheetFeedOffset { get; set; }

        public int RollCoreSize { get; set; }

        /// <summary>
        /// Compared with string ==, which is ordinal and treats two nulls as equal, and hashed
        /// through the default string comparer, which accepts null.
        /// </summary>
        public string IccProfile { get; set; }

        /// <summary>
        /// Clone.
        /// </summary>
        public override object Clone()
        {
            // MemberwiseClone copies fields shallowly; every property declared in this class is a
            // value type or a string, so these members of the copy can be set without affecting
            // the source.
            return this.MemberwiseClone();
        }

        /// <summary>
        /// Equals.
        /// </summary>
        public override bool Equals(MechaParamInfoBase other)
        {
            // A P85 argument gets the full comparison; any other argument is judged by base.Equals
            // alone, so the P85 properties play no part.
            if (other is PrinterMediaInfoP85 p85) return Equals(p85);
            return base.Equals(other);
        }

        public override bool Equals(object obj)
        {
            // An argument that is null or not a P85 casts to null, which the typed overload turns
            // into false.
            return Equals(obj as PrinterMediaInfoP85);
        }

        public bool Equals(PrinterMediaInfoP85 other)
        {
            // The null check comes first, so nothing is read from a null argument; the chain stops
            // at the first mismatch, and base.Equals checks the inherited state before the
            // properties here.
            return other != null &&
                   base.Equals(other) &&
                   LegacyBaseMedia == other.LegacyBaseMedia &&
                   PlatenGap == other.PlatenGap &&
                   DryTime == other.DryTime &&
                   DryTimeforPage == other.DryTimeforPage &&
                   TensionA == other.TensionA &&
                   CutSheetSuction == other.CutSheetSuction &&
                   RollPaperSuction == other.RollPaperSuction &&
                   RemoveSkew == other.RemoveSkew &&
                   WindingUpTension == other.WindingUpTension &&
                   PaperThickness == other.PaperThickness &&
                   TensionB == other.TensionB &&
                   EjectRollerForStacker == other.EjectRollerForStacker &&
                   RollMarginFrontEnd == other.RollMarginFrontEnd &&
                   RollMarginBackEnd == other.RollMarginBackEnd &&
                   MediaFeedLateralAdjustment == other.MediaFeedLateralAdjustment &&
                   MarginPerPage == other.MarginPerPage &&
                   AutoCutting == other.AutoCutting &&
                   EjectRoller == other.EjectRoller &&
                   MeasurementPaperWidth == other.MeasurementPaperWidth &&
                   MediaCategory == other.MediaCategory &&
                   MultiDutyFactorColor == other.MultiDutyFactorColor &&
                   MultiDutyFactorBlack == other.MultiDutyFactorBlack &&
                   RollPaper1FeedOffset == other.RollPaper1FeedOffset &&
                   RollPaper2FeedOffset == other.RollPaper2FeedOffset &&
                   CutSheetFeedOffset == other.CutSheetFeedOffset &&
                   RollCoreSize == other.RollCoreSize &&
                   IccProfile == other.IccProfile;
        }

        public override int GetHashCode()
        {
            // Seeds with the base hash, then for each property multiplies the running value by
            // -1521134295 and adds that property's hash. Equal objects take identical steps and so
            // hash alike, provided the property set matches Equals.
            var hashCode = base.GetHashCode();
            hashCode = hashCode * -1521134295 + LegacyBaseMedia.GetHashCode();
            hashCode = hashCode * -1521134295 + PlatenGap.GetHashCode();
            hashCode = hashCode * -1521134295 + DryTime.GetHashCode();
            hashCode = hashCode * -1521134295 + DryTimeforPage.GetHashCode();
            hashCode = hashCode * -1521134295 + TensionA.GetHashCode();
            hashCode = hashCode * -1521134295 + CutSheetSuction.GetHashCode();
            hashCode = hashCode * -1521134295 + RollPaperSuction.GetHashCode();
            hashCode = hashCode * -1521134295 + RemoveSkew.GetHashCode();
            hashCode = hashCode * -1521134295 + WindingUpTension.GetHashCode();
            hashCode = hashCode * -1521134295 + PaperThickness.GetHashCode();
            hashCode = hashCode * -1521134295 + TensionB.GetHashCode();
            hashCode = hashCode * -1521134295 + EjectRollerForStacker.GetHashCode();
            hashCode = hashCode * -1521134295 + RollMarginFrontEnd.GetHashCode();
            hashCode = hashCode * -1521134295 + RollMarginBackEnd.GetHashCode();
            hashCode = hashCode * -1521134295 + MediaFeedLateralAdjustment.GetHashCode();
            hashCode = hashCode * -1521134295 + MarginPerPage.GetHashCode();
            hashCode = hashCode * -1521134295 + AutoCutting.GetHashCode();
            hashCode = hashCode * -1521134295 + EjectRoller.GetHashCode();
            hashCode = hashCode * -1521134295 + MeasurementPaperWidth.GetHashCode();
            hashCode = hashCode * -1521134295 + MediaCategory.GetHashCode();
            hashCode = hashCode * -1521134295 + MultiDutyFactorColor.GetHashCode();
            hashCode = hashCode * -1521134295 + MultiDutyFactorBlack.GetHashCode();
            hashCode = hashCode * -1521134295 + RollPaper1FeedOffset.GetHashCode();
            hashCode = hashCode * -1521134295 + RollPaper2FeedOffset.GetHashCode();
            hashCode = hashCode * -1521134295 + CutSheetFeedOffset.GetHashCode();
            hashCode = hashCode * -1521134295 + RollCoreSize.GetHashCode();
            // EqualityComparer<string>.Default gives 0 for a null IccProfile instead of throwing.
            return hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(IccProfile);
        }

        public static bool operator ==(PrinterMediaInfoP85 left, PrinterMediaInfoP85 right)
        {
            // EqualityComparer<T>.Default treats two nulls as equal and a single null as unequal
            // before calling the typed Equals, so == does not throw on null operands.
            return EqualityComparer<PrinterMediaInfoP85>.Default.Equals(left, right);
        }

        public static bool operator !=(PrinterMediaInfoP85 left, PrinterMediaInfoP85 right)
        {
            // Defined as the exact negation of ==, so the two operators always give opposite
            // results.
            return !(left == right);
        }
    }
}
