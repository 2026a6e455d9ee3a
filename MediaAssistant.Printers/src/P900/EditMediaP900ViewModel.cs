/*
 * Backs a media-editing screen for the P900. It exposes the base class's mechanical parameters as
 * a PrinterMediaInfoP900 and turns each of its fields into a bindable property. Pick-list
 * properties (media category, platen gap) write the chosen code straight into the model. Numeric
 * fields are bound as strings and pass through RoundToWithinRange, using the limits in
 * ValidationRange, before they are stored. Every setter raises OnPropertyChanged after writing,
 * and RawMechaParams renders the whole model as name/value text.
 */
using MediaAssistant.Core.Entities;
using MediaAssistant.Core.Services;
using MediaAssistant.Printers.Properties;
using MediaAssistant.Printers.SDK;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MediaAssistant.Printers.P900 {
    public class EditMediaP900ViewModel : EditMediaViewModelBase {
        /// <summary>
        /// Direct cast of the base MechaParam; if it holds any other MechaParamInfoBase subtype,
        /// every P900 property below throws InvalidCastException.
        /// </summary>
        public PrinterMediaInfoP900 MechaParamP900 {
            get {
                return (PrinterMediaInfoP900)MechaParam;
            }
        }

        public PrinterMediaInfoP900 OriginalMechaParamP900 {
            get {
                return (PrinterMediaInfoP900)OriginalMechaParam;
            }
        }

        /// <summary>
        /// Pick list for MediaCategory in display order, not numeric order. Each Value is a
        /// category code also keyed in MediaRecordP900.MediaTypesP900, which additionally lists
        /// codes 8 and 255 that are not offered here.
        /// </summary>
        private readonly IEnumerable<MechaParamSelectionItem<int>> mediaCategories =
           new MechaParamSelectionItem<int>[]
           {
                new MechaParamSelectionItem<int>
                {
                    Name = Resources.Str_MediaType_Common_PhotoPaper,
                    Value = 1,
                },

                new MechaParamSelectionItem<int>
                {
                    Name = Resources.Str_MediaType_Common_FineArtPaper,
                    Value = 4,
                },

                new MechaParamSelectionItem<int>
                {
                    Name = Resources.Str_MediaType_Common_MattePaper,
                    Value = 3,
                },

                new MechaParamSelectionItem<int>
                {
                    Name = Resources.Str_MediaType_Common_Canvas,
                    Value = 5,
                },

                new MechaParamSelectionItem<int>
                {
                    Name = Resources.Str_MediaType_Common_PlanePaper,
                    Value = 6,
                },

                new MechaParamSelectionItem<int>
                {
                    Name = Resources.Str_MediaType_Common_ProofingPaper,
                    Value = 2,
                },

                new MechaParamSelectionItem<int>
                {
                    Name = Resources.Str_MediaType_Common_Others,
                    Value = 254,
                },

                new MechaParamSelectionItem<int>
                {
                    Name = Resources.Str_MediaType_Common_PostCard,
                    Value = 7,
                },
           };

        public IEnumerable<MechaParamSelectionItem<int>> MediaCategories {
            get {
                return mediaCategories;
            }
        }

        /// <summary>
        /// Pick list for PlatenGap; the stored code is ten times the shown figure, e.g. Value 21 is
        /// displayed as "2.1".
        /// </summary>
        private readonly IEnumerable<MechaParamSelectionItem<int>> platenGaps =
            new MechaParamSelectionItem<int>[]
            {
                new MechaParamSelectionItem<int>
                {
                    Name = "0.9",
                    Value = 9,
                },

                new MechaParamSelectionItem<int>
                {
                    Name = "1.2",
                    Value = 12,
                },

                new MechaParamSelectionItem<int>
                {
                    Name = "1.5",
                    Value = 15,
                },

                new MechaParamSelectionItem<int>
                {
                    Name = "2.1",
                    Value = 21,
                },

                new MechaParamSelectionItem<int>
                {
                    Name = "3.5",
                    Value = 35,
                },

                new MechaParamSelectionItem<int>
                {
                    Name = "4.5",
                    Value = 45,
                },
            };

        public IEnumerable<MechaParamSelectionItem<int>> PlatenGaps {
            get {
                return platenGaps;
            }
        }

        /// <summary>
        /// No range check here: any int is stored as given, while the pick list supplies only the
        /// codes in MediaCategories.
        /// </summary>
        public int MediaCategory {
            get {
                return MechaParamP900.MediaCategory;
            }
            set {
                MechaParamP900.MediaCategory = value;
                OnPropertyChanged(nameof(MediaCategory));
            }
        }

        public int PlatenGap {
            get {
                return MechaParamP900.PlatenGap;
            }
            set {
                MechaParamP900.PlatenGap = value;
                OnPropertyChanged(nameof(PlatenGap));
            }
        }

        /// <summary>
        /// Bound as text. The nameof key shared with ValidationRange selects the limits that
        /// RoundToWithinRange uses. A null result keeps the stored value, and the notification is
        /// still raised, so bindings re-read the unchanged number.
        /// </summary>
        public string DryTime {
            get {
                return MechaParamP900.DryTime.ToString();
            }
            set {
                MechaParamP900.DryTime = Convert.ToInt32(RoundToWithinRange(value, nameof(DryTime)) ?? MechaParamP900.DryTime);
                OnPropertyChanged(nameof(DryTime));
            }
        }

        /// <summary>
        /// Same text-to-int path as DryTime, using the PaperThickness entry (10 to 150).
        /// </summary>
        public string PaperThickness {
            get {
                return MechaParamP900.PaperThickness.ToString();
            }
            set {
                MechaParamP900.PaperThickness = Convert.ToInt32(RoundToWithinRange(value, nameof(PaperThickness)) ?? MechaParamP900.PaperThickness);
                OnPropertyChanged(nameof(PaperThickness));
            }
        }

        public bool MeasurementPaperWidth {
            get {
                return MechaParamP900.MeasurementPaperWidth;
            }
            set {
                MechaParamP900.MeasurementPaperWidth = value;
                OnPropertyChanged(nameof(MeasurementPaperWidth));
            }
        }

        /// <summary>
        /// Signed offset; its ValidationRange entry spans -70 to 70, so negative input is within
        /// range.
        /// </summary>
        public string RollPaperFeedOffset {
            get {
                return MechaParamP900.RollPaperFeedOffset.ToString();
            }
            set {
                MechaParamP900.RollPaperFeedOffset = Convert.ToInt32(RoundToWithinRange(value, nameof(RollPaperFeedOffset)) ?? MechaParamP900.RollPaperFeedOffset);
                OnPropertyChanged(nameof(RollPaperFeedOffset));
            }
        }

        public string CutSheetFeedOffset {
            get {
                return MechaParamP900.CutSheetFeedOffset.ToString();
            }
            set {
                MechaParamP900.CutSheetFeedOffset = Convert.ToInt32(RoundToWithinRange(value, nameof(CutSheetFeedOffset)) ?? MechaParamP900.CutSheetFeedOffset);
                OnPropertyChanged(nameof(CutSheetFeedOffset));
            }
        }

        /// <summary>
        /// Builds a new dictionary on every read. Keys are nameof the string-backed properties, so
        /// a rename keeps the lookup in step; a property with no entry here has nothing for
        /// RoundToWithinRange to find.
        /// </summary>
        protected override Dictionary<string, ValidationRange> ValidationRange {
            get {
                return new Dictionary<string, ValidationRange> {
                     { nameof(DryTime), new ValidationRange { Min = 0, Max = 100 } },
                     { nameof(PaperThickness), new ValidationRange { Min = 10, Max = 150 } },
                     { nameof(RollPaperFeedOffset), new ValidationRange { Min = -70, Max = 70 } },
                     { nameof(CutSheetFeedOffset), new ValidationRange { Min = -70, Max = 70 } },
                };
            }
        }

        public EditMediaP900ViewModel(EmxInfo emxInfo, IEnumerable<IccProfileInfo> profileInfo, MechaParamInfoBase mechaParam, IOpenFileService selectProfileService) : base(emxInfo, profileInfo, mechaParam, selectProfileService) {

        }

        public async Task InitalizeAsync(IEmxPrinter printer) {

        }

        /// <summary>
        /// Reflects over the runtime type's public properties, inherited ones included, sorts them
        /// by name and joins "Name = value" lines with \n. A null value prints as empty text after
        /// the equals sign.
        /// </summary>
        public string RawMechaParams {
            get {
                var p = MechaParamP900;

                var displayParams = from o in p.GetType().GetProperties().AsEnumerable()
                                    orderby o.Name
                                    select $"{o.Name} = {o.GetValue(p)}";

                return string.Join("\n", displayParams);
            }
        }

        public bool HasPSUnit {
            get; set;
        }

        static readonly string[] SupportExts = new string[] {
            ".icc",
            ".icm"
        };
    }
}
