/*
 * Holds one P110 media's mechanical parameters as flat settable properties and gives them value
 * semantics. Clone makes a memberwise copy. Equals(object), Equals(MechaParamInfoBase) and the ==
 * and != operators all lead into Equals(PrinterMediaInfoP110), which compares the base state and
 * then every property declared here. GetHashCode folds in the same properties in the same order,
 * so the two lists must change together or equal objects will stop hashing alike.
 */
using System;
using System.Collections.Generic;
using MediaAssistant.Core.Entities;

namespace MediaAssistant.Printers.P110
{
    /// <summary>
    /// P110向け媒体情報
    /// </summary>
    public class PrinterMediaInfoP110 : MechaParamInfoBase, IEquatable<PrinterMediaInfoP110>
    {
        #region Public Methods
        /// <inheritdoc/>
        public override object Clone()
        {
            // MemberwiseClone copies each field of the instance, and every property declared in
            // this class is a value type, so changing these values on the copy leaves the source
            // unchanged.
            return (PrinterMediaInfoP110)this.MemberwiseClone();
        }
        /// <inheritdoc />
        public override bool Equals(MechaParamInfoBase? other)
        {
            // A P110 argument gets the full field-by-field comparison; any other argument,
            // including null, is handed to the base comparison instead.
            return other is PrinterMediaInfoP110 pother ? this.Equals(pother) : base.Equals(other);
        }
        /// <inheritdoc />
        public override bool Equals(object? obj)
        {
            // The as cast turns null or any other type into null, which the typed overload below
            // rejects, so through this path only P110 instances can compare equal.
            return this.Equals(obj as PrinterMediaInfoP110);
        }
        /// <inheritdoc />
        public bool Equals(PrinterMediaInfoP110? other)
        {
            // Null is rejected before any member is read; the base check runs first, then each
            // property of this class, and && stops at the first difference.
            return other != null &&
                   base.Equals(other) &&
                   this.LegacyBaseMedia == other.LegacyBaseMedia &&
                   this.PlatenGap == other.PlatenGap &&
                   this.DryTime == other.DryTime &&
                   this.DryTimeforPage == other.DryTimeforPage &&
                   this.TensionA == other.TensionA &&
                   this.CutSheetSuction == other.CutSheetSuction &&
                   this.RollPaperSuction == other.RollPaperSuction &&
                   this.RemoveSkew == other.RemoveSkew &&
                   this.WindingUpTension == other.WindingUpTension &&
                   this.PaperThickness == other.PaperThickness &&
                   this.TensionB == other.TensionB &&
                   this.RollMarginFrontEnd == other.RollMarginFrontEnd &&
                   this.RollMarginBackEnd == other.RollMarginBackEnd &&
                   this.MediaFeedLateralAdjustment == other.MediaFeedLateralAdjustment &&
                   this.MarginPerPage == other.MarginPerPage &&
                   this.AutoCutting == other.AutoCutting &&
                   this.EjectRoller == other.EjectRoller &&
                   this.MeasurementPaperWidth == other.MeasurementPaperWidth &&
                   this.MediaCategory == other.MediaCategory &&
                   this.RollPaper1FeedOffset == other.RollPaper1FeedOffset &&
                   this.RollPaper2FeedOffset == other.RollPaper2FeedOffset &&
                   this.CutSheetFeedOffset == other.CutSheetFeedOffset &&
                   this.RollCoreSize == other.RollCoreSize;
        }
        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Starts from the base hash, then for each property multiplies by -1521134295 and adds
            // that property's hash, with overflow wrapping because arithmetic is unchecked by
            // default. Example: a running value of 1 and a next hash of 2 give 1 * -1521134295 + 2
            // = -1521134293.
            int hashCode = base.GetHashCode();
            hashCode = hashCode * -1521134295 + this.LegacyBaseMedia.GetHashCode();
            hashCode = hashCode * -1521134295 + this.PlatenGap.GetHashCode();
            hashCode = hashCode * -1521134295 + this.DryTime.GetHashCode();
            hashCode = hashCode * -1521134295 + this.DryTimeforPage.GetHashCode();
            hashCode = hashCode * -1521134295 + this.TensionA.GetHashCode();
            hashCode = hashCode * -1521134295 + this.CutSheetSuction.GetHashCode();
            hashCode = hashCode * -1521134295 + this.RollPaperSuction.GetHashCode();
            hashCode = hashCode * -1521134295 + this.RemoveSkew.GetHashCode();
            hashCode = hashCode * -1521134295 + this.WindingUpTension.GetHashCode();
            hashCode = hashCode * -1521134295 + this.PaperThickness.GetHashCode();
            hashCode = hashCode * -1521134295 + this.TensionB.GetHashCode();
            hashCode = hashCode * -1521134295 + this.RollMarginFrontEnd.GetHashCode();
            hashCode = hashCode * -1521134295 + this.RollMarginBackEnd.GetHashCode();
            hashCode = hashCode * -1521134295 + this.MediaFeedLateralAdjustment.GetHashCode();
            hashCode = hashCode * -1521134295 + this.MarginPerPage.GetHashCode();
            hashCode = hashCode * -1521134295 + this.AutoCutting.GetHashCode();
            hashCode = hashCode * -1521134295 + this.EjectRoller.GetHashCode();
            hashCode = hashCode * -1521134295 + this.MeasurementPaperWidth.GetHashCode();
            hashCode = hashCode * -1521134295 + this.MediaCategory.GetHashCode();
            hashCode = hashCode * -1521134295 + this.RollPaper1FeedOffset.GetHashCode();
            hashCode = hashCode * -1521134295 + this.RollPaper2FeedOffset.GetHashCode();
            hashCode = hashCode * -1521134295 + this.CutSheetFeedOffset.GetHashCode();
            hashCode = hashCode * -1521134295 + this.RollCoreSize.GetHashCode();
            return hashCode;
        }
        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator ==(PrinterMediaInfoP110? left, PrinterMediaInfoP110? right)
        {
            // EqualityComparer.Default returns true when both sides are null and false when only
            // one is, and otherwise calls Equals(PrinterMediaInfoP110); going through it keeps ==
            // from calling itself.
            return EqualityComparer<PrinterMediaInfoP110>.Default.Equals(left, right);
        }
        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator !=(PrinterMediaInfoP110? left, PrinterMediaInfoP110? right)
        {
            // Defined as the negation of == so the two operators always agree.
            return !(left == right);
        }
        #endregion // Public Methods

        #region Public Properties
        
        /// <summary>
        /// Plain stored values with no checks here; the edit view model clamps the text-entered
        /// ones, such as DryTime to 0 through 100, before writing them.
        /// </summary>
        public uint LegacyBaseMedia { get; set; }
        public int PlatenGap { get; set; }
        public int DryTime { get; set; }
        public int DryTimeforPage { get; set; }
        public int TensionA { get; set; }
        public int CutSheetSuction { get; set; }
        public int RollPaperSuction { get; set; }
        public int RemoveSkew { get; set; }
        public int WindingUpTension { get; set; }
        public int PaperThickness { get; set; }
        public int TensionB { get; set; }
        /// <summary>
        /// The edit view model offers the codes 0xff, 3, 15, 20 or 45 here, and its front-end
        /// setter also rewrites RollMarginBackEnd, so 45 sets the back end to 15.
        /// </summary>
        public uint RollMarginFrontEnd { get; set; }
        public uint RollMarginBackEnd { get; set; }
        public bool MediaFeedLateralAdjustment { get; set; }
        public int MarginPerPage { get; set; }
        public bool AutoCutting { get; set; }
        public int EjectRoller { get; set; }
        public bool MeasurementPaperWidth { get; set; }
        public int MediaCategory { get; set; }
        public int RollPaper1FeedOffset { get; set; }
        public int RollPaper2FeedOffset { get; set; }
        public int CutSheetFeedOffset { get; set; }
        public int RollCoreSize { get; set; }
        #endregion // Public Properties
    }
}
