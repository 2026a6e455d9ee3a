/*
 * Exposes one P205 medium's mechanical settings to an edit view. Every bindable property reads and
 * writes straight through to the PrinterMediaInfoP205 returned by MechaParamP205, then raises a
 * property-change notification. Settings picked from a list take their name/value pairs from the
 * fixed arrays below. Free-entry numbers travel as strings through RoundToWithinRange, tagged with
 * their own property name, which is also their key in ValidationRange. TargetProfile reaches the
 * base through GetTargetProfileType, and RawMechaParams renders the whole parameter object as
 * text.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MediaAssistant.Core.Entities;
using MediaAssistant.Core.Services;
using MediaAssistant.Printers.SDK;
using System;
using System.ComponentModel.DataAnnotations;
using MediaAssistant.Printers.Enums;
using MediaAssistant.Printers.Parsers;
using MediaAssistant.Printers.Properties;
using MediaAssistant.Core.Services.Impl;

namespace MediaAssistant.Printers.P205
{
    public class EditMediaP205ViewModel : EditMediaViewModelBase
    {
        private IOpenFileService selectProfileService;
        /// <summary>
        /// Casts on every access, so the base's MechaParam must be a PrinterMediaInfoP205 or this
        /// throws InvalidCastException. All the setters below write into this same object.
        /// </summary>
        public PrinterMediaInfoP205 MechaParamP205 => (PrinterMediaInfoP205) MechaParam;
        /// <summary>
        /// The unedited parameters, cast the same way; no member of this class writes to it.
        /// </summary>
        public PrinterMediaInfoP205 OriginalMechaParamP205 => (PrinterMediaInfoP205) OriginalMechaParam;

        public IEnumerable<MechaParamSelectionItem<int>> PlatenGaps => _platenGaps;
        public IEnumerable<MechaParamSelectionItem<int>> Tensions => _tensions;
        public IEnumerable<MechaParamSelectionItem<int>> RollPaperSuctions => _rollPaperSuctions;
        public IEnumerable<MechaParamSelectionItem<uint>> RollMarginsFrontEnd => _rollMargins;
        /// <summary>
        /// Back-end margins offer only the second and third entries of the shared margin array, 15
        /// and 20. The front end offers all four: 3, 15, 20 and 35.
        /// </summary>
        public IEnumerable<MechaParamSelectionItem<uint>> RollMarginsBackEnd => _rollMargins.Skip(1).Take(2);
        public IEnumerable<MechaParamSelectionItem<bool>> AutoCuttings => _autoCuttings;
        public IEnumerable<MechaParamSelectionItem<int>> MediaCategories => _mediaCategories;

        /// <summary>
        /// Holds the Value of a PlatenGaps entry, which is the displayed gap times ten (for example
        /// "1.5" is stored as 15), or 254 for the automatic setting.
        /// </summary>
        public int PlatenGap
        {
            get => MechaParamP205.PlatenGap;
            set
            {
                MechaParamP205.PlatenGap = value;
                OnPropertyChanged(nameof(PlatenGap));
            }
        }

        /// <summary>
        /// Entered as text. The raw string and the property name go to RoundToWithinRange, and when
        /// that returns null the current DryTime is kept. The notification is raised either way, so
        /// the bound field re-reads the stored number. The other string-backed settings below
        /// follow the same pattern.
        /// </summary>
        public string DryTime
        {
            get => MechaParamP205.DryTime.ToString();
            set
            {
                MechaParamP205.DryTime = Convert.ToInt32(RoundToWithinRange(value, nameof(DryTime)) ?? MechaParamP205.DryTime);
                OnPropertyChanged(nameof(DryTime));
            }
        }

        public string DryTimeforPage
        {
            get => MechaParamP205.DryTimeforPage.ToString();
            set
            {
                MechaParamP205.DryTimeforPage = Convert.ToInt32(RoundToWithinRange(value, nameof(DryTimeforPage)) ?? MechaParamP205.DryTimeforPage);
                OnPropertyChanged(nameof(DryTimeforPage));
            }
        }

        public int Tension
        {
            get => MechaParamP205.Tension;
            set
            {
                MechaParamP205.Tension = value;
                OnPropertyChanged(nameof(Tension));
            }
        }

        /// <summary>
        /// Stores the Value of a RollPaperSuctions entry. Negative levels are held as 256 minus
        /// their magnitude, so -1 is stored as 255 and -4 as 252.
        /// </summary>
        public int RollPaperSuction
        {
            get => MechaParamP205.RollPaperSuction;
            set
            {
                MechaParamP205.RollPaperSuction = value;
                OnPropertyChanged(nameof(RollPaperSuction));
            }
        }

        public string PaperThickness
        {
            get => MechaParamP205.PaperThickness.ToString();
            set
            {
                MechaParamP205.PaperThickness = Convert.ToInt32(RoundToWithinRange(value, nameof(PaperThickness)) ?? MechaParamP205.PaperThickness);
                OnPropertyChanged(nameof(PaperThickness));
            }
        }

        public uint RollMarginFrontEnd
        {
            get => MechaParamP205.RollMarginFrontEnd;
            set
            {
                MechaParamP205.RollMarginFrontEnd = value;
                OnPropertyChanged(nameof(RollMarginFrontEnd));
            }
        }

        public uint RollMarginBackEnd
        {
            get => MechaParamP205.RollMarginBackEnd;
            set
            {
                MechaParamP205.RollMarginBackEnd = value;
                OnPropertyChanged(nameof(RollMarginBackEnd));
            }
        }

        public bool AutoCutting
        {
            get => MechaParamP205.AutoCutting;
            set
            {
                MechaParamP205.AutoCutting = value;
                OnPropertyChanged(nameof(AutoCutting));
            }
        }

        public bool MeasurementPaperWidth
        {
            get => MechaParamP205.MeasurementPaperWidth;
            set
            {
                MechaParamP205.MeasurementPaperWidth = value;
                OnPropertyChanged(nameof(MeasurementPaperWidth));
            }
        }

        /// <summary>
        /// Holds a category code from MediaCategories: 1 to 6, or 254 for other media.
        /// </summary>
        public int MediaCategory
        {
            get => MechaParamP205.MediaCategory;
            set
            {
                MechaParamP205.MediaCategory = value;
                OnPropertyChanged(nameof(MediaCategory));
            }
        }

        public string CutSheetFeedOffset
        {
            get => MechaParamP205.CutSheetFeedOffset.ToString();
            set
            {
                MechaParamP205.CutSheetFeedOffset = Convert.ToInt32(RoundToWithinRange(value, nameof(CutSheetFeedOffset)) ?? MechaParamP205.CutSheetFeedOffset);
                OnPropertyChanged(nameof(CutSheetFeedOffset));
            }
        }

        public string RollPaperFeedOffset
        {
            get => MechaParamP205.RollPaperFeedOffset.ToString();
            set
            {
                MechaParamP205.RollPaperFeedOffset = Convert.ToInt32(RoundToWithinRange(value, nameof(RollPaperFeedOffset)) ?? MechaParamP205.RollPaperFeedOffset);
                OnPropertyChanged(nameof(RollPaperFeedOffset));
            }
        }

        public string PaperCassetteFeedOffset
        {
            get => MechaParamP205.PaperCassetteFeedOffset.ToString();
            set
            {
                MechaParamP205.PaperCassetteFeedOffset = Convert.ToInt32(RoundToWithinRange(value, nameof(PaperCassetteFeedOffset)) ?? MechaParamP205.PaperCassetteFeedOffset);
                OnPropertyChanged(nameof(PaperCassetteFeedOffset));
            }
        }

        private ProfileTypes _targetProfile;
        /// <summary>
        /// Kept in this class's own field rather than in the parameter object, so equality of the
        /// parameter objects does not see it.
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
        /// Returns the current TargetProfile wrapped as a nullable, so this class never hands the
        /// base a null.
        /// </summary>
        public override ProfileTypes? GetTargetProfileType()
        {
            return TargetProfile;
        }

        /// <summary>
        /// Auto comes first with code 254; the numeric gaps follow from smallest to largest.
        /// </summary>
        private readonly IEnumerable<MechaParamSelectionItem<int>> _platenGaps = new[]
        {
            new MechaParamSelectionItem<int> {Name = Resources.Str_EditDialog_Value_Auto, Value = 254},
            new MechaParamSelectionItem<int> {Name = "0.9", Value = 9},
            new MechaParamSelectionItem<int> {Name = "1.2", Value = 12},
            new MechaParamSelectionItem<int> {Name = "1.5", Value = 15},
            new MechaParamSelectionItem<int> {Name = "2.1", Value = 21},
            new MechaParamSelectionItem<int> {Name = "2.6", Value = 26}
        };
        /// <summary>
        /// The extra-high label is the resource text with the level placeholder removed.
        /// PlaceHolderTensionLevel is static, so it is already set when this instance initializer
        /// runs.
        /// </summary>
        private readonly IEnumerable<MechaParamSelectionItem<int>> _tensions = new[]
        {
            new MechaParamSelectionItem<int> {Name = Resources.Str_EditDialog_Value_TensionStandard, Value = 1},
            new MechaParamSelectionItem<int> {Name = Resources.Str_EditDialog_Value_TensionHigh, Value = 2},
            new MechaParamSelectionItem<int> {Name = Resources.Str_EditDialog_Value_TensionExtraHigh.Replace(PlaceHolderTensionLevel, ""), Value = 3},
        };

        /// <summary>
        /// Ordered from the strongest positive level down to -4, so the list reads top to bottom as
        /// displayed.
        /// </summary>
        private readonly IEnumerable<MechaParamSelectionItem<int>> _rollPaperSuctions = new[]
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
        private readonly IEnumerable<MechaParamSelectionItem<uint>> _rollMargins = new[]
        {
            new MechaParamSelectionItem<uint> {Name = "3", Value = 3},
            new MechaParamSelectionItem<uint> {Name = "15", Value = 15},
            new MechaParamSelectionItem<uint> {Name = "20", Value = 20},
            new MechaParamSelectionItem<uint> {Name = "35", Value = 35}
        };

        private readonly IEnumerable<MechaParamSelectionItem<bool>> _autoCuttings = new[]
        {
            new MechaParamSelectionItem<bool> {Name = Resources.Str_EditDialog_Value_AutoCuttingOn, Value = true},
            new MechaParamSelectionItem<bool> {Name = Resources.Str_EditDialog_Value_AutoCuttingOff, Value = false}
        };
        /// <summary>
        /// Fine art paper (4) is listed before matte paper (3), the same order that
        /// MediaRecordP205's sorting table gives these two categories.
        /// </summary>
        private readonly IEnumerable<MechaParamSelectionItem<int>> _mediaCategories = new[]
        {
            new MechaParamSelectionItem<int> { Name = Resources.Str_MediaType_Common_PhotoPaper, Value = 1 },
            new MechaParamSelectionItem<int> { Name = Resources.Str_MediaType_Common_ProofingPaper, Value = 2 },
            new MechaParamSelectionItem<int> { Name = Resources.Str_MediaType_Common_FineArtPaper, Value = 4 },
            new MechaParamSelectionItem<int> { Name = Resources.Str_MediaType_Common_MattePaper, Value = 3 },
            new MechaParamSelectionItem<int> { Name = Resources.Str_MediaType_Common_Canvas, Value = 5 },
            new MechaParamSelectionItem<int> { Name = Resources.Str_MediaType_Common_PlanePaper, Value = 6 },
            new MechaParamSelectionItem<int> { Name = Resources.Str_MediaType_Common_Others, Value = 254 }
        };
        private static readonly string[] SupportExts = new[] { ".icc", ".icm" };

        /// <summary>
        /// Replace matches this text literally. The doubled braces are plain characters here, not
        /// format escapes.
        /// </summary>
        private static readonly string PlaceHolderTensionLevel = " [{{Lv}}]";

        public EditMediaP205ViewModel(EmxInfo emxInfo, IEnumerable<IccProfileInfo> profileInfo, MechaParamInfoBase mechaParam, IOpenFileService selectProfileService)
            : base(emxInfo, profileInfo, mechaParam, selectProfileService)
        {
        }

        public async Task InitalizeAsync(IEmxPrinter printer)
        {
        }


        /// <summary>
        /// Builds a new dictionary on every read. The keys come from nameof on the string-backed
        /// properties, the same names their setters pass to RoundToWithinRange, so renaming a
        /// property keeps the pair matched. DryTime allows 0 to 999, DryTimeforPage 0 to 3600,
        /// PaperThickness 1 to 150, and each feed offset -50 to 70.
        /// </summary>
        protected override Dictionary<string, ValidationRange> ValidationRange => new Dictionary<string, ValidationRange>()
        {
            { nameof(DryTime), new ValidationRange() { Min = 0, Max = 999 } },
            { nameof(DryTimeforPage), new ValidationRange() { Min = 0, Max = 3600 } },
            { nameof(PaperThickness), new ValidationRange() { Min = 1, Max = 150 } },
            { nameof(CutSheetFeedOffset), new ValidationRange() { Min = -50, Max = 70 } },
            { nameof(RollPaperFeedOffset), new ValidationRange() { Min = -50, Max = 70 } },
            { nameof(PaperCassetteFeedOffset), new ValidationRange() { Min = -50, Max = 70 } }
        };

        /// <summary>
        /// Recomputed on every read. Reflection lists every public property of the runtime
        /// parameter object, including inherited ones, sorted by name as "Name = value" lines
        /// joined with a newline. For example, a platen gap of 15 appears as "PlatenGap = 15".
        /// </summary>
        public string RawMechaParams
        {
            get
            {
                var mechaParam = MechaParamP205;
                var properties = mechaParam.GetType().GetProperties()
                                   .AsEnumerable()
                                   .OrderBy(o => o.Name)
                                   .Select(o => $"{o.Name} = {o.GetValue(mechaParam)}");
                return string.Join("\n", properties);
            }
        }
    }
}
