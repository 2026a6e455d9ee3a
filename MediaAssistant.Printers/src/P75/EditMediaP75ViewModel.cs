/*
 * View model for the P75 media edit dialog. It offers fixed option lists for the combo boxes and
 * wraps each mechanical setting of the PrinterMediaInfoP75 in the base MechaParam as a bindable
 * property that writes straight through and raises change notification. Text fields go through the
 * base RoundToWithinRange under the same key names as ValidationRange, and the two paper-suction
 * properties share one packed int, one byte each. InitalizeAsync must run after construction to
 * read the PS unit and target profile from the printer and to snapshot OriginalTargetProfile,
 * which IsModifiedProfileInfo later compares against. Changing the CMYK-to-RGB profile name resets
 * the target to CMYK, and OnOK may copy the CMYK-to-RGB path into the edited profile list.
 */
using MediaAssistant.Core;
using MediaAssistant.Core.Entities;
using MediaAssistant.Core.Services;
using MediaAssistant.Core.UseCases.MediaManagement;
using MediaAssistant.Printers.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace MediaAssistant.Printers.P75
{
    public class EditMediaP75ViewModel : EditMediaViewModelBase
    {
        private static readonly string[] SupportExts = new[] { ".icc", ".icm" };
        /// <summary>
        /// Token inside the extra-high tension resource string that the tensions list replaces with
        /// the levels 1 to 5.
        /// </summary>
        private static readonly string PlaceHolderTensionLevel = "{{Lv}}";

        /// <summary>
        /// RollPaper/CutSheet PaperSuction共通の値
        /// </summary>
        private readonly IEnumerable<MechaParamSelectionItem<int>> paperSuctions = new MechaParamSelectionItem<int>[]
            {
                new ()
                {
                    // Negative levels are stored as their two's-complement byte, so -1 is 255 and
                    // -4 is 252; the suction getters read back one unsigned byte, so these Value
                    // fields must stay within 0 to 255 to match.
                    Name = "3",
                    Value = 3,
                },
                new ()
                {
                    Name = "2",
                    Value = 2,
                },
                new ()
                {
                    Name = "1",
                    Value = 1,
                },
                new ()
                {
                    Name = "0",
                    Value = 0,
                },
                new ()
                {
                    Name = "-1",
                    Value = 255,
                },
                new ()
                {
                    Name = "-2",
                    Value = 254,
                },
                new ()
                {
                    Name = "-3",
                    Value = 253,
                },
                new ()
                {
                    Name = "-4",
                    Value = 252,
                },
            };

        /// <summary>
        /// Listed in display order, which puts fine art (4) before matte (3), the same order
        /// MediaRecordP75.MediaCategorySortingValueP75 sorts them; that table also knows 255, which
        /// has no entry here.
        /// </summary>
        private readonly IEnumerable<MechaParamSelectionItem<int>> mediaCategories = new[]
        {
            new MechaParamSelectionItem<int>()
            {
                Name = Resources.Str_MediaType_Common_PhotoPaper,
                Value = 1,
            },
            new ()
            {
                Name = Resources.Str_MediaType_Common_ProofingPaper,
                Value = 2,
            },
            new ()
            {
                Name = Resources.Str_MediaType_Common_FineArtPaper,
                Value = 4,
            },
            new ()
            {
                Name = Resources.Str_MediaType_Common_MattePaper,
                Value = 3,
            },
            new ()
            {
                Name = Resources.Str_MediaType_Common_Canvas,
                Value = 5,
            },
            new ()
            {
                Name = Resources.Str_MediaType_Common_PlanePaper,
                Value = 6,
            },
            new ()
            {
                Name = Resources.Str_MediaType_Common_Others,
                Value = 254,
            },
        };

        private readonly IEnumerable<MechaParamSelectionItem<int>> platenGaps = new MechaParamSelectionItem<int>[]
            {
                new ()
                {
                    // Auto maps to 254; the other entries show the gap with one decimal and store
                    // it times ten, so "1.6" is 16.
                    Name = Resources.Str_EditDialog_Value_Auto,
                    Value = 254,
                },
                new ()
                {
                    Name = "1.2",
                    Value = 12,
                },
                new ()
                {
                    Name = "1.6",
                    Value = 16,
                },
                new ()
                {
                    Name = "1.9",
                    Value = 19,
                },
                new ()
                {
                    Name = "2.1",
                    Value = 21,
                },
                new ()
                {
                    Name = "2.4",
                    Value = 24,
                },
            };

        private readonly IEnumerable<MechaParamSelectionItem<int>> marginPerPages = new MechaParamSelectionItem<int>[]
            {
                new ()
                {
                    // Standard maps to 254; the other entries store the displayed number as it is,
                    // so 06 is simply 6.
                    Name = Resources.Str_EditDialog_Value_Standard,
                    Value = 254,
                },
                new ()
                {
                    Name = "6",
                    Value = 06,
                },
                new ()
                {
                    Name = "30",
                    Value = 30,
                },
                new ()
                {
                    Name = "65",
                    Value = 65,
                },
            };

        private readonly IEnumerable<MechaParamSelectionItem<int>> ejectRollers = new MechaParamSelectionItem<int>[]
            {
                new ()
                {
                    Name = Resources.Str_EditDialog_Value_Auto,
                    Value = 254,
                },
                new ()
                {
                    Name = Resources.Str_EditDialog_Value_EjectRollerOn,
                    Value = 1,
                },
                new ()
                {
                    Name = Resources.Str_EditDialog_Value_EjectRollerOff,
                    Value = 0,
                },
            };

        private readonly IEnumerable<MechaParamSelectionItem<uint>> rollMargins = new MechaParamSelectionItem<uint>[]
            {
                new ()
                {
                    Name = "3",
                    Value = 3,
                },
                new ()
                {
                    Name = "15",
                    Value = 15,
                },
                new ()
                {
                    Name = "20",
                    Value = 20,
                },
                new ()
                {
                    Name = "45",
                    Value = 45,
                },
            };

        private readonly IEnumerable<MechaParamSelectionItem<int>> tensions = new MechaParamSelectionItem<int>[]
            {
                new ()
                {
                    // Values run 1 to 7: standard, high, then five extra-high levels whose names
                    // come from one resource string with the level number put in place of the
                    // token.
                    Name = Resources.Str_EditDialog_Value_TensionStandard,
                    Value = 1,
                },
                new ()
                {
                    Name = Resources.Str_EditDialog_Value_TensionHigh,
                    Value = 2,
                },
                new ()
                {
                    Name = Resources.Str_EditDialog_Value_TensionExtraHigh.Replace(PlaceHolderTensionLevel, "1"),
                    Value = 3,
                },
                new ()
                {
                    Name = Resources.Str_EditDialog_Value_TensionExtraHigh.Replace(PlaceHolderTensionLevel, "2"),
                    Value = 4,
                },
                new ()
                {
                    Name = Resources.Str_EditDialog_Value_TensionExtraHigh.Replace(PlaceHolderTensionLevel, "3"),
                    Value = 5,
                },
                new ()
                {
                    Name = Resources.Str_EditDialog_Value_TensionExtraHigh.Replace(PlaceHolderTensionLevel, "4"),
                    Value = 6,
                },
                new ()
                {
                    Name = Resources.Str_EditDialog_Value_TensionExtraHigh.Replace(PlaceHolderTensionLevel, "5"),
                    Value = 7,
                },
            };

        private readonly IEnumerable<MechaParamSelectionItem<bool>> autoCuttings = new MechaParamSelectionItem<bool>[]
            {
                new ()
                {
                    Name = Resources.Str_EditDialog_Value_AutoCuttingOn,
                    Value = true,
                },
                new ()
                {
                    Name = Resources.Str_EditDialog_Value_AutoCuttingOff,
                    Value = false,
                },
            };

        private readonly IEnumerable<MechaParamSelectionItem<int>> rollCoreSizes = new MechaParamSelectionItem<int>[]
            {
                new ()
                {
                    Name = "2",
                    Value = 2,
                },
                new ()
                {
                    Name = "3",
                    Value = 3,
                },
            };

        private IOpenFileService selectProfileService;


        public EditMediaP75ViewModel(
            EmxInfo emxInfo,
            IEnumerable<IccProfileInfo> profileInfo,
            MechaParamInfoBase mechaParam,
            IOpenFileService selectProfileService)
            : base(emxInfo, profileInfo, mechaParam, selectProfileService)
        {
            this.selectProfileService = selectProfileService;
        }

        /// <summary>
        /// Does nothing unless printer is an EmxPrinterP75; in that case HasPSUnit, TargetProfile
        /// and OriginalTargetProfile keep their defaults. Call it before the user edits, because
        /// the snapshot it takes is what IsModifiedProfileInfo compares against.
        /// </summary>
        public async Task InitalizeAsync(IEmxPrinter printer)
        {
            if (printer is EmxPrinterP75 printerP75)
            {
                HasPSUnit = await printerP75.HasPSUnitAsync();
                // With no RGB profile path the target is CMYK without asking the printer;
                // otherwise the printer's numeric type for this media ID becomes ProfileTypes
                // through Enum.ToObject, which also accepts numbers that have no named member.
                TargetProfile = string.IsNullOrEmpty(this.RGBProfilePath)
                    ? ProfileTypes.CMYK
                    : (ProfileTypes)Enum.ToObject(typeof(ProfileTypes), printerP75.GetTargetProfileType(this.EmxInfo.ID));

                // The snapshot is taken after TargetProfile is set, so a freshly opened dialog
                // does not count as modified.
                this.OriginalTargetProfile = this.TargetProfile;
            }
        }

        /// <summary>
        /// Casts the base MechaParam on every access, so anything other than a PrinterMediaInfoP75
        /// there makes every parameter property below throw InvalidCastException.
        /// </summary>
        public PrinterMediaInfoP75 MechaParamP75 => (PrinterMediaInfoP75)MechaParam;

        public PrinterMediaInfoP75 OriginalMechaParamP75 => (PrinterMediaInfoP75)OriginalMechaParam;

        /// <summary>
        /// These read the roll-paper half (byte 1) and the cut-sheet half (byte 0) of the unedited
        /// parameters, laid out the same way as the live suction properties below.
        /// </summary>
        public int OriginalRollPaperPaperSuction =>
            System.BitConverter.GetBytes(this.OriginalMechaParamP75.PaperSuction)[1];
        public int OriginalCutSheetPaperSuction =>
            System.BitConverter.GetBytes(this.OriginalMechaParamP75.PaperSuction)[0];

        public IEnumerable<MechaParamSelectionItem<int>> MediaCategories => this.mediaCategories;
        public IEnumerable<MechaParamSelectionItem<int>> PlatenGaps => this.platenGaps;
        public IEnumerable<MechaParamSelectionItem<int>> PaperSuctions => this.paperSuctions;
        public IEnumerable<MechaParamSelectionItem<int>> MarginPerPages => this.marginPerPages;
        public IEnumerable<MechaParamSelectionItem<int>> EjectRollers => this.ejectRollers;
        public IEnumerable<MechaParamSelectionItem<uint>> RollMarginsFrontEnd => this.rollMargins;
        /// <summary>
        /// Only the first two margins, 3 and 15, are offered for the back end; the front end gets
        /// all four.
        /// </summary>
        public IEnumerable<MechaParamSelectionItem<uint>> RollMarginsBackEnd => this.rollMargins.Take(2);
        public IEnumerable<MechaParamSelectionItem<int>> Tensions => this.tensions;
        public IEnumerable<MechaParamSelectionItem<bool>> AutoCuttings => this.autoCuttings;
        public IEnumerable<MechaParamSelectionItem<int>> RollCoreSizes => this.rollCoreSizes;


        /// <summary>
        /// Each parameter property writes straight into MechaParamP75 without checking the value
        /// against its option list, then raises PropertyChanged with its own name.
        /// </summary>
        public int MediaCategory
        {
            get => this.MechaParamP75.MediaCategory;
            set
            {
                this.MechaParamP75.MediaCategory = value;
                OnPropertyChanged();
            }
        }

        public int PlatenGap
        {
            get => this.MechaParamP75.PlatenGap;
            set
            {
                this.MechaParamP75.PlatenGap = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Bound as text: the setter passes the input and the DryTime key to RoundToWithinRange,
        /// and when that yields null the current value is written back, so the setting stays the
        /// same. The other string properties below follow the same pattern with their own keys.
        /// </summary>
        public string DryTime
        {
            get => this.MechaParamP75.DryTime.ToString();
            set
            {
                this.MechaParamP75.DryTime = Convert.ToInt32(this.RoundToWithinRange(value, nameof(this.MechaParamP75.DryTime)) ?? this.MechaParamP75.DryTime);
                OnPropertyChanged();
            }
        }

        public string DryTimeforPage
        {
            get => this.MechaParamP75.DryTimeforPage.ToString();
            set
            {
                this.MechaParamP75.DryTimeforPage = Convert.ToInt32(this.RoundToWithinRange(value, nameof(this.MechaParamP75.DryTimeforPage)) ?? this.MechaParamP75.DryTimeforPage);
                OnPropertyChanged();
            }
        }

        public int Tension
        {
            get => this.MechaParamP75.Tension;
            set
            {
                this.MechaParamP75.Tension = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Roll-paper suction is byte 1 of the PaperSuction int in BitConverter's machine byte
        /// order; the getter returns 0 to 255, so level -1 reads as 255, matching the Value fields
        /// of PaperSuctions.
        /// </summary>
        public int RollPaperPaperSuction
        {
            get => System.BitConverter.GetBytes(this.MechaParamP75.PaperSuction)[1];
            set
            {
                // Rewrites only byte 1 and rebuilds the int, so the cut-sheet byte and the upper
                // two bytes stay as they were; on a little-endian machine PaperSuction 0x0203 set
                // to 255 becomes 0xFF03.
                byte[] paperSuctions = System.BitConverter.GetBytes(this.MechaParamP75.PaperSuction);
                // The byte cast keeps the low 8 bits, so the list values 252 to 255 go in
                // unchanged.
                paperSuctions[1] = (byte)value;
                this.MechaParamP75.PaperSuction = System.BitConverter.ToInt32(paperSuctions, 0);

                OnPropertyChanged();
            }
        }

        public int CutSheetPaperSuction
        {
            // Cut-sheet suction is byte 0, the lowest byte on a little-endian machine.
            get => System.BitConverter.GetBytes(this.MechaParamP75.PaperSuction)[0];
            set
            {
                // Same read-modify-write as the roll-paper setter, changing only byte 0 and
                // leaving the roll-paper byte intact.
                byte[] paperSuctions = System.BitConverter.GetBytes(this.MechaParamP75.PaperSuction);
                paperSuctions[0] = (byte)value;
                this.MechaParamP75.PaperSuction = System.BitConverter.ToInt32(paperSuctions, 0);

                OnPropertyChanged();
            }
        }

        public int RemoveSkew
        {
            get => this.MechaParamP75.RemoveSkew;
            set
            {
                this.MechaParamP75.RemoveSkew = value;
                OnPropertyChanged();
            }
        }

        public string PaperThickness
        {
            get => this.MechaParamP75.PaperThickness.ToString();
            set
            {
                this.MechaParamP75.PaperThickness = Convert.ToInt32(this.RoundToWithinRange(value, nameof(this.MechaParamP75.PaperThickness)) ?? this.MechaParamP75.PaperThickness);
                OnPropertyChanged();
            }
        }

        public uint RollMarginFrontEnd
        {
            get => this.MechaParamP75.RollMarginFrontEnd;
            set
            {
                this.MechaParamP75.RollMarginFrontEnd = value;
                OnPropertyChanged();
            }
        }
        public uint RollMarginBackEnd
        {
            get => this.MechaParamP75.RollMarginBackEnd;
            set
            {
                this.MechaParamP75.RollMarginBackEnd = value;
                OnPropertyChanged();
            }
        }

        public bool MediaFeedLateralAdjustment
        {
            get => this.MechaParamP75.MediaFeedLateralAdjustment;
            set
            {
                this.MechaParamP75.MediaFeedLateralAdjustment = value;
                OnPropertyChanged();
            }
        }

        public int MarginPerPage
        {
            get => this.MechaParamP75.MarginPerPage;
            set
            {
                this.MechaParamP75.MarginPerPage = value;
                OnPropertyChanged();
            }
        }

        public bool AutoCutting
        {
            get => this.MechaParamP75.AutoCutting;
            set
            {
                this.MechaParamP75.AutoCutting = value;
                OnPropertyChanged();
            }
        }

        public int EjectRoller
        {
            get => this.MechaParamP75.EjectRoller;
            set
            {
                this.MechaParamP75.EjectRoller = value;
                OnPropertyChanged();
            }
        }

        public bool MeasurementPaperWidth
        {
            get => this.MechaParamP75.MeasurementPaperWidth;
            set
            {
                this.MechaParamP75.MeasurementPaperWidth = value;
                OnPropertyChanged();
            }
        }

        public string RollPaperFeedOffset
        {
            get => this.MechaParamP75.RollPaperFeedOffset.ToString();
            set
            {
                this.MechaParamP75.RollPaperFeedOffset = Convert.ToInt32(this.RoundToWithinRange(value, nameof(this.MechaParamP75.RollPaperFeedOffset)) ?? this.MechaParamP75.RollPaperFeedOffset);
                OnPropertyChanged();
            }
        }

        public string CutSheetFeedOffset
        {
            get => this.MechaParamP75.CutSheetFeedOffset.ToString();
            set
            {
                this.MechaParamP75.CutSheetFeedOffset = Convert.ToInt32(this.RoundToWithinRange(value, nameof(this.MechaParamP75.CutSheetFeedOffset)) ?? this.MechaParamP75.CutSheetFeedOffset);
                OnPropertyChanged();
            }
        }

        public int RollCoreSize
        {
            get => this.MechaParamP75.RollCoreSize;
            set
            {
                this.MechaParamP75.RollCoreSize = value;
                OnPropertyChanged();
            }
        }

        public string MultiDutyFactor
        {
            get => this.MechaParamP75.MultiDutyFactor.ToString();
            set
            {
                this.MechaParamP75.MultiDutyFactor = Convert.ToInt32(this.RoundToWithinRange(value, nameof(this.MechaParamP75.MultiDutyFactor)) ?? this.MechaParamP75.MultiDutyFactor);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gives one "Name = value" line per public property of the runtime parameter object,
        /// inherited ones included, sorted by name and joined with \n; a null value prints as
        /// nothing after the equals sign, and the text is rebuilt on each read.
        /// </summary>
        public string RawMechaParams
        {
            get
            {
                var prop = this.MechaParamP75;

                var sortedProps = prop.GetType()
                    .GetProperties()
                    .AsEnumerable()
                    .OrderBy(o => o.Name);

                var modifiedProps = sortedProps
                    .Select(o => string.Format("{0} = {1}", o.Name, o.GetValue(prop)));

                return string.Join("\n", modifiedProps);
            }
        }
        /// <summary>
        /// In this class it is set only by InitalizeAsync, and setting it raises no change
        /// notification.
        /// </summary>
        public bool HasPSUnit { get; set; }

        public ProfileTypes TargetProfile
        {
            get => this._targetProfile;
            set
            {
                this._targetProfile = value;
                OnPropertyChanged();
            }
        }

        public ProfileTypes OriginalTargetProfile { get; set; }

        /// <summary>
        /// Never null here; it returns the current TargetProfile.
        /// </summary>
        public override ProfileTypes? GetTargetProfileType()
        {
            return this.TargetProfile;
        }

        /// <summary>
        /// Also reports a change when the target profile differs from the snapshot InitalizeAsync
        /// took.
        /// </summary>
        public override bool IsModifiedProfileInfo
        {
            get
            {
                return base.IsModifiedProfileInfo || !this.TargetProfile.Equals(this.OriginalTargetProfile);
            }
        }

        /// <summary>
        /// A new dictionary is built on every read; its keys are the PrinterMediaInfoP75 property
        /// names that the string setters pass to RoundToWithinRange, taken through nameof so a
        /// rename keeps them in step.
        /// </summary>
        protected override Dictionary<string, ValidationRange> ValidationRange => new()
        {
            { nameof(this.MechaParamP75.DryTime), new ValidationRange(){ Min = 0, Max = 100 } },
            { nameof(this.MechaParamP75.DryTimeforPage), new ValidationRange(){ Min = 0, Max = 3600 } },
            { nameof(this.MechaParamP75.PaperThickness), new ValidationRange(){ Min = 1, Max = 150 } },
            { nameof(this.MechaParamP75.RollPaperFeedOffset), new ValidationRange(){ Min = -100, Max = 153 } },
            { nameof(this.MechaParamP75.CutSheetFeedOffset), new ValidationRange(){ Min = -100, Max = 153 } },
            { nameof(this.MechaParamP75.MultiDutyFactor), new ValidationRange(){ Min = -50, Max = 50 } },
        };

        /// <summary>
        /// The base notification runs first; a change to CMYK2RGBProfileName then resets
        /// TargetProfile to CMYK, whose own setter calls back here under a different name, so the
        /// chain stops after one step.
        /// </summary>
        protected override void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(this.CMYK2RGBProfileName))
            {
                TargetProfile = ProfileTypes.CMYK;
            }
        }

        /// <summary>
        /// Returns false and leaves the profile list as it is when the base OnOK rejects.
        /// </summary>
        public override bool OnOK()
        {
            if (!base.OnOK())
            {
                return false;
            }

            // Copies the current path into every entry of EditProfileInfoList only when that path
            // equals its original, the profile info counts as modified and the target is CMYK;
            // CMYK2RGBProfilePath must not be null, as Equals is called on it.
            if (this.CMYK2RGBProfilePath.Equals(this.OriginalCMYK2RGBProfilePath) &&
                this.IsModifiedProfileInfo && GetTargetProfileType() == ProfileTypes.CMYK)
            {
                this.EditProfileInfoList.ForEach(o => o.CMYK2RGBPforile.Path = this.CMYK2RGBProfilePath);
            }

            return true;
        }

        /// <summary>
        /// Backing field for TargetProfile; it holds default(ProfileTypes) until InitalizeAsync or
        /// the setter assigns it.
        /// </summary>
        private ProfileTypes _targetProfile;
    }
}
