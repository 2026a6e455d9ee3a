/*
 * Binds an edit dialog to the P205 media parameters. Each property reads from and writes to the
 * PrinterMediaInfoP205 held by the base class, then raises a change notification under its own
 * name. Choice settings pair a fixed list of name/value items with an int, uint or bool property,
 * so a bound selector stores the chosen item's Value straight into the parameter object. Numeric
 * settings are exposed as strings. Their setters pass the typed text and a ValidationRange key to
 * RoundToWithinRange, and keep the current value when that returns null. InitalizeAsync, called on
 * a constructed instance, asks the printer for its PS unit and sets the target profile.
 */
using MediaAssistant.Core.Entities;
using MediaAssistant.Core.Services;
using MediaAssistant.Printers.SDK;
using MediaAssistant.Printers.Properties;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;

namespace MediaAssistant.Printers.P205
{

    /// <summary>
    /// Holds no copy of the parameters: every getter and setter goes through MechaParamP205, so
    /// edits land directly in the object passed to the constructor.
    /// </summary>
    public class EditMediaP205ViewModel : EditMediaViewModelBase
    {

        /// <summary>
        /// Direct cast of the base MechaParam. If the base holds any other parameter type, every
        /// property below throws InvalidCastException.
        /// </summary>
        public PrinterMediaInfoP205 MechaParamP205 { get { return (PrinterMediaInfoP205)MechaParam; } }
        public PrinterMediaInfoP205 OriginalMechaParamP205 { get { return (PrinterMediaInfoP205)OriginalMechaParam; } }
        /// <summary>
        /// Kept here as well as passed to the base constructor.
        /// </summary>
        private IOpenFileService selectProfileService;
        private ProfileTypes _targetProfile;

        #region Mecha Params

        #region PlatenGaps

        /// <summary>
        /// Names are the gaps shown to the user and Value is what gets stored. For example,
        /// choosing "1.6" stores 16, and the Auto entry stores 254.
        /// </summary>
        readonly IEnumerable<MechaParamSelectionItem<int>> platenGaps = new[] {
            new MechaParamSelectionItem<int>() { Name = Resources.Str_EditDialog_Value_Auto, Value = 254 },
            new MechaParamSelectionItem<int>() { Name = "1.2", Value = 12 },
            new MechaParamSelectionItem<int>() { Name = "1.6", Value = 16 },
            new MechaParamSelectionItem<int>() { Name = "2.1", Value = 21 },
            new MechaParamSelectionItem<int>() { Name = "2.4", Value = 24 }
        };

        public IEnumerable<MechaParamSelectionItem<int>> PlatenGaps { get { return platenGaps; } }

        /// <summary>
        /// The setter stores any int it receives; it does not check the value against PlatenGaps.
        /// </summary>
        public int PlatenGap { get { return MechaParamP205.PlatenGap; } set { MechaParamP205.PlatenGap = value; OnPropertyChanged("PlatenGap"); } }
        #endregion PlatenGaps

        #region Dry Time

        /// <summary>
        /// The getter formats the stored int. The setter converts the RoundToWithinRange result
        /// with Convert.ToInt32, and a null result keeps the stored DryTime. PropertyChanged is
        /// raised either way, so the view re-reads the value actually kept.
        /// </summary>
        public string DryTime
        {
            get { return MechaParamP205.DryTime.ToString(); }
            set
            { MechaParamP205.DryTime = System.Convert.ToInt32(RoundToWithinRange(value, "DryTime") ?? MechaParamP205.DryTime); OnPropertyChanged("DryTime"); }
        }

        /// <summary>
        /// Same pattern as DryTime, checked under the "DryTimeforPage" key (0 to 3600).
        /// </summary>
        public string DryTimeforPage
        {
            get { return MechaParamP205.DryTimeforPage.ToString(); }
            set
            { MechaParamP205.DryTimeforPage = System.Convert.ToInt32(RoundToWithinRange(value, "DryTimeforPage") ?? MechaParamP205.DryTimeforPage); OnPropertyChanged("DryTimeforPage"); }
        }

        #endregion Dry Time

        #region Tensions

        /// <summary>
        /// Values 1 to 7 run from standard to the highest level. The five extra-high entries share
        /// one resource string, with PlaceHolderTensionLevel replaced by 1 to 5, so value 5 shows
        /// level 3.
        /// </summary>
        readonly IEnumerable<MechaParamSelectionItem<int>> tensions = new[] {
            new MechaParamSelectionItem<int>() { Name = Resources.Str_EditDialog_Value_TensionStandard, Value = 1 },
            new MechaParamSelectionItem<int>() { Name = Resources.Str_EditDialog_Value_TensionHigh, Value = 2 },
            new MechaParamSelectionItem<int>() { Name = Resources.Str_EditDialog_Value_TensionExtraHigh.Replace(PlaceHolderTensionLevel, "1"), Value = 3 },
            new MechaParamSelectionItem<int>() { Name = Resources.Str_EditDialog_Value_TensionExtraHigh.Replace(PlaceHolderTensionLevel, "2"), Value = 4 },
            new MechaParamSelectionItem<int>() { Name = Resources.Str_EditDialog_Value_TensionExtraHigh.Replace(PlaceHolderTensionLevel, "3"), Value = 5 },
            new MechaParamSelectionItem<int>() { Name = Resources.Str_EditDialog_Value_TensionExtraHigh.Replace(PlaceHolderTensionLevel, "4"), Value = 6 },
            new MechaParamSelectionItem<int>() { Name = Resources.Str_EditDialog_Value_TensionExtraHigh.Replace(PlaceHolderTensionLevel, "5"), Value = 7 },
        };

        public IEnumerable<MechaParamSelectionItem<int>> Tensions { get { return tensions; } }

        public int Tension
        {
            get { return MechaParamP205.Tension; }
            set
            { MechaParamP205.Tension = value; OnPropertyChanged("Tension"); }
        }
        #endregion Tensions

        #region Paper Suctions

        /// <summary>
        /// Listed from 3 down to -4. The negative levels are stored counting down from 255, so "-1"
        /// stores 255 and "-4" stores 252.
        /// </summary>
        readonly IEnumerable<MechaParamSelectionItem<int>> paperSuctions = new[] {
            new MechaParamSelectionItem<int>() { Name = "3", Value = 3 },
            new MechaParamSelectionItem<int>() { Name = "2", Value = 2 },
            new MechaParamSelectionItem<int>() { Name = "1", Value = 1 },
            new MechaParamSelectionItem<int>() { Name = "0", Value = 0 },
            new MechaParamSelectionItem<int>() { Name = "-1", Value = 255 }, //128 | 1
            new MechaParamSelectionItem<int>() { Name = "-2", Value = 254 }, //128 | 2
            new MechaParamSelectionItem<int>() { Name = "-3", Value = 253 }, //128 | 3
            new MechaParamSelectionItem<int>() { Name = "-4", Value = 252 }, //128 | 4
        };

        /// <summary>
        /// Both lists return the same array, so roll paper and cut sheet offer identical choices.
        /// </summary>
        public IEnumerable<MechaParamSelectionItem<int>> RollPaperSuctions { get { return paperSuctions; } }
        public IEnumerable<MechaParamSelectionItem<int>> CutSheetSuctions { get { return paperSuctions; } }

        public int CutSheetSuction
        {
            get { return MechaParamP205.CutSheetSuction; }
            set
            { MechaParamP205.CutSheetSuction = value; OnPropertyChanged("CutSheetSuction"); }
        }

        /// <summary>
        /// The property name differs from the parameter field it wraps (RollPaperSuction); bindings
        /// and the notification use RollPaperPaperSuction.
        /// </summary>
        public int RollPaperPaperSuction
        {
            get { return MechaParamP205.RollPaperSuction; }
            set
            { MechaParamP205.RollPaperSuction = value; OnPropertyChanged("RollPaperPaperSuction"); }
        }
        #endregion Paper Suctions

        /// <summary>
        /// No selection list is defined here; any int is stored as given.
        /// </summary>
        public int RemoveSkew
        {
            get { return MechaParamP205.RemoveSkew; }
            set
            { MechaParamP205.RemoveSkew = value; OnPropertyChanged("RemoveSkew"); }
        }

        #region PaperThickness

        /// <summary>
        /// Checked under the "PaperThickness" key, so the allowed range is 1 to 150.
        /// </summary>
        public string PaperThickness
        {
            get { return MechaParamP205.PaperThickness.ToString(); }
            set
            { MechaParamP205.PaperThickness = System.Convert.ToInt32(RoundToWithinRange(value, "PaperThickness") ?? MechaParamP205.PaperThickness); OnPropertyChanged("PaperThickness"); }
        }

        #endregion PaperThickness

        #region RollMargins

        /// <summary>
        /// Values are uint because the parameter fields are uint. The Standard entry stores 255.
        /// </summary>
        readonly IEnumerable<MechaParamSelectionItem<uint>> rollMargins = new[] {
            new MechaParamSelectionItem<uint>() { Name = Resources.Str_EditDialog_Value_Standard, Value = 255 },
            new MechaParamSelectionItem<uint>() { Name = Resources.Str_EditDialog_Value_RollMarginValue1, Value = 3 },
            new MechaParamSelectionItem<uint>() { Name = Resources.Str_EditDialog_Value_RollMarginValue2, Value = 15 },
            new MechaParamSelectionItem<uint>() { Name = Resources.Str_EditDialog_Value_RollMarginValue3, Value = 20 },
            new MechaParamSelectionItem<uint>() { Name = Resources.Str_EditDialog_Value_RollMarginValue4, Value = 45 }
        };

        public IEnumerable<MechaParamSelectionItem<uint>> RollMarginsFrontEnd { get { return rollMargins; } }
        /// <summary>
        /// Yields the first three entries of rollMargins: Standard (255), 3 and 15. These are the
        /// same values that the RollMarginFrontEnd setter can force.
        /// </summary>
        public IEnumerable<MechaParamSelectionItem<uint>> RollMarginsBackEnd
        {
            get
            {
                return rollMargins.Skip(0).Take(3);
            }
        }

        /// <summary>
        /// Choosing a front-end margin also moves the back end. Choosing 3 sets it to 3; 15, 20 or
        /// 45 set it to 15; any other value, such as Standard 255, leaves the back end as it was.
        /// </summary>
        public uint RollMarginFrontEnd
        {
            get { return MechaParamP205.RollMarginFrontEnd; }
            set
            {
                MechaParamP205.RollMarginFrontEnd = value;
                OnPropertyChanged("RollMarginFrontEnd");
                // Goes through the RollMarginBackEnd property rather than the field, so a second
                // change notification is raised. Example: front 45 stores 45, then sets back to
                // 15.
                if (value == 3)
                    RollMarginBackEnd = 3;
                else if (value == 15 ||
                    value == 20 ||
                    value == 45)
                    RollMarginBackEnd = 15;

            }
        }

        public uint RollMarginBackEnd
        {
            get { return MechaParamP205.RollMarginBackEnd; }
            set
            { MechaParamP205.RollMarginBackEnd = value; OnPropertyChanged("RollMarginBackEnd"); }
        }

        #endregion RollMargins

        #region MediaFeedLateralAdjustment

        /// <summary>
        /// Standard stores 254, while On and Off store 1 and 0.
        /// </summary>
        readonly IEnumerable<MechaParamSelectionItem<int>> mediaFeedLateralAdjustments = new[] {
            new MechaParamSelectionItem<int>() { Name = Resources.Str_EditDialog_Value_Standard, Value = 254 },
            new MechaParamSelectionItem<int>() { Name = Resources.Str_EditDialog_Value_On, Value = 1 },
            new MechaParamSelectionItem<int>() { Name = Resources.Str_EditDialog_Value_Off, Value = 0 }
        };

        public IEnumerable<MechaParamSelectionItem<int>> MediaFeedLateralAdjustments { get { return mediaFeedLateralAdjustments; } }

        public int MediaFeedLateralAdjustment
        {
            get { return MechaParamP205.MediaFeedLateralAdjustment; }
            set
            { MechaParamP205.MediaFeedLateralAdjustment = value; OnPropertyChanged("MediaFeedLateralAdjustment"); }
        }
        #endregion MediaFeedLateralAdjustment

        #region MarginPerPages

        /// <summary>
        /// Standard stores 254; the numbered entries store their displayed number.
        /// </summary>
        readonly IEnumerable<MechaParamSelectionItem<int>> marginPerPages = new[] {
            new MechaParamSelectionItem<int>() { Name = Resources.Str_EditDialog_Value_Standard, Value = 254 },
            new MechaParamSelectionItem<int>() { Name = "6", Value = 6 },
            new MechaParamSelectionItem<int>() { Name = "30", Value = 30 },
            new MechaParamSelectionItem<int>() { Name = "65", Value = 65 }
        };

        public IEnumerable<MechaParamSelectionItem<int>> MarginPerPages { get { return marginPerPages; } }

        public int MarginPerPage
        {
            get { return MechaParamP205.MarginPerPage; }
            set
            { MechaParamP205.MarginPerPage = value; OnPropertyChanged("MarginPerPage"); }
        }

        #endregion MarginPerPages

        #region AutoCuttings

        /// <summary>
        /// The only selection list here with bool values, bound to AutoCutting.
        /// </summary>
        readonly IEnumerable<MechaParamSelectionItem<bool>> autoCuttings = new[] {
            new MechaParamSelectionItem<bool>() { Name = Resources.Str_EditDialog_Value_AutoCuttingOn, Value = true },
            new MechaParamSelectionItem<bool>() { Name = Resources.Str_EditDialog_Value_AutoCuttingOff, Value = false }
        };

        public IEnumerable<MechaParamSelectionItem<bool>> AutoCuttings { get { return autoCuttings; } }

        public bool AutoCutting
        {
            get { return MechaParamP205.AutoCutting; }
            set
            { MechaParamP205.AutoCutting = value; OnPropertyChanged("AutoCutting"); }
        }
        #endregion AutoCuttings

        #region EjectRollers

        /// <summary>
        /// Auto stores 254, while On and Off store 1 and 0.
        /// </summary>
        readonly IEnumerable<MechaParamSelectionItem<int>> ejectRollers = new[] {
            new MechaParamSelectionItem<int>() { Name = Resources.Str_EditDialog_Value_Auto, Value = 254 },
            new MechaParamSelectionItem<int>() { Name = Resources.Str_EditDialog_Value_EjectRollerOn, Value = 1 },
            new MechaParamSelectionItem<int>() { Name = Resources.Str_EditDialog_Value_EjectRollerOff, Value = 0 }
        };

        public IEnumerable<MechaParamSelectionItem<int>> EjectRollers { get { return ejectRollers; } }

        public int EjectRoller
        {
            get { return MechaParamP205.EjectRoller; }
            set
            { MechaParamP205.EjectRoller = value; OnPropertyChanged("EjectRoller"); }
        }
        #endregion EjectRollers

        #region MeasurementPaperWidth

        public bool MeasurementPaperWidth
        {
            get { return MechaParamP205.MeasurementPaperWidth; }
            set
            { MechaParamP205.MeasurementPaperWidth = value; OnPropertyChanged("MeasurementPaperWidth"); }
        }

        #endregion MeasurementPaperWidth

        #region Media Category

        /// <summary>
        /// The display order puts fine art (4) before matte (3), matching the order in
        /// MediaCategorySortingValueP205 rather than numeric order.
        /// </summary>
        readonly IEnumerable<MechaParamSelectionItem<int>> mediaCategories = new[] {
            new MechaParamSelectionItem<int>() { Name = Resources.Str_MediaType_Common_PhotoPaper, Value = 1 },
            new MechaParamSelectionItem<int>() { Name = Resources.Str_MediaType_Common_ProofingPaper, Value = 2 },
            new MechaParamSelectionItem<int>() { Name = Resources.Str_MediaType_Common_FineArtPaper, Value = 4 },
            new MechaParamSelectionItem<int>() { Name = Resources.Str_MediaType_Common_MattePaper, Value = 3 },
            new MechaParamSelectionItem<int>() { Name = Resources.Str_MediaType_Common_Canvas, Value = 5 },
            new MechaParamSelectionItem<int>() { Name = Resources.Str_MediaType_Common_PlanePaper, Value = 6 },
            new MechaParamSelectionItem<int>() { Name = Resources.Str_MediaType_Common_Others, Value = 254 },
        };

        public IEnumerable<MechaParamSelectionItem<int>> MediaCategories { get { return mediaCategories; } }

        public int MediaCategory
        {
            get { return MechaParamP205.MediaCategory; }
            set
            { MechaParamP205.MediaCategory = value; OnPropertyChanged("MediaCategory"); }
        }

        #endregion Media Category

        #region RollPaperFeedOffset

        /// <summary>
        /// Checked under the "RollPaperFeedOffset" key (-100 to 153); the setter keeps the current
        /// offset when rounding yields null.
        /// </summary>
        public string RollPaperFeedOffset
        {
            get { return MechaParamP205.RollPaperFeedOffset.ToString(); }
            set
            { MechaParamP205.RollPaperFeedOffset = System.Convert.ToInt32(RoundToWithinRange(value, "RollPaperFeedOffset") ?? MechaParamP205.RollPaperFeedOffset); OnPropertyChanged("RollPaperFeedOffset"); }
        }

        #endregion RollPaperFeedOffset

        #region CutSheetFeedOffset

        /// <summary>
        /// Same range and fallback as RollPaperFeedOffset, under its own key.
        /// </summary>
        public string CutSheetFeedOffset
        {
            get { return MechaParamP205.CutSheetFeedOffset.ToString(); }
            set
            { MechaParamP205.CutSheetFeedOffset = System.Convert.ToInt32(RoundToWithinRange(value, "CutSheetFeedOffset") ?? MechaParamP205.CutSheetFeedOffset); OnPropertyChanged("CutSheetFeedOffset"); }
        }

        #endregion CutSheetFeedOffset

        #region RollCoreSize

        /// <summary>
        /// Only core sizes 2 and 3 are offered, and each stores its own number.
        /// </summary>
        readonly IEnumerable<MechaParamSelectionItem<int>> rollCoreSizes = new[] {
            new MechaParamSelectionItem<int>() { Name = "2", Value = 2 },
            new MechaParamSelectionItem<int>() { Name = "3", Value = 3 }
        };

        public IEnumerable<MechaParamSelectionItem<int>> RollCoreSizes { get { return rollCoreSizes; } }

        public int RollCoreSize
        {
            get { return MechaParamP205.RollCoreSize; }
            set
            { MechaParamP205.RollCoreSize = value; OnPropertyChanged("RollCoreSize"); }
        }

        #endregion RollCoreSize

        #region ICC Profile

        /// <summary>
        /// Stored in this view model, not in the parameter object, so changing it does not affect
        /// MechaParamP205 equality.
        /// </summary>
        public ProfileTypes TargetProfile
        {
            get { return _targetProfile; }
            set
            { _targetProfile = value; OnPropertyChanged("TargetProfile"); }
        }

        /// <summary>
        /// A plain auto property; nothing in this class assigns it.
        /// </summary>
        public ProfileTypes OriginalTargetProfile { get; set; }

        /// <summary>
        /// Never returns null here, even though the base signature allows it.
        /// </summary>
        public override ProfileTypes? GetTargetProfileType() {
            return TargetProfile;
        }

        private static readonly string[] SupportExts = new[] { ".icc", ".icm" };
        #endregion ICC Profile


        #region Validation

        /// <summary>
        /// Builds a new dictionary on every read. The keys must match the strings passed to
        /// RoundToWithinRange by the string setters; suction, margin and other choice settings have
        /// no entry.
        /// </summary>
        protected override Dictionary<string, ValidationRange> ValidationRange { get { return new Dictionary<string, ValidationRange>() {
            { "DryTime", new ValidationRange() {Min = 0, Max = 100}},
            { "DryTimeforPage", new ValidationRange() {Min = 0, Max = 3600}},
            { "PaperThickness", new ValidationRange() {Min = 1, Max = 150}},
            { "MultiDutyFactor", new ValidationRange() {Min = -50, Max = 50}},
            { "RollPaperFeedOffset", new ValidationRange() {Min = -100, Max = 153}},
            { "CutSheetFeedOffset", new ValidationRange() {Min = -100, Max = 153}},
        }; } }
        #endregion Validation
        #endregion Mecha Params


        /// <summary>
        /// Does nothing for printers that are not EmxPrinterP205, leaving HasPSUnit false and
        /// TargetProfile at its default.
        /// </summary>
        public async Task InitalizeAsync(IEmxPrinter printer)
        {
            if (printer is EmxPrinterP205 p205)
            {
                HasPSUnit = await p205.HasPSUnitAsync();
                // The target profile is set to CMYK whatever the query returns.
                TargetProfile = ProfileTypes.CMYK;
            }
        }

        /// <summary>
        /// A debugging dump of the parameter object.
        /// </summary>
        public string RawMechaParams
        {
            get
            {
                var prop = MechaParamP205;
                // Reflects over the public properties of the runtime type, sorted by name, and
                // formats each one as "Name = value"; a null value prints as nothing after the
                // equals sign.
                var mechaParams = prop.GetType().GetProperties().AsEnumerable()
                    .OrderBy(o => o.Name)
                    .Select(o => string.Format("{0} = {1}", o.Name, o.GetValue(prop)));

                // One property per line, with no trailing newline.
                return string.Join("\n", mechaParams);
            }
        }


        /// <summary>
        /// All parameter state comes from mechaParam through the base class.
        /// </summary>
        public EditMediaP205ViewModel(EmxInfo emxInfo, IEnumerable<IccProfileInfo> profileInfo, MechaParamInfoBase mechaParam, IOpenFileService selectProfileService)
            : base(emxInfo, profileInfo, mechaParam, selectProfileService)
        {
            this.selectProfileService = selectProfileService;

        }

        /// <summary>
        /// Set only by InitalizeAsync in this class.
        /// </summary>
        public bool HasPSUnit { get; set; }

      

        /// <summary>
        /// Stored as an int but edited as text, and checked under the "MultiDutyFactor" key (-50 to
        /// 50).
        /// </summary>
        public string MultiDutyFactor
        {
            get { return MechaParamP205.MultiDutyFactor.ToString(); }
            set
            { MechaParamP205.MultiDutyFactor = System.Convert.ToInt32(RoundToWithinRange(value, "MultiDutyFactor") ?? MechaParamP205.MultiDutyFactor); OnPropertyChanged("MultiDutyFactor"); }
        }

        /// <summary>
        /// Static, so it is initialized before the instance field tensions that uses it in Replace.
        /// </summary>
        private static readonly string PlaceHolderTensionLevel = "{{Lv}}";
    }
}
