/*
 * Mutable set of P75 mechanical media settings with value equality: two instances are equal when
 * the base comparison holds and every property declared here matches. The typed Equals, the object
 * Equals, the base-typed override and the == operator all end in the same field-by-field
 * comparison, and GetHashCode folds in the same fields in the same order so equal objects hash
 * alike. Clone makes a memberwise copy; each property declared here is a value type or a string,
 * so the copy's own values can change without touching the original.
 */
using MediaAssistant.Core.Entities;
using System;
using System.Collections.Generic;

namespace MediaAssistant.Printers.P75
{
    public class PrinterMediaInfoP75 : MechaParamInfoBase, IEquatable<PrinterMediaInfoP75>
    {
        public uint LegacyBaseMedia { get; set; }
        public int MediaCategory { get; set; }
        public bool AutoCutting { get; set; }
        public int DryTime { get; set; }
        public int DryTimeforPage { get; set; }
        public int EjectRoller { get; set; }
        public string IccProfile { get; set; }
        public bool MeasurementPaperWidth { get; set; }
        public bool MediaFeedLateralAdjustment { get; set; }
        public int MultiDutyFactor { get; set; }
        /// <summary>
        /// Packs two settings, cut-sheet suction in byte 0 and roll-paper suction in byte 1, as
        /// EditMediaP75ViewModel reads and writes them.
        /// </summary>
        public int PaperSuction { get; set; }
        public int PaperThickness { get; set; }
        public int RollPaperFeedOffset { get; set; }
        public int CutSheetFeedOffset { get; set; }
        public int PlatenGap { get; set; }
        public int MarginPerPage { get; set; }
        public uint RollMarginFrontEnd { get; set; }
        public uint RollMarginBackEnd { get; set; }
        public int RollCoreSize { get; set; }
        public int RemoveSkew { get; set; }
        public int Tension { get; set; }
        public string MediaTable { get; set; }

        public override object Clone()
        {
            // MemberwiseClone keeps the runtime type, so the cast always succeeds.
            return (PrinterMediaInfoP75)this.MemberwiseClone();
        }

        /// <summary>
        /// Routes to the typed comparison when other is a PrinterMediaInfoP75, so comparing through
        /// a base reference still checks the P75 fields; otherwise only the base comparison
        /// decides.
        /// </summary>
        public override bool Equals(MechaParamInfoBase other)
        {
            if ((other as PrinterMediaInfoP75) is not null)
            {
                return this.Equals((PrinterMediaInfoP75)other);
            }

            return base.Equals(other);
        }

        /// <summary>
        /// Anything that is not a PrinterMediaInfoP75, null included, becomes null through as and
        /// compares unequal.
        /// </summary>
        public override bool Equals(object? obj)
        {
            return this.Equals(obj as PrinterMediaInfoP75);
        }

        /// <summary>
        /// String properties compare ordinally with ==, so two nulls match but null and an empty
        /// string do not.
        /// </summary>
        public bool Equals(PrinterMediaInfoP75? other)
        {
            return other != null &&
                   base.Equals(other) &&
                   LegacyBaseMedia == other.LegacyBaseMedia &&
                   MediaCategory == other.MediaCategory &&
                   AutoCutting == other.AutoCutting &&
                   DryTime == other.DryTime &&
                   DryTimeforPage == other.DryTimeforPage &&
                   EjectRoller == other.EjectRoller &&
                   IccProfile == other.IccProfile &&
                   MeasurementPaperWidth == other.MeasurementPaperWidth &&
                   MediaFeedLateralAdjustment == other.MediaFeedLateralAdjustment &&
                   MultiDutyFactor == other.MultiDutyFactor &&
                   PaperSuction == other.PaperSuction &&
                   PaperThickness == other.PaperThickness &&
                   RollPaperFeedOffset == other.RollPaperFeedOffset &&
                   CutSheetFeedOffset == other.CutSheetFeedOffset &&
                   PlatenGap == other.PlatenGap &&
                   MarginPerPage == other.MarginPerPage &&
                   RollMarginFrontEnd == other.RollMarginFrontEnd &&
                   RollMarginBackEnd == other.RollMarginBackEnd &&
                   RollCoreSize == other.RollCoreSize &&
                   RemoveSkew == other.RemoveSkew &&
                   Tension == other.Tension &&
                   MediaTable == other.MediaTable;
        }

        /// <summary>
        /// Starts from the base hash and, for each field, multiplies the running value by a fixed
        /// constant before adding that field's hash; IccProfile and MediaTable go through the
        /// default string comparer, which gives 0 for null. Every input is a settable property, so
        /// changing any of them changes the hash.
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode = base.GetHashCode();
            hashCode = hashCode * -1521134295 + LegacyBaseMedia.GetHashCode();
            hashCode = hashCode * -1521134295 + MediaCategory.GetHashCode();
            hashCode = hashCode * -1521134295 + AutoCutting.GetHashCode();
            hashCode = hashCode * -1521134295 + DryTime.GetHashCode();
            hashCode = hashCode * -1521134295 + DryTimeforPage.GetHashCode();
            hashCode = hashCode * -1521134295 + EjectRoller.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(IccProfile);
            hashCode = hashCode * -1521134295 + MeasurementPaperWidth.GetHashCode();
            hashCode = hashCode * -1521134295 + MediaFeedLateralAdjustment.GetHashCode();
            hashCode = hashCode * -1521134295 + MultiDutyFactor.GetHashCode();
            hashCode = hashCode * -1521134295 + PaperSuction.GetHashCode();
            hashCode = hashCode * -1521134295 + PaperThickness.GetHashCode();
            hashCode = hashCode * -1521134295 + RollPaperFeedOffset.GetHashCode();
            hashCode = hashCode * -1521134295 + CutSheetFeedOffset.GetHashCode();
            hashCode = hashCode * -1521134295 + PlatenGap.GetHashCode();
            hashCode = hashCode * -1521134295 + MarginPerPage.GetHashCode();
            hashCode = hashCode * -1521134295 + RollMarginFrontEnd.GetHashCode();
            hashCode = hashCode * -1521134295 + RollMarginBackEnd.GetHashCode();
            hashCode = hashCode * -1521134295 + RollCoreSize.GetHashCode();
            hashCode = hashCode * -1521134295 + RemoveSkew.GetHashCode();
            hashCode = hashCode * -1521134295 + Tension.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(MediaTable);
            return hashCode;
        }

        /// <summary>
        /// EqualityComparer.Default treats two nulls as equal and a single null as unequal, and
        /// otherwise calls the typed Equals.
        /// </summary>
        public static bool operator ==(PrinterMediaInfoP75? left, PrinterMediaInfoP75? right)
        {
            return EqualityComparer<PrinterMediaInfoP75>.Default.Equals(left, right);
        }

        public static bool operator !=(PrinterMediaInfoP75? left, PrinterMediaInfoP75? right)
        {
            return !(left == right);
        }
    }
}
