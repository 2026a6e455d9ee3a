/*
 * Holds the P900 media's mechanical settings on top of MechaParamInfoBase, with value equality
 * over the base part and all eleven properties declared here. Comparing against another P900
 * instance, whether through object, base-typed or operator calls, ends in the typed Equals. The
 * hash code combines the same fields, so equal instances hash alike.
 */
using MediaAssistant.Core.Entities;
using System;
using System.Collections.Generic;

namespace MediaAssistant.Printers.P900 {
    public class PrinterMediaInfoP900 : MechaParamInfoBase, IEquatable<PrinterMediaInfoP900> {

        public uint LegacyBaseMedia { get; set; }
        public int MediaCategory { get; set; }
        public bool AutoCutting { get; set; }
        public int DryTime { get; set; }
        public bool MeasurementPaperWidth { get; set; }
        public int PaperThickness { get; set; }
        public int RollPaperFeedOffset { get; set; }
        public int CutSheetFeedOffset { get; set; }
        public int PlatenGap { get; set; }
        public int NumberOfSheetsCanSet { get; set; }

        public string MediaTable { get; set; }

        /// <summary>
        /// Shallow copy; the properties declared here are value types or strings, so the copy
        /// shares nothing mutable from this class.
        /// </summary>
        public override object Clone() {
            return MemberwiseClone();
        }

        /// <summary>
        /// A non-P900 argument falls back to the base class's comparison.
        /// </summary>
        public override bool Equals(MechaParamInfoBase other) {
            if (other is PrinterMediaInfoP900 p) {
                return Equals(p);
            }

            return base.Equals(other);
        }

        /// <summary>
        /// The as-cast yields null for any other type, which the typed Equals rejects.
        /// </summary>
        public override bool Equals(object obj) {
            return Equals(obj as PrinterMediaInfoP900);
        }

        /// <summary>
        /// GetHashCode must use only fields compared here, so keep the two lists in step.
        /// MediaTable uses string ==, an ordinal, case-sensitive comparison.
        /// </summary>
        public bool Equals(PrinterMediaInfoP900 other) {
            return other != null &&
                   base.Equals(other) &&
                   LegacyBaseMedia == other.LegacyBaseMedia &&
                   MediaCategory == other.MediaCategory &&
                   AutoCutting == other.AutoCutting &&
                   DryTime == other.DryTime &&
                   MeasurementPaperWidth == other.MeasurementPaperWidth &&
                   PaperThickness == other.PaperThickness &&
                   RollPaperFeedOffset == other.RollPaperFeedOffset &&
                   CutSheetFeedOffset == other.CutSheetFeedOffset &&
                   PlatenGap == other.PlatenGap &&
                   NumberOfSheetsCanSet == other.NumberOfSheetsCanSet &&
                   MediaTable == other.MediaTable;
        }

        /// <summary>
        /// Multiplies by a fixed constant and adds each field in the Equals order. Overflow wraps
        /// in the default unchecked context, and a null MediaTable hashes as 0 through the default
        /// comparer.
        /// </summary>
        public override int GetHashCode() {
            var hashCode = base.GetHashCode();
            hashCode = hashCode * -1521134295 + LegacyBaseMedia.GetHashCode();
            hashCode = hashCode * -1521134295 + MediaCategory.GetHashCode();
            hashCode = hashCode * -1521134295 + AutoCutting.GetHashCode();
            hashCode = hashCode * -1521134295 + DryTime.GetHashCode();
            hashCode = hashCode * -1521134295 + MeasurementPaperWidth.GetHashCode();
            hashCode = hashCode * -1521134295 + PaperThickness.GetHashCode();
            hashCode = hashCode * -1521134295 + RollPaperFeedOffset.GetHashCode();
            hashCode = hashCode * -1521134295 + CutSheetFeedOffset.GetHashCode();
            hashCode = hashCode * -1521134295 + PlatenGap.GetHashCode();
            hashCode = hashCode * -1521134295 + NumberOfSheetsCanSet.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(MediaTable);
            return hashCode;
        }

        /// <summary>
        /// The default comparer treats two nulls as equal and exactly one null as unequal before
        /// calling the typed Equals.
        /// </summary>
        public static bool operator ==(PrinterMediaInfoP900 left, PrinterMediaInfoP900 right) {
            return EqualityComparer<PrinterMediaInfoP900>.Default.Equals(left, right);
        }

        public static bool operator !=(PrinterMediaInfoP900 left, PrinterMediaInfoP900 right) {
            return !(left == right);
        }
    }
}
