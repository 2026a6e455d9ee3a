/*
 * Holds the data for the media edit dialog. Most bound properties read and write a field of the
 * PrinterMediaInfoP85 held by the base class, then raise a change notification under their own
 * name. Fixed option lists pair resource captions with the raw codes stored in that object, so the
 * dialog shows text while the parameter object keeps numbers. Numeric text fields pass through
 * RoundToWithinRange with a key from ValidationRange, and a null result leaves the old value.
 * InitalizeAsync has to run with the printer after construction to fill HasPSUnit and
 * TargetProfile. Setting RollMarginFrontEnd also moves RollMarginBackEnd.
 */
namespace MediaAssistant.Printers.P85
{
    using MediaAssistant.Core.Entities;
    using MediaAssistant.Core.Services;
    using MediaAssistant.Printers.Properties;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using System.Reflection;
    using System.Threading.Tasks;

    /// <summary>
    /// Edit dialog data for P2 printers
    /// </summary>
    public class EditMediaP85ViewModel : EditMediaViewModelBase
    {
        #region Fields

        private static readonly string[] SupportExts = new string[] { ".icc", ".icm" };

        /// <summary>
        /// Token inside the extra-high tension resource text. The tension list replaces it with 1
        /// to 5, building five captions from one string.
        /// </summary>
        private static readonly string PlaceHolderTensionLevel = "{{Lv}}";

        /// <summary>
        /// Candidate platen gaps. Auto stores 254, and each numeric entry stores its caption times
        /// ten, e.g. "1.6" is stored as 16.
        /// </summary>
        private readonly IEnumerable<MechaParamSelectionItem<int>> platenGaps = new[]
            {
                new MechaParamSelectionItem<int>() { Name = Resources.Str_EditDialog_Value_Auto, Value = 254 },
                new MechaParamSelectionItem<int>() { Name = "1.2", Value = 12 },
                new MechaParamSelectionItem<int>() { Name = "1.6", Value = 16 },
                new MechaParamSelectionItem<int>() { Name = "1.9", Value = 19 },
                new MechaParamSelectionItem<int>() { Name = "2.1", Value = 21 },
                new MechaParamSelectionItem<int>() { Name = "2.4", Value = 24 },
            };

        /// <summary>
        /// Tension options shared by TensionAs, WindingUpTensions and TensionBs. Codes run from 1
        /// to 7, with extra-high levels 1 to 5 stored as 3 to 7. The resource text is read when the
        /// view model is constructed.
        /// </summary>
        private readonly IEnumerable<MechaParamSelectionItem<int>> tensions = new[]
            {
                new MechaParamSelectionItem<int>() { Name = Resources.Str_EditDialog_Value_TensionStandard, Value = 1 },
                new MechaParamSelectionItem<int>() { Name = Resources.Str_EditDialog_Value_TensionHigh, Value = 2 },
                new MechaParamSelectionItem<int>() { Name = Resources.Str_EditDialog_Value_TensionExtraHigh.Replace(PlaceHolderTensionLevel, "1"), Value = 3 },
                new MechaParamSelectionItem<int>() { Name = Resources.Str_EditDialog_Value_TensionExtraHigh.Replace(PlaceHolderTensionLevel, "2"), Value = 4 },
                new MechaParamSelectionItem<int>() { Name = Resources.Str_EditDialog_Value_TensionExtraHigh.Replace(PlaceHolderTensionLevel, "3"), Value = 5 },
                new MechaParamSelectionItem<int>() { Name = Resources.Str_EditDialog_Value_TensionExtraHigh.Replace(PlaceHolderTensionLevel, "4"), Value = 6 },
                new MechaParamSelectionItem<int>() { Name = Resources.Str_EditDialog_Value_TensionExtraHigh.Replace(PlaceHolderTensionLevel, "5"), Value = 7 },
            };

        /// <summary>
        /// Suction options shared by roll paper and cut sheet. Negative captions are stored as 256
        /// minus their magnitude, so "-1" is 255 and "-3" is 253, while 0 to 3 are stored as shown.
        /// </summary>
        private readonly IEnumerable<MechaParamSelectionItem<int>> paperSuctions = new[]
            {
                new MechaParamSelectionItem<int>() { Name = "3", Value = 3 },
                new MechaParamSelectionItem<int>() { Name = "2", Value = 2 },
                new MechaParamSelectionItem<int>() { Name = "1", Value = 1 },
                new MechaParamSelectionItem<int>() { Name = "0", Value = 0 },
                new MechaParamSelectionItem<int>() { Name = "-1", Value = 255 },
                new MechaParamSelectionItem<int>() { Name = "-2", Value = 254 },
                new MechaParamSelectionItem<int>() { Name = "-3", Value = 253 },
            };

        private readonly IEnumerable<MechaParamSelectionItem<int>> ejectRollerForStackers = new[]
            {
                new MechaParamSelectionItem<int>() { Name = Resources.Str_EditDialog_Value_Auto, Value = 254 },
                new MechaParamSelectionItem<int>() { Name = Resources.Str_EditDialog_Value_EjectRollerOn, Value = 1 },
                new MechaParamSelectionItem<int> () { Name = Resources.Str_EditDialog_Value_EjectRollerOff, Value = 0 },
            };

        /// <summary>
        /// Category list that MediaCategories returns for its first group of models. It shares
        /// codes with mediaCategoriesRedModel (photo 1, matte 3, canvas 5, plain 6, others 254),
        /// but adds fine art 4, omits CAD 9 and uses a different order.
        /// </summary>
        private readonly IEnumerable<MechaParamSelectionItem<int>> mediaCategoriesGrayModel = new[]
            {
                new MechaParamSelectionItem<int>() { Name = Resources.Str_MediaType_Common_PhotoPaper, Value = 1 },
                new MechaParamSelectionItem<int>() { Name = Resources.Str_MediaType_Common_FineArtPaper, Value = 4 },
                new MechaParamSelectionItem<int>() { Name = Resources.Str_MediaType_Common_MattePaper, Value = 3 },
                new MechaParamSelectionItem<int>() { Name = Resources.Str_MediaType_Common_Canvas, Value = 5 },
                new MechaParamSelectionItem<int>() { Name = Resources.Str_MediaType_Common_PlanePaper, Value = 6 },
                new MechaParamSelectionItem<int>() { Name = Resources.Str_MediaType_Common_Others, Value = 254 },
            };

        /// <summary>
        /// Category list used for every model that MediaCategories does not send to the gray list,
        /// unknown model names included.
        /// </summary>
        private readonly IEnumerable<MechaParamSelectionItem<int>> mediaCategoriesRedModel = new[]
            {
                new MechaParamSelectionItem<int>() { Name = Resources.Str_MediaType_Common_PlanePaper, Value = 6 },
                new MechaParamSelectionItem<int>() { Name = Resources.Str_MediaType_Common_MattePaper, Value = 3 },
                new MechaParamSelectionItem<int>() { Name = Resources.Str_MediaType_Common_PhotoPaper, Value = 1 },
                new MechaParamSelectionItem<int>() { Name = Resources.Str_MediaType_Common_CAD, Value = 9 },
                new MechaParamSelectionItem<int>() { Name = Resources.Str_MediaType_Common_Canvas, Value = 5 },
                new MechaParamSelectionItem<int>() { Name = Resources.Str_MediaType_Common_Others, Value = 254 },
            };

        /// <summary>
        /// Per-page margin options. Standard is stored as 254, and each numeric entry stores its
        /// caption value.
        /// </summary>
        private readonly IEnumerable<MechaParamSelectionItem<int>> marginPerPages = new[]
            {
                new MechaParamSelectionItem<int>() { Name = Resources.Str_EditDialog_Value_Standard, Value = 254 },
                new MechaParamSelectionItem<int>() { Name = "6", Value = 6 },
                new MechaParamSelectionItem<int>() { Name = "30", Value = 30 },
                new MechaParamSelectionItem<int>() { Name = "65", Value = 65 },
            };

        /// <summary>
        /// Same codes as ejectRollerForStackers (Auto 254, on 1, off 0), but held in its own array,
        /// so changing one list does not change the other.
        /// </summary>
        private readonly IEnumerable<MechaParamSelectionItem<int>> ejectRollers = new[]
            {
                new MechaParamSelectionItem<int>() { Name = Resources.Str_EditDialog_Value_Auto, Value = 254 },
                new MechaParamSelectionItem<int> () { Name = Resources.Str_EditDialog_Value_EjectRollerOn, Value = 1 },
                new MechaParamSelectionItem<int> () { Name = Resources.Str_EditDialog_Value_EjectRollerOff, Value = 0 },
            };

        /// <summary>
        /// Roll margin options for both ends, where Standard is 255. RollMarginsBackEnd exposes
        /// only the second and third entries, codes 3 and 15, which are the only values the
        /// front-end setter writes to the back end.
        /// </summary>
        private readonly IEnumerable<MechaParamSelectionItem<uint>> rollMargins = new[]
            {
                new MechaParamSelectionItem<uint>() { Name = Resources.Str_EditDialog_Value_Standard, Value = 255 },
                new MechaParamSelectionItem<uint>() { Name = Resources.Str_EditDialog_Value_RollMarginValue1, Value = 3 },
                new MechaParamSelectionItem<uint>() { Name = Resources.Str_EditDialog_Value_RollMarginValue2, Value = 15 },
                new MechaParamSelectionItem<uint>() { Name = Resources.Str_EditDialog_Value_RollMarginValue3, Value = 20 },
                new MechaParamSelectionItem<uint>() { Name = Resources.Str_EditDialog_Value_RollMarginValue4, Value = 45 },
            };

        private readonly IEnumerable<MechaParamSelectionItem<bool>> autoCuttings = new[]
            {
                new MechaParamSelectionItem<bool>() { Name = Resources.Str_EditDialog_Value_AutoCuttingOn, Value = true },
                new MechaParamSelectionItem<bool>() { Name = Resources.Str_EditDialog_Value_AutoCuttingOff, Value = false },
            };

        private readonly IEnumerable<MechaParamSelectionItem<int>> rollCoreSizes = new[]
            {
                new MechaParamSelectionItem<int>() { Name = "2", Value = 2 },
                new MechaParamSelectionItem<int>() { Name = "3", Value = 3 },
            };

        private IOpenFileService selectProfileService;

        /// <summary>
        /// Backing field for TargetProfile. It holds the enum default until InitalizeAsync or the
        /// setter assigns it.
        /// </summary>
        private ProfileTypes _targetProfile;

        #endregion Fields

        #region Constructors

        public EditMediaP85ViewModel(EmxInfo emxInfo, IEnumerable<IccProfileInfo> profileInfo, MechaParamInfoBase mechaParam, IOpenFileService selectProfileService)
            : base(emxInfo, profileInfo, mechaParam, selectProfileService)
        {
            this.selectProfileService = selectProfileService;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Lists every public property of the parameter object's runtime type, sorted by name, as
        /// one "Name = value" line each, joined with "\n". The text is rebuilt on each read and
        /// raises no change notification.
        /// </summary>
        public string RawMechaParams
        {
            get
            {
                var mechaParam = MechaParamP85;
                var items =
                    from p in mechaParam.GetType().GetProperties().AsEnumerable()
                    orderby p.Name
                    select string.Format("{0} = {1}", p.Name, p.GetValue(mechaParam));

                return string.Join("\n", items);
            }
        }

        /// <summary>
        /// Typed view of the base MechaParam. The cast throws InvalidCastException when that object
        /// is not a PrinterMediaInfoP85, and every parameter property below goes through it.
        /// </summary>
        public PrinterMediaInfoP85 MechaParamP85
        {
            get
            {
                return (PrinterMediaInfoP85)this.MechaParam;
            }
        }

        /// <summary>
        /// Gets the original mechanical parameters, for results comparision.
        /// </summary>
        public PrinterMediaInfoP85 OriginalMechaParamP85
        {
            get
            {
                // Same cast applied to the base OriginalMechaParam, so it throws in the same way
                // for any other type.
                return (PrinterMediaInfoP85)this.OriginalMechaParam;
            }
        }

        public IEnumerable<MechaParamSelectionItem<int>> PlatenGaps
        {
            get { return this.platenGaps; }
        }

        public IEnumerable<MechaParamSelectionItem<int>> TensionAs
        {
            get { return this.tensions; }
        }

        #region Suctions

        public IEnumerable<MechaParamSelectionItem<int>> RollPaperSuctions
        {
            get { return this.paperSuctions; }
        }

        public IEnumerable<MechaParamSelectionItem<int>> CutSheetSuctions
        {
            get { return this.paperSuctions; }
        }

        #endregion Suctions

        public IEnumerable<MechaParamSelectionItem<int>> WindingUpTensions
        {
            get { return this.tensions; }
        }

        public IEnumerable<MechaParamSelectionItem<int>> EjectRollerForStackers
        {
            get { return this.ejectRollerForStackers; }
        }

        /// <summary>
        /// Chooses the category list from the model string on each read. The five models listed
        /// first get the gray list, and every other value, the listed red models and any unknown
        /// name alike, falls through to the red list.
        /// </summary>
        public IEnumerable<MechaParamSelectionItem<int>> MediaCategories
        {
            get
            {
                switch (MechaParam.Model)
                {
                    case "SC-P8500D Series":
                    case "SC-P6500 Series":
                    case "SC-P6500D Series":
                    case "SC-P8500DL Series":
                    case "SC-P8500DM Series":
                        return this.mediaCategoriesGrayModel;
                    case "SC-T7700D Series":
                    case "SC-T3700 Series":
                    case "SC-T3700D Series":
                    case "SC-T5700D Series":
                    case "SC-T7700DL Series":
                    case "SC-T5700DM Series":
                    case "SC-T7700DM Series":
                    default:
                        return this.mediaCategoriesRedModel;
                }
            }
        }

        public IEnumerable<MechaParamSelectionItem<int>> MarginPerPages
        {
            get { return this.marginPerPages; }
        }

        public IEnumerable<MechaParamSelectionItem<int>> EjectRollers
        {
            get { return this.ejectRollers; }
        }

        #region Margins

        /// <summary>
        /// Gets the candidate values of roll margins.
        /// </summary>
        public IEnumerable<MechaParamSelectionItem<uint>> RollMarginsFrontEnd
        {
            get { return this.rollMargins; }
        }

        /// <summary>
        /// Gets the candidate values of roll margins.
        /// </summary>
        public IEnumerable<MechaParamSelectionItem<uint>> RollMarginsBackEnd
        {
            // Skip(1).Take(2) yields the entries with codes 3 and 15. Each read builds a new
            // deferred query over the same item objects.
            get { return this.rollMargins.Skip(1).Take(2); }
        }

        #endregion Margins

        public IEnumerable<MechaParamSelectionItem<int>> TensionBs
        {
            get { return this.tensions; }
        }

        public IEnumerable<MechaParamSelectionItem<bool>> AutoCuttings
        {
            get { return this.autoCuttings; }
        }

        public IEnumerable<MechaParamSelectionItem<int>> RollCoreSizes
        {
            get { return this.rollCoreSizes; }
        }

        /// <summary>
        /// Each setter of this kind writes straight into MechaParamP85 and then raises
        /// PropertyChanged under the view-model name, even when the value is unchanged. These
        /// integer codes get no range check.
        /// </summary>
        public int PlatenGap
        {
            get { return MechaParamP85.PlatenGap; }

            set
            {
                MechaParamP85.PlatenGap = value;
                OnPropertyChanged("PlatenGap");
            }
        }

        /// <summary>
        /// Numeric text property: the getter formats the stored int, and the setter parses the text
        /// through RoundToWithinRange.
        /// </summary>
        public string DryTime
        {
            get { return MechaParamP85.DryTime.ToString(); }

            set
            {
                // RoundToWithinRange gets the typed text and the key of the matching
                // ValidationRange entry. When it returns null, the ?? keeps the current DryTime,
                // so the stored value stays the same but PropertyChanged still fires.
                MechaParamP85.DryTime = Convert.ToInt32(RoundToWithinRange(value, "DryTime") ?? MechaParamP85.DryTime);
                OnPropertyChanged("DryTime");
            }
        }

        public string DryTimeforPage
        {
            get { return MechaParamP85.DryTimeforPage.ToString(); }

            set
            {
                // Same pattern as DryTime, using the DryTimeforPage key, whose range is 0 to 3600.
                MechaParamP85.DryTimeforPage = Convert.ToInt32(RoundToWithinRange(value, "DryTimeforPage") ?? MechaParamP85.DryTimeforPage);
                OnPropertyChanged("DryTimeforPage");
            }
        }

        #region Individual Parameters

        public int TensionA
        {
            get { return MechaParamP85.TensionA; }

            set
            {
                MechaParamP85.TensionA = value;
                OnPropertyChanged("TensionA");
            }
        }

        /// <summary>
        /// The bound name differs from the model field RollPaperSuction, and the notification uses
        /// the bound name RollPaperPaperSuction.
        /// </summary>
        public int RollPaperPaperSuction
        {
            get { return MechaParamP85.RollPaperSuction; }

            set
            {
                MechaParamP85.RollPaperSuction = value;
                OnPropertyChanged("RollPaperPaperSuction");
            }
        }

        /// <summary>
        /// The bound name CutSheetPaperSuction maps to the model field CutSheetSuction.
        /// </summary>
        public int CutSheetPaperSuction
        {
            get { return MechaParamP85.CutSheetSuction; }

            set
            {
                MechaParamP85.CutSheetSuction = value;
                OnPropertyChanged("CutSheetPaperSuction");
            }
        }

        public int RemoveSkew
        {
            get { return MechaParamP85.RemoveSkew; }

            set
            {
                MechaParamP85.RemoveSkew = value;
                OnPropertyChanged("RemoveSkew");
            }
        }

        public int WindingUpTension
        {
            get { return MechaParamP85.WindingUpTension; }

            set
            {
                MechaParamP85.WindingUpTension = value;
                OnPropertyChanged("WindingUpTension");
            }
        }

        public string PaperThickness
        {
            get { return MechaParamP85.PaperThickness.ToString(); }

            set
            {
                // The PaperThickness key has the range 1 to 150, and a null result keeps the
                // previous thickness.
                MechaParamP85.PaperThickness = Convert.ToInt32(RoundToWithinRange(value, "PaperThickness") ?? MechaParamP85.PaperThickness);
                OnPropertyChanged("PaperThickness");
            }
        }

        public int EjectRollerForStacker
        {
            get { return MechaParamP85.EjectRollerForStacker; }

            set
            {
                MechaParamP85.EjectRollerForStacker = value;
                OnPropertyChanged("EjectRollerForStacker");
            }
        }

        public int TensionB
        {
            get { return MechaParamP85.TensionB; }

            set
            {
                MechaParamP85.TensionB = value;
                OnPropertyChanged("TensionB");
            }
        }

        /// <summary>
        /// Setting the front-end margin also sets the back end. A value of 3 gives a back end of 3,
        /// and 15, 20 or 45 give 15, so the back end stays within RollMarginsBackEnd.
        /// </summary>
        public uint RollMarginFrontEnd
        {
            get { return MechaParamP85.RollMarginFrontEnd; }

            set
            {
                MechaParamP85.RollMarginFrontEnd = value;
                OnPropertyChanged("RollMarginFrontEnd");
                // Runs after the front-end notification, and the RollMarginBackEnd setter then
                // raises its own notification. Standard (255) and any unlisted value match no case
                // and leave the back end as it was.
                switch (value)
                {
                    case 3:
                        RollMarginBackEnd = 3;
                        break;
                    case 15:
                    case 20:
                    case 45:
                        RollMarginBackEnd = 15;
                        break;
                }
            }
        }

        /// <summary>
        /// Setting the back end alone does not touch the front end, so the back end can differ from
        /// what the front-end rule would pick.
        /// </summary>
        public uint RollMarginBackEnd
        {
            get { return MechaParamP85.RollMarginBackEnd; }

            set
            {
                MechaParamP85.RollMarginBackEnd = value;
                OnPropertyChanged("RollMarginBackEnd");
            }
        }

        public bool MediaFeedLateralAdjustment
        {
            get { return MechaParamP85.MediaFeedLateralAdjustment; }

            set
            {
                MechaParamP85.MediaFeedLateralAdjustment = value;
                OnPropertyChanged("MediaFeedLateralAdjustment");
            }
        }

        public int MarginPerPage
        {
            get { return MechaParamP85.MarginPerPage; }

            set
            {
                MechaParamP85.MarginPerPage = value;
                OnPropertyChanged("MarginPerPage");
            }
        }

        public bool AutoCutting
        {
            get { return MechaParamP85.AutoCutting; }

            set
            {
                MechaParamP85.AutoCutting = value;
                OnPropertyChanged("AutoCutting");
            }
        }

        public int EjectRoller
        {
            get { return MechaParamP85.EjectRoller; }

            set
            {
                MechaParamP85.EjectRoller = value;
                OnPropertyChanged("EjectRoller");
            }
        }

        public bool MeasurementPaperWidth
        {
            get { return MechaParamP85.MeasurementPaperWidth; }

            set
            {
                MechaParamP85.MeasurementPaperWidth = value;
                OnPropertyChanged("MeasurementPaperWidth");
            }
        }

        public int MediaCategory
        {
            get { return MechaParamP85.MediaCategory; }

            set
            {
                MechaParamP85.MediaCategory = value;
                OnPropertyChanged("MediaCategory");
            }
        }

        #endregion Individual Parameters

        /// <summary>
        /// Filled only by InitalizeAsync. As an auto-property it raises no change notification.
        /// </summary>
        public bool HasPSUnit { get; set; }

        public string MultiDutyFactorBlack
        {
            get { return MechaParamP85.MultiDutyFactorBlack.ToString(); }

            set
            {
                // The MultiDutyFactorBlack and MultiDutyFactorColor keys share the range -50 to
                // 50, and a null result keeps the old factor.
                MechaParamP85.MultiDutyFactorBlack = Convert.ToInt32(RoundToWithinRange(value, "MultiDutyFactorBlack") ?? MechaParamP85.MultiDutyFactorBlack);
                OnPropertyChanged("MultiDutyFactorBlack");
            }
        }

        public string MultiDutyFactorColor
        {
            get { return MechaParamP85.MultiDutyFactorColor.ToString(); }

            set
            {
                MechaParamP85.MultiDutyFactorColor = Convert.ToInt32(RoundToWithinRange(value, "MultiDutyFactorColor") ?? MechaParamP85.MultiDutyFactorColor);
                OnPropertyChanged("MultiDutyFactorColor");
            }
        }

        public string RollPaper1FeedOffset
        {
            get { return MechaParamP85.RollPaper1FeedOffset.ToString(); }

            set
            {
                // The three feed offsets each use their own key, all with the range -100 to 150,
                // and a null result keeps the previous offset.
                MechaParamP85.RollPaper1FeedOffset = Convert.ToInt32(RoundToWithinRange(value, "RollPaper1FeedOffset") ?? MechaParamP85.RollPaper1FeedOffset);
                OnPropertyChanged("RollPaper1FeedOffset");
            }
        }

        public string RollPaper2FeedOffset
        {
            get { return MechaParamP85.RollPaper2FeedOffset.ToString(); }

            set
            {
                MechaParamP85.RollPaper2FeedOffset = Convert.ToInt32(RoundToWithinRange(value, "RollPaper2FeedOffset") ?? MechaParamP85.RollPaper2FeedOffset);
                OnPropertyChanged("RollPaper2FeedOffset");
            }
        }

        public string CutSheetFeedOffset
        {
            get { return MechaParamP85.CutSheetFeedOffset.ToString(); }

            set
            {
                MechaParamP85.CutSheetFeedOffset = Convert.ToInt32(RoundToWithinRange(value, "CutSheetFeedOffset") ?? MechaParamP85.CutSheetFeedOffset);
                OnPropertyChanged("CutSheetFeedOffset");
            }
        }

        public int RollCoreSize
        {
            get { return MechaParamP85.RollCoreSize; }

            set
            {
                MechaParamP85.RollCoreSize = value;
                OnPropertyChanged("RollCoreSize");
            }
        }

        /// <summary>
        /// Unlike the parameter properties, this value is stored in the view model, not in
        /// MechaParamP85.
        /// </summary>
        public ProfileTypes TargetProfile
        {
            get
            {
                return _targetProfile;
            }

            set
            {
                _targetProfile = value;
                OnPropertyChanged("TargetProfile");
            }
        }

        public ProfileTypes OriginalTargetProfile { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Gets target profile type.
        /// </summary>
        public override ProfileTypes? GetTargetProfileType()
        {
            // Wraps the non-nullable TargetProfile, so this override never returns null.
            return TargetProfile;
        }
        #endregion Methods

        #region Methods

        /// <summary>
        /// Validation value ranges
        /// </summary>
        protected override Dictionary<string, ValidationRange> ValidationRange
        {
            get
            {
                // A new dictionary is built on every read. Each key has to equal the string the
                // matching setter passes to RoundToWithinRange; e.g. the DryTime setter's key
                // looks up the entry with Min 0 and Max 100.
                return new Dictionary<string, ValidationRange>()
                {
                    { "DryTime", new ValidationRange() { Min = 0, Max = 100 } },
                    { "DryTimeforPage", new ValidationRange() { Min = 0, Max = 3600 } },
                    { "PaperThickness", new ValidationRange() { Min = 1, Max = 150 } },
                    { "MultiDutyFactorColor", new ValidationRange() { Min = -50, Max = 50 } },
                    { "MultiDutyFactorBlack", new ValidationRange() { Min = -50, Max = 50 } },
                    { "RollPaper1FeedOffset", new ValidationRange() { Min = -100, Max = 150 } },
                    { "RollPaper2FeedOffset", new ValidationRange() { Min = -100, Max = 150 } },
                    { "CutSheetFeedOffset", new ValidationRange() { Min = -100, Max = 150 } },
                };
            }
        }

        #endregion Methods

        /// <summary>
        /// Await this after construction with the printer. A printer that is not an EmxPrinterP85,
        /// or null, leaves HasPSUnit false and TargetProfile at its default.
        /// </summary>
        public async Task InitalizeAsync(IEmxPrinter printer)
        {
            var p = printer as EmxPrinterP85;
            if (p != null)
            {
                // HasPSUnit is set before TargetProfile. If HasPSUnitAsync throws, the exception
                // reaches the caller and TargetProfile is not set to RGB.
                HasPSUnit = await p.HasPSUnitAsync();
                // Any target profile set before this call is replaced with RGB.
                TargetProfile = ProfileTypes.RGB;
            }
        }
    }
}
