/*
 * Exposes one P53 medium's mechanical settings to an edit view. Each bindable property reads and
 * writes straight through to the PrinterMediaInfoP53 returned by MechaParamP53, then raises a
 * property-change notification. Settings picked from a list draw on the fixed arrays below, and
 * both suction settings share one array. Free-entry numbers are strings checked by
 * RoundToWithinRange under their own property name, which matches their ValidationRange key.
 * TargetProfile reaches the base through GetTargetProfileType, and RawMechaParams renders the
 * parameters as text.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MediaAssistant.Core.Entities;
using MediaAssistant.Core.Services;
using MediaAssistant.Printers.SDK;
using System;
using System.Collections;
using System.ComponentModel.DataAnnotations;
using MediaAssistant.Printers.Properties;

namespace MediaAssistant.Printers.P53
{
    public class EditMediaP53ViewModel : EditMediaViewModelBase
    {
        private IOpenFileService selectProfileService;
        /// <summary>
        /// Casts on every access, so the base's MechaParam must be a PrinterMediaInfoP53 or this
        /// throws InvalidCastException. Every setter below writes into this object.
        /// </summary>
        public PrinterMediaInfoP53 MechaParamP53 => (PrinterMediaInfoP53) MechaParam;
        /// <summary>
        /// The unedited parameters, cast the same way; no member of this class writes to it.
        /// </summary>
        public PrinterMediaInfoP53 OriginalMechaParamP53 => (PrinterMediaInfoP53) OriginalMechaParam;

        public IEnumerable<MechaParamSelectionItem<int>> PlatenGaps => platenGaps;
        public IEnumerable<MechaParamSelectionItem<int>> Tensions => tensions;
        public IEnumerable<MechaParamSelectionItem<int>> PaperSuctions => paperSuctions;
        /// <summary>
        /// Roll paper suction offers exactly the same choices as sheet suction, because both
        /// properties return the one paperSuctions array.
        /// </summary>
        public IEnumerable<MechaParamSelectionItem<int>> RollPaperSuctions => paperSuctions;
        public IEnumerable<MechaParamSelectionItem<uint>> RollMarginsFrontEnd => rollMargins;
        /// <summary>
        /// Skip(0) keeps the start, so back-end margins offer the first two entries, 3 and 15. The
        /// front end offers all four.
        /// </summary>
        public IEnumerable<MechaParamSelectionItem<uint>> RollMarginsBackEnd => rollMargins.Skip(0).Take(2);
        public IEnumerable<MechaParamSelectionItem<bool>> AutoCuttings => autoCuttings;
        public IEnumerable<MechaParamSelectionItem<int>> EjectRollers => ejectRollers;
        public IEnumerable<MechaParamSelectionItem<int>> MediaCategories => mediaCategories;
        public IEnumerable<MechaParamSelectionItem<int>> RollCoreSizes => rollCoreSizes;

        /// <summary>
        /// Holds the Value of a PlatenGaps entry, which is the displayed gap times ten (for example
        /// "2.1" is stored as 21), or 254 for Auto.
        /// </summary>
        public int PlatenGap
        {
            get => MechaParamP53.PlatenGap;
            set
            {
                MechaParamP53.PlatenGap = value;
                OnPropertyChanged(nameof(PlatenGap));
            }
        }

        /// <summary>
        /// Entered as text. RoundToWithinRange receives the string and the property name, and a
        /// null result keeps the current DryTime. The notification still fires, so the bound field
        /// shows the stored number again. Every string-backed setting in this class works this way.
        /// </summary>
        public string DryTime
        {
            get => MechaParamP53.DryTime.ToString();
            set
            {
                MechaParamP53.DryTime = Convert.ToInt32(RoundToWithinRange(value, nameof(DryTime)) ?? MechaParamP53.DryTime);
                OnPropertyChanged(nameof(DryTime));
            }
        }

        public string DryTimeforPage
        {
            get => MechaParamP53.DryTimeforPage.ToString();
            set
            {
                MechaParamP53.DryTimeforPage = Convert.ToInt32(RoundToWithinRange(value, nameof(DryTimeforPage)) ?? MechaParamP53.DryTimeforPage);
                OnPropertyChanged(nameof(DryTimeforPage));
            }
        }

        public int Tension
        {
            get => MechaParamP53.Tension;
            set
            {
                MechaParamP53.Tension = value;
                OnPropertyChanged(nameof(Tension));
            }
        }

        /// <summary>
        /// Holds a PaperSuctions Value. Negative levels are stored as 256 minus their magnitude, so
        /// -2 is stored as 254.
        /// </summary>
        public int PaperSuction
        {
            get => MechaParamP53.PaperSuction;
            set
            {
                MechaParamP53.PaperSuction = value;
                OnPropertyChanged(nameof(PaperSuction));
            }
        }

        public int RollPaperSuction
        {
            get => MechaParamP53.RollPaperSuction;
            set
            {
                MechaParamP53.RollPaperSuction = value;
                OnPropertyChanged(nameof(RollPaperSuction));
            }
        }

        /// <summary>
        /// Stored exactly as given. No choice list or validation range is defined for it in this
        /// class.
        /// </summary>
        public int RemoveSkew
        {
            get => MechaParamP53.RemoveSkew;
            set
            {
                MechaParamP53.RemoveSkew = value;
                OnPropertyChanged(nameof(RemoveSkew));
            }
        }

        public string PaperThickness
        {
            get => MechaParamP53.PaperThickness.ToString();
            set
            {
                MechaParamP53.PaperThickness = Convert.ToInt32(RoundToWithinRange(value, nameof(PaperThickness)) ?? MechaParamP53.PaperThickness);
                OnPropertyChanged(nameof(PaperThickness));
            }
        }

        public uint RollMarginFrontEnd
        {
            get => MechaParamP53.RollMarginFrontEnd;
            set
            {
                MechaParamP53.RollMarginFrontEnd = value;
                OnPropertyChanged(nameof(RollMarginFrontEnd));
            }
        }

        public uint RollMarginBackEnd
        {
            get => MechaParamP53.RollMarginBackEnd;
            set
            {
                MechaParamP53.RollMarginBackEnd = value;
                OnPropertyChanged(nameof(RollMarginBackEnd));
            }
        }

        public bool AutoCutting
        {
            get => MechaParamP53.AutoCutting;
            set
            {
                MechaParamP53.AutoCutting = value;
                OnPropertyChanged(nameof(AutoCutting));
            }
        }

        /// <summary>
        /// Holds an EjectRollers code: 254 for automatic, 0 for off, 2 for weak, 3 for strong.
        /// </summary>
        public int EjectRoller
        {
            get => MechaParamP53.EjectRoller;
            set
            {
                MechaParamP53.EjectRoller = value;
                OnPropertyChanged(nameof(EjectRoller));
            }
        }

        public bool MeasurementPaperWidth
        {
            get => MechaParamP53.MeasurementPaperWidth;
            set
            {
                MechaParamP53.MeasurementPaperWidth = value;
                OnPropertyChanged(nameof(MeasurementPaperWidth));
            }
        }

        /// <summary>
        /// Holds a category code from MediaCategories: 1 to 6, or 254 for other media.
        /// </summary>
        public int MediaCategory
        {
            get => MechaParamP53.MediaCategory;
            set
            {
                MechaParamP53.MediaCategory = value;
                OnPropertyChanged(nameof(MediaCategory));
            }
        }

        public string CutSheetFeedOffset
        {
            get => MechaParamP53.CutSheetFeedOffset.ToString();
            set
            {
                MechaParamP53.CutSheetFeedOffset = Convert.ToInt32(RoundToWithinRange(value, nameof(CutSheetFeedOffset)) ?? MechaParamP53.CutSheetFeedOffset);
                OnPropertyChanged(nameof(CutSheetFeedOffset));
            }
        }

        public string RollPaperFeedOffset
        {
            get => MechaParamP53.RollPaperFeedOffset.ToString();
            set
            {
                MechaParamP53.RollPaperFeedOffset = Convert.ToInt32(RoundToWithinRange(value, nameof(RollPaperFeedOffset)) ?? MechaParamP53.RollPaperFeedOffset);
                OnPropertyChanged(nameof(RollPaperFeedOffset));
            }
        }

        public string PaperCassetteFeedOffset
        {
            get => MechaParamP53.PaperCassetteFeedOffset.ToString();
            set
            {
                MechaParamP53.PaperCassetteFeedOffset = Convert.ToInt32(RoundToWithinRange(value, nameof(PaperCassetteFeedOffset)) ?? MechaParamP53.PaperCassetteFeedOffset);
                OnPropertyChanged(nameof(PaperCassetteFeedOffset));
            }
        }

        /// <summary>
        /// Uses the same text handling as the feed offsets above and is limited to -70 to 70
        /// through its ValidationRange entry.
        /// </summary>
        public string PaperFeedOffsetBottom
        {
            get => MechaParamP53.PaperFeedOffsetBottom.ToString();
            set
            {
                MechaParamP53.PaperFeedOffsetBottom = Convert.ToInt32(RoundToWithinRange(value, nameof(PaperFeedOffsetBottom)) ?? MechaParamP53.PaperFeedOffsetBottom);
                OnPropertyChanged(nameof(PaperFeedOffsetBottom));
            }
        }

        /// <summary>
        /// Holds a RollCoreSizes value, 2 or 3; each entry's name is its value as text.
        /// </summary>
        public int RollCoreSize
        {
            get => MechaParamP53.RollCoreSize;
            set
            {
                MechaParamP53.RollCoreSize = value;
                OnPropertyChanged(nameof(RollCoreSize));
            }
        }

        private ProfileTypes _targetProfile;
        /// <summary>
        /// Kept in this class's own field, outside the parameter object, so the parameter object's
        /// equality does not include it.
        /// </summary>
        public ProfileTypes TargetProfile
        {
            get => _targetProfile;
            set
            {
                _targetProfile = value;
                OnPropertyChanged(nameof(TargetProfile));
            }
        }
        public ProfileTypes OriginalTargetProfile { get; set; }

        /// <summary>
        /// Returns the current TargetProfile as a nullable, so this class never hands the base a
        /// null.
        /// </summary>
        public override ProfileTypes? GetTargetProfileType()
        {
            return TargetProfile;
        }

        private readonly IEnumerable<MechaParamSelectionItem<int>> platenGaps = new[]
        {
            new MechaParamSelectionItem<int> {Name = Resources.Str_EditDialog_Value_Auto, Value = 254},
            new MechaParamSelectionItem<int> {Name = "0.9", Value = 9},
            new MechaParamSelectionItem<int> {Name = "1.2", Value = 12},
            new MechaParamSelectionItem<int> {Name = "1.5", Value = 15},
            new MechaParamSelectionItem<int> {Name = "2.1", Value = 21},
            new MechaParamSelectionItem<int> {Name = "2.6", Value = 26}
        };
        /// <summary>
        /// The extra-high label drops the level placeholder from the resource text. The static
        /// placeholder is already initialized when this instance initializer runs.
        /// </summary>
        private readonly IEnumerable<MechaParamSelectionItem<int>> tensions = new[]
        {
            new MechaParamSelectionItem<int> {Name = Resources.Str_EditDialog_Value_TensionStandard, Value = 1},
            new MechaParamSelectionItem<int> {Name = Resources.Str_EditDialog_Value_TensionHigh, Value = 2},
            new MechaParamSelectionItem<int> {Name = Resources.Str_EditDialog_Value_TensionExtraHigh.Replace(PlaceHolderTensionLevel, ""), Value = 3},
        };
        /// <summary>
        /// Ordered from +4 down to -4 for display. The stored values for the negative levels wrap
        /// downward from 255.
        /// </summary>
        private readonly IEnumerable<MechaParamSelectionItem<int>> paperSuctions = new[]
        {
            new MechaParamSelectionItem<int> {Name = "4", Value = 4},
            new MechaParamSelectionItem<int> {Name = "3", Value = 3},
            new MechaParamSelectionItem<int> {Name = "2", Value = 2},
            new MechaParamSelectionItem<int> {Name = "1", Value = 1},
            new MechaParamSelectionItem<int> {Name = "0", Value = 0},
            new MechaParamSelectionItem<int> {Name = "-1", Value = 255},
            new MechaParamSelectionItem<int> {Name = "-2", Value = 254},
            new MechaParamSelectionItem<int> {Name = "-3", Value = 253},
            new MechaParamSelectionItem<int> {Name = "-4", Value = 252}
        };

        /// <summary>
        /// Both margin lists read from this one array, so changing it changes the front-end and
        /// back-end choices together.
        /// </summary>
        private readonly IEnumerable<MechaParamSelectionItem<uint>> rollMargins = new[]
        {
            new MechaParamSelectionItem<uint> {Name = "3", Value = 3},
            new MechaParamSelectionItem<uint> {Name = "15", Value = 15},
            new MechaParamSelectionItem<uint> {Name = "20", Value = 20},
            new MechaParamSelectionItem<uint> {Name = "35", Value = 35}
        };

        private readonly IEnumerable<MechaParamSelectionItem<bool>> autoCuttings = new[]
        {
            new MechaParamSelectionItem<bool> {Name = Resources.Str_EditDialog_Value_AutoCuttingOn, Value = true},
            new MechaParamSelectionItem<bool> {Name = Resources.Str_EditDialog_Value_AutoCuttingOff, Value = false}
        };

        /// <summary>
        /// Auto uses 254, the same code as automatic platen gap, and Off is listed last even though
        /// its code is the lowest.
        /// </summary>
        private readonly IEnumerable<MechaParamSelectionItem<int>> ejectRollers = new[]
        {
            new MechaParamSelectionItem<int> {Name = Resources.Str_EditDialog_Value_Auto, Value = 254},
            new MechaParamSelectionItem<int> {Name = Resources.Str_EditDialog_Value_EjectRollerWeak, Value = 2},
            new MechaParamSelectionItem<int> {Name = Resources.Str_EditDialog_Value_EjectRollerStrong, Value = 3},
            new MechaParamSelectionItem<int> {Name = Resources.Str_EditDialog_Value_EjectRollerOff, Value = 0},
        };

        /// <summary>
        /// Fine art paper (4) precedes matte paper (3), the order that MediaRecordP53's sorting
        /// table also gives these categories.
        /// </summary>
        private readonly IEnumerable<MechaParamSelectionItem<int>> mediaCategories = new[]
        {
            new MechaParamSelectionItem<int> { Name = Resources.Str_MediaType_Common_PhotoPaper, Value = 1 },
            new MechaParamSelectionItem<int> { Name = Resources.Str_MediaType_Common_ProofingPaper, Value = 2 },
            new MechaParamSelectionItem<int> { Name = Resources.Str_MediaType_Common_FineArtPaper, Value = 4 },
            new MechaParamSelectionItem<int> { Name = Resources.Str_MediaType_Common_MattePaper, Value = 3 },
            new MechaParamSelectionItem<int> { Name = Resources.Str_MediaType_Common_Canvas, Value = 5 },
            new MechaParamSelectionItem<int> { Name = Resources.Str_MediaType_Common_PlanePaper, Value = 6 },
            new MechaParamSelectionItem<int> { Name = Resources.Str_MediaType_Common_Others, Value = 254 }
        };

        private readonly IEnumerable<MechaParamSelectionItem<int>> rollCoreSizes = new[]
        {
            new MechaParamSelectionItem<int> { Name = "2", Value = 2 },
            new MechaParamSelectionItem<int> { Name = "3", Value = 3 },
        };

        private static readonly string[] SupportExts = new[] { ".icc", ".icm" };

        /// <summary>
        /// Removed from the tension label by a literal Replace. The doubled braces here are plain
        /// characters.
        /// </summary>
        private static readonly string PlaceHolderTensionLevel = " [{{Lv}}]";

        public EditMediaP53ViewModel(EmxInfo emxInfo, IEnumerable<IccProfileInfo> profileInfo, MechaParamInfoBase mechaParam, IOpenFileService selectProfileService)
            : base(emxInfo, profileInfo, mechaParam, selectProfileService)
        {
        }

        public async Task InitalizeAsync(IEmxPrinter printer)
        {
        }

        /// <summary>
        /// A new dictionary is built on each read. Keys are nameof the string-backed properties,
        /// the same names their setters pass to RoundToWithinRange. DryTime allows 0 to 100,
        /// DryTimeforPage 0 to 3600, PaperThickness 1 to 150, and all four feed offsets -70 to 70.
        /// </summary>
        protected override Dictionary<string, ValidationRange> ValidationRange => new Dictionary<string, ValidationRange>() 
        {
            { nameof(DryTime), new ValidationRange() { Min = 0, Max = 100 } },
            { nameof(DryTimeforPage), new ValidationRange() { Min = 0, Max = 3600 } },
            { nameof(PaperThickness), new ValidationRange() { Min = 1, Max = 150 } },
            { nameof(CutSheetFeedOffset), new ValidationRange() { Min = -70, Max = 70 } },
            { nameof(RollPaperFeedOffset), new ValidationRange() { Min = -70, Max = 70 } },
            { nameof(PaperCassetteFeedOffset), new ValidationRange() { Min = -70, Max = 70 } },
            { nameof(PaperFeedOffsetBottom), new ValidationRange() { Min = -70, Max = 70 } }
        };

        /// <summary>
        /// Recomputed on every read. Reflection takes every public property of the runtime object,
        /// including inherited ones, orders them by name and joins "Name = value" lines with a
        /// newline, for example "RollCoreSize = 3".
        /// </summary>
        public string RawMechaParams
        {
            get
            {
                var mechaParam = MechaParamP53;
                var properties = mechaParam.GetType().GetProperties()
                                   .AsEnumerable()
                                   .OrderBy(o => o.Name)
                                   .Select(o => $"{o.Name} = {o.GetValue(mechaParam)}");
                return string.Join("\n", properties);
            }
        }
    }

}
