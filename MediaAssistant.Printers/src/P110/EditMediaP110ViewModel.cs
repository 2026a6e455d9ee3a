using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MediaAssistant.Core.Entities;
using MediaAssistant.Core.Services;
using MediaAssistant.Core.UseCases.MediaManagement;
using MediaAssistant.Printers.Properties;
using MediaAssistant.Printers.SDK;

namespace MediaAssistant.Printers.P110
{
    /// <summary>
    /// P110機向け媒体設定編集 ViewModel
    /// </summary>
    public class EditMediaP110ViewModel : EditMediaViewModelBase
    {
        #region Private Fields
        /// <summary>
        /// Only ICC profile files with these extensions are meant to be offered when a profile is
        /// picked.
        /// </summary>
        private static readonly string[] SupportExts = new string[] { ".icc", ".icm" };
        /// <summary>
        /// Token in the extra-high tension resource text that is replaced by the level number 1 to
        /// 5 when the choice list is built.
        /// </summary>
        private static readonly string PlaceHolderTensionLevel = "{{Lv}}";

        private IOpenFileService selectProfileService;

        /// <summary>
        /// Choice lists pair a display name with the raw value stored in the mechanical parameters;
        /// the combo box writes the Value, so the numbers must match what the printer record holds.
        /// 0xfe is the stored value for Auto here.
        /// </summary>
        private readonly IEnumerable<MechaParamSelectionItem<int>> platenGaps = new MechaParamSelectionItem<int>[]
        {
            new MechaParamSelectionItem<int>(){ Name=Resources.Str_EditDialog_Value_Auto,Value=0xfe},
            new MechaParamSelectionItem<int>(){ Name="1.2",Value=12 },
            new MechaParamSelectionItem<int>(){ Name="1.6",Value=16 },
            new MechaParamSelectionItem<int>(){ Name="1.9",Value=19 },
            new MechaParamSelectionItem<int>(){ Name="2.1",Value=21 },
            new MechaParamSelectionItem<int>(){ Name="2.4",Value=24 },
        };

        /// <summary>
        /// One list is shared by Tension A, Tension B and winding-up tension; values 0x01 to 0x07
        /// run from standard through high to extra-high levels 1 to 5.
        /// </summary>
        private readonly IEnumerable<MechaParamSelectionItem<int>> tensions = new MechaParamSelectionItem<int>[]
        {
            new MechaParamSelectionItem<int>(){ Name=Resources.Str_EditDialog_Value_TensionStandard,Value=0x01},
            new MechaParamSelectionItem<int>(){ Name=Resources.Str_EditDialog_Value_TensionHigh,Value=0x02},
            new MechaParamSelectionItem<int>(){ Name=Resources.Str_EditDialog_Value_TensionExtraHigh.Replace(PlaceHolderTensionLevel,"1"),Value=0x03},
            new MechaParamSelectionItem<int>(){ Name=Resources.Str_EditDialog_Value_TensionExtraHigh.Replace(PlaceHolderTensionLevel,"2"),Value=0x04},
            new MechaParamSelectionItem<int>(){ Name=Resources.Str_EditDialog_Value_TensionExtraHigh.Replace(PlaceHolderTensionLevel,"3"),Value=0x05},
            new MechaParamSelectionItem<int>(){ Name=Resources.Str_EditDialog_Value_TensionExtraHigh.Replace(PlaceHolderTensionLevel,"4"),Value=0x06},
            new MechaParamSelectionItem<int>(){ Name=Resources.Str_EditDialog_Value_TensionExtraHigh.Replace(PlaceHolderTensionLevel,"5"),Value=0x07},
        };
        /// <summary>
        /// Suction is stored as a single byte, so negative levels wrap: -1 is 0xff, -2 is 0xfe, -3
        /// is 0xfd. Both cut-sheet and roll suction use this list.
        /// </summary>
        private readonly IEnumerable<MechaParamSelectionItem<int>> paperSuctions = new MechaParamSelectionItem<int>[]
        {
            new MechaParamSelectionItem<int>(){ Name="3",Value=0x03},
            new MechaParamSelectionItem<int>(){ Name="2",Value=0x02},
            new MechaParamSelectionItem<int>(){ Name="1",Value=0x01},
            new MechaParamSelectionItem<int>(){ Name="0",Value=0x00},
            new MechaParamSelectionItem<int>(){ Name="-1",Value=0xff},
            new MechaParamSelectionItem<int>(){ Name="-2",Value=0xfe},
            new MechaParamSelectionItem<int>(){ Name="-3",Value=0xfd},
        };
        /// <summary>
        /// 0xff means the standard margin; the other entries are the raw margin values. The
        /// back-end list takes only the 3 and 15 entries from this array, so reordering it changes
        /// that subset.
        /// </summary>
        private readonly IEnumerable<MechaParamSelectionItem<uint>> rollMargins = new MechaParamSelectionItem<uint>[]
        {
            new MechaParamSelectionItem<uint>(){ Name=Resources.Str_EditDialog_Value_Standard,Value=0xff},
            new MechaParamSelectionItem<uint>(){ Name=Resources.Str_EditDialog_Value_RollMarginValue1,Value=3},
            new MechaParamSelectionItem<uint>(){ Name=Resources.Str_EditDialog_Value_RollMarginValue2,Value=15},
            new MechaParamSelectionItem<uint>(){ Name=Resources.Str_EditDialog_Value_RollMarginValue3,Value=20},
            new MechaParamSelectionItem<uint>(){ Name=Resources.Str_EditDialog_Value_RollMarginValue4,Value=45},
        };
        /// <summary>
        /// 0xfe stores the standard margin per page; the other values are stored as shown.
        /// </summary>
        private readonly IEnumerable<MechaParamSelectionItem<int>> marginPerPages = new MechaParamSelectionItem<int>[]
        {
            new MechaParamSelectionItem<int>(){ Name=Resources.Str_EditDialog_Value_Standard,Value=0xfe},
            new MechaParamSelectionItem<int>(){ Name="6",Value=6},
            new MechaParamSelectionItem<int>(){ Name="30",Value=30},
            new MechaParamSelectionItem<int>(){ Name="65",Value=65},
        };
        private readonly IEnumerable<MechaParamSelectionItem<bool>> autoCuttings = new MechaParamSelectionItem<bool>[]
        {
            new MechaParamSelectionItem<bool>(){ Name=Resources.Str_EditDialog_Value_AutoCuttingOn,Value=true},
            new MechaParamSelectionItem<bool>(){ Name=Resources.Str_EditDialog_Value_AutoCuttingOff,Value=false},
        };
        /// <summary>
        /// 0xfe stores Auto, 1 on and 0 off.
        /// </summary>
        private readonly IEnumerable<MechaParamSelectionItem<int>> ejectRollers = new MechaParamSelectionItem<int>[]
        {
            new MechaParamSelectionItem<int>(){ Name=Resources.Str_EditDialog_Value_Auto,Value=0xfe},
            new MechaParamSelectionItem<int>(){ Name=Resources.Str_EditDialog_Value_EjectRollerOn,Value=1},
            new MechaParamSelectionItem<int>(){ Name=Resources.Str_EditDialog_Value_EjectRollerOff,Value=0},
        };
        /// <summary>
        /// Category codes are the same keys used by MediaTypesP110 in the media record, so a value
        /// added here needs a name and sort value there too.
        /// </summary>
        private readonly IEnumerable<MechaParamSelectionItem<int>> mediaCategories4colorAnd6colorModel = new MechaParamSelectionItem<int>[]
        {
            new MechaParamSelectionItem<int>(){ Name=Resources.Str_MediaType_Common_PhotoPaper,Value=0x01},
            new MechaParamSelectionItem<int>(){ Name=Resources.Str_MediaType_Common_MattePaper,Value=0x03},
            new MechaParamSelectionItem<int>(){ Name=Resources.Str_MediaType_Common_CAD,Value=0x09},
            new MechaParamSelectionItem<int>(){ Name=Resources.Str_MediaType_Common_Canvas,Value=0x05},
            new MechaParamSelectionItem<int>(){ Name=Resources.Str_MediaType_Common_PlanePaper,Value=0x06},
            new MechaParamSelectionItem<int>(){ Name=Resources.Str_MediaType_Common_Others,Value=0xFE},
        };
        /// <summary>
        /// The models not matched by name in MediaCategories get only photo and matte categories.
        /// </summary>
        private readonly IEnumerable<MechaParamSelectionItem<int>> mediaCategories10colorModel = new MechaParamSelectionItem<int>[]
        {
            new MechaParamSelectionItem<int>(){ Name=Resources.Str_MediaType_Common_PhotoPaper,Value=0x01},
            new MechaParamSelectionItem<int>(){ Name=Resources.Str_MediaType_Common_MattePaper,Value=0x03},
        };
        /// <summary>
        /// Core size is stored as the plain number shown.
        /// </summary>
        private readonly IEnumerable<MechaParamSelectionItem<int>> rollCoreSizes = new MechaParamSelectionItem<int>[]
        {
            new MechaParamSelectionItem<int>(){ Name="2",Value=0x2},
            new MechaParamSelectionItem<int>(){ Name="3",Value=0x3},
        };
        #endregion // Private Fields

        #region Constructors
        /// <summary>
        /// <para>initializes a new instance of the <see cref="EditMediaP110ViewModel"/> class with the specified EMX information, ICC profile information, mechanical parameters and profile receiving service.</para>
        /// </summary>
        /// <param name="emxInfo">EMX information.</param>
        /// <param name="profileInfo">ICC profile info.</param>
        /// <param name="mechaParam">Mechanical parameters.</param>
        /// <param name="selectProfileService">Profile receiving service.</param>
        public EditMediaP110ViewModel(EmxInfo emxInfo, IEnumerable<IccProfileInfo> profileInfo, MechaParamInfoBase mechaParam, IOpenFileService selectProfileService)
            : base(emxInfo, profileInfo, mechaParam, selectProfileService)
        {
        }
        /// <summary>
        /// <para>Initialize this instance.</para>
        /// </summary>
        public async Task InitalizeAsync(IEmxPrinter printer)
        {
        }
        #endregion // Constructors

        #region Properties
        /// <summary>
        /// <para>Get the mechanical parameters as P110 model.</para>
        /// </summary>
        public PrinterMediaInfoP110 MechaParamP110 => (PrinterMediaInfoP110)this.MechaParam;
        /// <summary>
        /// <para>Get the original mechanical parameters as P110 model.</para>
        /// </summary>
        public PrinterMediaInfoP110 OriginalMechaParamP110 => (PrinterMediaInfoP110)OriginalMechaParam;
        /// <summary>
        /// <para>Get selection of Platen gap.</para>
        /// </summary>
        public IEnumerable<MechaParamSelectionItem<int>> PlatenGaps =>
            this.platenGaps;
        /// <summary>
        /// <para>Get selection of Tension A.</para>
        /// </summary>
        public IEnumerable<MechaParamSelectionItem<int>> TensionAs =>
            this.tensions;
        /// <summary>
        /// <para>Get selection of Cut-sheet media suction.</para>
        /// </summary>
        public IEnumerable<MechaParamSelectionItem<int>> CutSheetSuctions =>
            this.paperSuctions;
        /// <summary>
        /// <para>Get selection of Roll media suction.</para>
        /// </summary>
        public IEnumerable<MechaParamSelectionItem<int>> RollPaperSuctions =>
            this.paperSuctions;
        /// <summary>
        /// <para>Get selection of Winding up tension.</para>
        /// </summary>
        public IEnumerable<MechaParamSelectionItem<int>> WindingUpTensions =>
            this.tensions;
        /// <summary>
        /// <para>Get selection of Tension B.</para>
        /// </summary>
        public IEnumerable<MechaParamSelectionItem<int>> TensionBs =>
            this.tensions;
        /// <summary>
        /// <para>Get selection of Roll margin (front-end).</para>
        /// </summary>
        public IEnumerable<MechaParamSelectionItem<uint>> RollMarginsFrontEnd =>
            this.rollMargins;
        /// <summary>
        /// <para>Get selection of Roll margin (back-end).</para>
        /// </summary>
        public IEnumerable<MechaParamSelectionItem<uint>> RollMarginsBackEnd =>
            this.rollMargins.Skip(1).Take(2);
        /// <summary>
        /// <para>Get selection of Margin per page when in cut-sheet mode.</para>
        /// </summary>
        public IEnumerable<MechaParamSelectionItem<int>> MarginPerPages =>
            this.marginPerPages;
        /// <summary>
        /// <para>Get selection of Auto cutting.</para>
        /// </summary>
        public IEnumerable<MechaParamSelectionItem<bool>> AutoCuttings =>
            this.autoCuttings;
        /// <summary>
        /// <para>Get selection of Eject roller.</para>
        /// </summary>
        public IEnumerable<MechaParamSelectionItem<int>> EjectRollers =>
            this.ejectRollers;
        /// <summary>
        /// <para>Get the selecting list based on media template category.</para>
        /// </summary>
        public IEnumerable<MechaParamSelectionItem<int>> MediaCategories =>
            MechaParam.Model switch
            {
                "SC-T5600D SeriesCMYK" or "SC-T5600D SeriesCMYKLcLm" or "SC-T5600DM SeriesCMYK" or "SC-T5600DM SeriesCMYKLcLm" or "SC-T7600D SeriesCMYK" or "SC-T7600D SeriesCMYKLcLm" => mediaCategories4colorAnd6colorModel,
                _ => mediaCategories10colorModel,
            };
        /// <summary>
        /// <para>Get selection of Roll core size.</para>
        /// </summary>
        public IEnumerable<MechaParamSelectionItem<int>> RollCoreSizes =>
            this.rollCoreSizes;
        /// <summary>
        /// <para>Get and set the Platen gap.</para>
        /// <para>This property indicates the value corresponding to Platen gap.</para>
        /// </summary>
        public int PlatenGap
        {
            // Numeric choice properties pass the selected value straight through with no range
            // check; the choice lists are what keep them valid.
            get => this.MechaParamP110.PlatenGap;
            set
            {
                this.MechaParamP110.PlatenGap = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// <para>Get and set the Dry time.</para>
        /// <para>This property indicates the value corresponding to Dry time.</para>
        /// </summary>
        public string DryTime
        {
            // Text properties exist so the text box can bind to a string while the model keeps an
            // int.
            get => this.MechaParamP110.DryTime.ToString();
            set
            {
                // RoundToWithinRange returns null for input it cannot use, and the current value
                // is then kept, so bad text leaves the model unchanged while the change notice
                // still refreshes the box. Limits come from ValidationRange, 0 to 100 here.
                this.MechaParamP110.DryTime = Convert.ToInt32(RoundToWithinRange(value, nameof(DryTime)) ?? this.MechaParamP110.DryTime);
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// <para>Get and set the Dry time per page.</para>
        /// <para>This property indicates the value corresponding to Dry time per page.</para>
        /// </summary>
        public string DryTimeforPage
        {
            get => this.MechaParamP110.DryTimeforPage.ToString();
            set
            {
                // Same pattern as DryTime, limited to 0 to 3600.
                this.MechaParamP110.DryTimeforPage = Convert.ToInt32(RoundToWithinRange(value, nameof(DryTimeforPage)) ?? this.MechaParamP110.DryTimeforPage);
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// <para>Get and set the Tension A.</para>
        /// <para>This property indicates the value corresponding to Tension A.</para>
        /// </summary>
        public int TensionA
        {
            get => this.MechaParamP110.TensionA;
            set
            {
                this.MechaParamP110.TensionA = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// <para>Get and set the Cut-sheet media suction.</para>
        /// <para>This property indicates the value corresponding to Cut-sheet media suction.</para>
        /// </summary>
        public int CutSheetPaperSuction
        {
            get => this.MechaParamP110.CutSheetSuction;
            set
            {
                this.MechaParamP110.CutSheetSuction = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// <para>Get and set the Roll media suction.</para>
        /// <para>This property indicates the value corresponding to Roll media suction.</para>
        /// </summary>
        public int RollPaperPaperSuction
        {
            get => this.MechaParamP110.RollPaperSuction;
            set
            {
                this.MechaParamP110.RollPaperSuction = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// <para>Get and set the Remove skew.</para>
        /// <para>This property indicates the value corresponding to Remove skew.</para>
        /// </summary>
        public int RemoveSkew
        {
            get => this.MechaParamP110.RemoveSkew;
            set
            {
                this.MechaParamP110.RemoveSkew = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// <para>Get and set the Winding up tension.</para>
        /// <para>This property indicates the value corresponding to Winding up tension.</para>
        /// </summary>
        public int WindingUpTension
        {
            get => this.MechaParamP110.WindingUpTension;
            set
            {
                this.MechaParamP110.WindingUpTension = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// <para>Get and set the Paper thickness.</para>
        /// <para>This property indicates the value corresponding to Paper thickness.</para>
        /// </summary>
        public string PaperThickness
        {
            get => this.MechaParamP110.PaperThickness.ToString();
            set
            {
                // Limited to 1 to 150 through ValidationRange, so zero thickness is not kept.
                this.MechaParamP110.PaperThickness = Convert.ToInt32(RoundToWithinRange(value, nameof(PaperThickness)) ?? this.MechaParamP110.PaperThickness);
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// <para>Get and set the Tension B.</para>
        /// <para>This property indicates the value corresponding to Tension B.</para>
        /// </summary>
        public int TensionB
        {
            get => this.MechaParamP110.TensionB;
            set
            {
                this.MechaParamP110.TensionB = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// <para>Get and set the Roll margins (front-end).</para>
        /// <para>This property indicates the value corresponding to Roll margins (front-end).</para>
        /// </summary>
        public uint RollMarginFrontEnd
        {
            get => this.MechaParamP110.RollMarginFrontEnd;
            set
            {
                // Store and notify the front-end value before adjusting the back end, so both
                // bindings refresh in order.
                this.MechaParamP110.RollMarginFrontEnd = value;
                OnPropertyChanged();
                // Picking a front-end margin forces a matching back-end margin, always 3 or 15,
                // which are the only entries in RollMarginsBackEnd. Example: front 45 or 20 gives
                // back 15, front 3 gives back 3. The standard value 0xff leaves the back end as it
                // is.
                if (value is 45)
                {
                    RollMarginBackEnd = 15;
                }
                else if (value is 3)
                {
                    RollMarginBackEnd = 3;
                }
                else if (value is 15 or 20)
                {
                    RollMarginBackEnd = 15;
                }
            }
        }
        /// <summary>
        /// <para>Get and set the Roll margins (back-end).</para>
        /// <para>This property indicates the value corresponding to Roll margins (back-end).</para>
        /// </summary>
        public uint RollMarginBackEnd
        {
            get => this.MechaParamP110.RollMarginBackEnd;
            set
            {
                this.MechaParamP110.RollMarginBackEnd = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// <para>Get and set the Media feed lateral adjustment.</para>
        /// <para>This property indicates the value corresponding to Media feed lateral adjustment.</para>
        /// </summary>
        public bool MediaFeedLateralAdjustment
        {
            get => this.MechaParamP110.MediaFeedLateralAdjustment;
            set
            {
                this.MechaParamP110.MediaFeedLateralAdjustment = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// <para>Get and set the Margin per page.</para>
        /// <para>This property indicates the value corresponding to Margin per page.</para>
        /// </summary>
        public int MarginPerPage
        {
            get => this.MechaParamP110.MarginPerPage;
            set
            {
                this.MechaParamP110.MarginPerPage = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// <para>Get and set the autocutting.</para>
        /// <para>This property indicates the value corresponding to autocutting.</para>
        /// </summary>
        public bool AutoCutting
        {
            get => this.MechaParamP110.AutoCutting;
            set
            {
                this.MechaParamP110.AutoCutting = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// <para>Get and set the Eject roller.</para>
        /// <para>This property indicates the value corresponding to Eject roller.</para>
        /// </summary>
        public int EjectRoller
        {
            get => this.MechaParamP110.EjectRoller;
            set
            {
                this.MechaParamP110.EjectRoller = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// <para>Get and set the Measurement paper width.</para>
        /// <para>This property indicates the value corresponding to Measurement paper width.</para>
        /// </summary>
        public bool MeasurementPaperWidth
        {
            get => this.MechaParamP110.MeasurementPaperWidth;
            set
            {
                this.MechaParamP110.MeasurementPaperWidth = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// <para>Get and set the media template category.</para>
        /// <para>This property indicates the value corresponding to media template category.</para>
        /// </summary>
        public int MediaCategory
        {
            get => this.MechaParamP110.MediaCategory;
            set
            {
                this.MechaParamP110.MediaCategory = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// <para>Get and set the Roll paper 1 feed offset.</para>
        /// <para>This property indicates the value corresponding to Roll paper 1 feed offset.</para>
        /// </summary>
        public string RollPaper1FeedOffset
        {
            get => this.MechaParamP110.RollPaper1FeedOffset.ToString();
            set
            {
                // Feed offsets may be negative; each is limited to -100 to 150 by ValidationRange.
                this.MechaParamP110.RollPaper1FeedOffset = Convert.ToInt32(RoundToWithinRange(value, nameof(RollPaper1FeedOffset)) ?? this.MechaParamP110.RollPaper1FeedOffset);
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// <para>Get and set the Roll paper 2 feed offset.</para>
        /// <para>This property indicates the value corresponding to Roll paper 2 feed offset.</para>
        /// </summary>
        public string RollPaper2FeedOffset
        {
            get => this.MechaParamP110.RollPaper2FeedOffset.ToString();
            set
            {
                this.MechaParamP110.RollPaper2FeedOffset = Convert.ToInt32(RoundToWithinRange(value, nameof(RollPaper2FeedOffset)) ?? this.MechaParamP110.RollPaper2FeedOffset);
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// <para>Get and set the Cut-sheet feed offset.</para>
        /// <para>This property indicates the value corresponding to Cut-sheet feed offset.</para>
        /// </summary>
        public string CutSheetFeedOffset
        {
            get => this.MechaParamP110.CutSheetFeedOffset.ToString();
            set
            {
                this.MechaParamP110.CutSheetFeedOffset = Convert.ToInt32(RoundToWithinRange(value, nameof(CutSheetFeedOffset)) ?? this.MechaParamP110.CutSheetFeedOffset);
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// <para>Get and set the Roll core size.</para>
        /// <para>This property indicates the value corresponding to Roll core size.</para>
        /// </summary>
        public int RollCoreSize
        {
            get => this.MechaParamP110.RollCoreSize;
            set
            {
                this.MechaParamP110.RollCoreSize = value;
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// Held by this view model, not in the mechanical parameters, so it is not part of their
        /// equality check.
        /// </summary>
        private ProfileTypes _targetProfile;
        /// <summary>
        /// <para>Get and set the target profile.</para>
        /// <para>This property indicates the profile type of target ICC profile.</para>
        /// </summary>
        public ProfileTypes TargetProfile
        {
            get => this._targetProfile;
            set
            {
                this._targetProfile = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// <para>Get or Set the original target profile.</para>
        /// <para>This property indicates the profile type of original target ICC profile.</para>
        /// </summary>
        public ProfileTypes OriginalTargetProfile { get; set; }

        /// <summary>
        /// <para>Get the raw mechanical parameters as "name = value" lines ordered by name.</para>
        /// </summary>
        public string RawMechaParams
        {
            get
            {
                var obj = this.MechaParamP110;
                // Lists every public property of the P110 parameters, base ones included, by
                // reflection, so new properties show up without edits here. Sorting by name keeps
                // the output order stable.
                var lines = obj.GetType().GetProperties().AsEnumerable()
                    .OrderBy(o => o.Name)
                    .Select(o => $"{o.Name} = {o.GetValue(obj)}");
                return string.Join("\n", lines);
            }
        }
        #endregion Properties

        #region Public Methods
        /// <inheritdoc/>
        public override ProfileTypes? GetTargetProfileType()
        {
            return this.TargetProfile;
        }
        #endregion // Public Methods

        #region Protected Methods
        /// <summary>
        /// <para>Item name and range values of the value to validate.</para>
        /// </summary>
        protected override Dictionary<string, ValidationRange> ValidationRange
        {
            get
            {
                // Keys are the property names passed to RoundToWithinRange, so renaming a property
                // through nameof keeps them in step. A new dictionary is built on each read.
                return new Dictionary<string, ValidationRange>()
                {
                    { nameof(DryTime), new ValidationRange(){ Min=0, Max=100} },
                    { nameof(DryTimeforPage), new ValidationRange(){ Min=0, Max=3600} },
                    { nameof(PaperThickness), new ValidationRange(){ Min=1, Max=150} },
                    { nameof(RollPaper1FeedOffset), new ValidationRange(){ Min=-100, Max=150} },
                    { nameof(RollPaper2FeedOffset), new ValidationRange(){ Min=-100, Max=150} },
                    { nameof(CutSheetFeedOffset), new ValidationRange(){ Min=-100, Max=150} },
                };
            }
        }
        #endregion // Protected Methods
    }
}
