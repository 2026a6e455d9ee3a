/*
 * Keeps an editable working copy of a media's EMX info and mechanical parameters beside the
 * original instances, so IsModified can compare the two. The constructor groups the printer's RGB,
 * CMYK and Transfer colour profiles by PMI into EditProfileInfo rows. It fills any missing entry
 * with an empty-path placeholder and picks the starting path for each profile kind. Validation
 * runs through DataAnnotations custom validators, with per-member numeric ranges supplied by
 * subclasses through the ValidationRange dictionary. CreateAsync is the entry point: it loads data
 * from the printer, picks a model-specific subclass from the runtime type of the mechanical
 * parameters and awaits its initialisation. SelectIccProfileCommand lets the user choose a file,
 * checks it, and applies its path to every row.
 */
using MediaAssistant.Core.Entities;
using MediaAssistant.Core.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using MediaAssistant.Printers.Common;
using MediaAssistant.Printers.P53;
using MediaAssistant.Printers.P110;
using MediaAssistant.Printers.P205;
using MediaAssistant.Printers.P73;
using MediaAssistant.Printers.P75;
using MediaAssistant.Printers.P85;
using MediaAssistant.Printers.P900;
using MediaAssistant.Printers.SDK;

namespace MediaAssistant.Printers
{
    /// <summary>
    /// Min and Max must be of one comparable type, because ValueType is taken from Min and callers
    /// convert values to that type before calling IsValid.
    /// </summary>
    public class ValidationRange
    {
        public IComparable Min { get; set; }
        public IComparable Max { get; set; }
        public Type ValueType { get { return Min.GetType(); } }
        public bool IsValid(IComparable val)
        {
            // Both ends are inclusive: with Min 1 and Max 10, the values 1 and 10 pass, while 0
            // and 11 fail.
            return (val.CompareTo(Min) >= 0 && val.CompareTo(Max) <= 0);
        }
    }

    /// <summary>
    /// One row per PMI; the constructor always sets all three profiles, using empty-path
    /// placeholders where the printer reported none.
    /// </summary>
    public class EditProfileInfo
    {
        public UInt32 PMI { get; set; }
        public IccProfileInfo RGBPforile { get; set; }
        public IccProfileInfo CMYKPforile { get; set; }
        public IccProfileInfo CMYK2RGBPforile { get; set; }
    }

    public abstract class EditMediaViewModelBase : ValidatableBase
    {
        /// <summary>
        /// Keys are property names as given by ValidationContext.MemberName or CallerMemberName; a
        /// member missing from the map always fails ValidateNumberRange and makes
        /// RoundToWithinRange return null.
        /// </summary>
        protected abstract Dictionary<string, ValidationRange> ValidationRange { get; }

        [CustomValidation(typeof(EditMediaViewModelBase), "ValidateMediaName")]
        public string MediaName
        {
            get
            {
                // Reads and writes go to the working copy, never to OriginalMechaParam.
                return MechaParam.MediaName;
            }
            set
            {
                // Skipping equal values avoids redundant change notifications and revalidation.
                if (MechaParam.MediaName != value)
                {
                    MechaParam.MediaName = value;
                    OnPropertyChanged("MediaName");
                    // The value is stored before it is validated, so an invalid name still reaches
                    // MechaParam and is only flagged as an error.
                    ValidateProperty(value, "MediaName");
                }
            }
        }

        public EmxInfo EmxInfo { get; private set; }
        /// <summary>
        /// Lists every RGB entry, then every CMYK entry, then every Transfer entry. With rows for
        /// PMI 1 and 2 the order is RGB1, RGB2, CMYK1, CMYK2, Transfer1, Transfer2. It is rebuilt
        /// on each read, so it reflects paths set by SelectIccProfile.
        /// </summary>
        public IEnumerable<IccProfileInfo> ProfileInfo { get
            {
                return (from o in this.EditProfileInfoList
                    select o.RGBPforile)
                    .Concat(from o in this.EditProfileInfoList
                        select o.CMYKPforile)
                    .Concat(from o in this.EditProfileInfoList
                        select o.CMYK2RGBPforile);
            } }
        public string RGBProfilePath { get; private set; }
        public string CMYKProfilePath { get; private set; }
        public string CMYK2RGBProfilePath { get; protected set; }
        public MechaParamInfoBase MechaParam { get; private set; }

        /// <summary>
        /// The originals are set only in the constructor, to the instances passed in; the editable
        /// properties are set from their Clone() results.
        /// </summary>
        public EmxInfo OriginalEmxInfo { get; }
        public string OriginalRGBProfilePath { get; private set; }
        public string OriginalCMYKProfilePath { get; private set; }
        public string OriginalCMYK2RGBProfilePath { get; private set; }
        public MechaParamInfoBase OriginalMechaParam { get; }

        public bool IsModified
        {
            get
            {
                // Uses the Equals of EmxInfo and MechaParamInfoBase to compare working copies with
                // originals, plus the profile-path check.
                return !EmxInfo.Equals(OriginalEmxInfo) || IsModifiedProfileInfo || !MechaParam.Equals(OriginalMechaParam);
            }
        }

        public virtual bool IsModifiedProfileInfo
        {
            get
            {
                // Each current path is compared with the path recorded at the end of the
                // constructor.
                return !RGBProfilePath.Equals(OriginalRGBProfilePath)
                       || !CMYKProfilePath.Equals(OriginalCMYKProfilePath)
                       || !CMYK2RGBProfilePath.Equals(this.OriginalCMYK2RGBProfilePath);
            }
        }

        /// <summary>
        /// The base returns null; subclasses may override to name a profile type.
        /// </summary>
        public virtual ProfileTypes? GetTargetProfileType()
        {
            return null;
        }

        protected EditMediaViewModelBase(EmxInfo emxInfo, IEnumerable<IccProfileInfo> profileInfo, MechaParamInfoBase mechaParam, IOpenFileService selectProfileService)
        {
            this.selectProfileService = selectProfileService;
            // Originals are stored before cloning, so the later comparisons have the untouched
            // values to compare against.
            OriginalEmxInfo = emxInfo;
            OriginalMechaParam = mechaParam;
            EmxInfo = emxInfo.Clone() as EmxInfo;
            MechaParam = mechaParam.Clone() as MechaParamInfoBase;
            EditProfileInfoList = new List<EditProfileInfo>();
            // Only RGB, CMYK and Transfer entries are kept, and grouping by PMI gives exactly one
            // row per distinct PMI.
            foreach (var info in from o in profileInfo
                where o.Type == ProfileTypes.RGB || o.Type == ProfileTypes.CMYK || o.Type == ProfileTypes.Transfer
                group o by o.PMI)
            {
                // If a PMI has several entries of one type, only the first is used.
                var iccProfileInfo3 = info.FirstOrDefault(o => o.Type == ProfileTypes.RGB);
                var iccProfileInfo2 = info.FirstOrDefault(o => o.Type == ProfileTypes.CMYK);
                var iccProfileInfo4 = info.FirstOrDefault(o => o.Type == ProfileTypes.Transfer);
                // A missing profile gets an empty path and borrows its sibling's mode name. For
                // example, PMI 3 with only a CMYK entry in mode "X" gets an RGB placeholder with
                // path "" and mode "X".
                if (iccProfileInfo3 == null)
                {
                    iccProfileInfo3 = new IccProfileInfo(info.Key, ProfileTypes.RGB, "",
                        iccProfileInfo2?.ModeName ?? "");
                }
                if (iccProfileInfo2 == null)
                {
                    iccProfileInfo2 = new IccProfileInfo(info.Key, ProfileTypes.CMYK, "",
                        iccProfileInfo3?.ModeName ?? "");
                }
                // By this point RGB and CMYK are both non-null, so the Transfer placeholder takes
                // the RGB mode name, falling back to CMYK only when that is null.
                if (iccProfileInfo4 == null)
                {
                    var pMI = info.Key;
                    var type = ProfileTypes.Transfer;
                    var path = "";
                    var modeName = iccProfileInfo3?.ModeName;
                    if (modeName == null)
                    {
                        modeName = iccProfileInfo2?.ModeName ?? "";
                    }
                    iccProfileInfo4 = new IccProfileInfo(pMI, type, path, modeName);
                }
                this.EditProfileInfoList.Add(new EditProfileInfo
                {
                    PMI = info.Key,
                    RGBPforile = iccProfileInfo3,
                    CMYKPforile = iccProfileInfo2,
                    CMYK2RGBPforile = iccProfileInfo4
                });
            }
            // Default row: the row whose PMI equals a positive RecommendPmi, else the first row
            // with a non-empty RGB path, else the first row. With no rows at all, First() throws
            // InvalidOperationException.
            var editProfileInfo = EditProfileInfoList.FirstOrDefault(o => EmxInfo.RecommendPmi > 0 && o.PMI == EmxInfo.RecommendPmi) ??
                                     EditProfileInfoList.FirstOrDefault(o => !string.IsNullOrEmpty(o.RGBPforile.Path)) ?? EditProfileInfoList.First();
            RGBProfilePath = editProfileInfo.RGBPforile.Path;
            CMYKProfilePath = editProfileInfo.CMYKPforile.Path;
            // Recording originals right after the default choice means IsModifiedProfileInfo
            // measures changes against this starting selection.
            OriginalRGBProfilePath = RGBProfilePath?.Clone() as string;
            OriginalCMYKProfilePath = CMYKProfilePath?.Clone() as string;
            // The Transfer default ignores the row chosen above. It tries the recommended row,
            // then the first row with a non-empty Transfer path, then the RGB path if non-empty,
            // else the CMYK path. Example: no recommended PMI, no Transfer files, RGB "" and CMYK
            // "a.icc" gives "a.icc".
            CMYK2RGBProfilePath = EditProfileInfoList.FirstOrDefault(o => EmxInfo.RecommendPmi > 0 && o.PMI == EmxInfo.RecommendPmi)?.CMYK2RGBPforile.Path;
            if (string.IsNullOrEmpty(CMYK2RGBProfilePath))
            {
                var str2 = EditProfileInfoList.FirstOrDefault(o => !string.IsNullOrEmpty(o.CMYK2RGBPforile.Path))
                               ?.CMYK2RGBPforile.Path;
                if (str2 == null)
                {
                    str2 = !string.IsNullOrEmpty(RGBProfilePath) ? RGBProfilePath : CMYKProfilePath;
                }
                CMYK2RGBProfilePath = str2;
            }
            // The original is taken after the fallback, so a fallback path does not count as a
            // modification.
            OriginalCMYK2RGBProfilePath = CMYK2RGBProfilePath?.Clone() as string;
        }

        /// <summary>
        /// File-selection service used only by SelectIccProfile.
        /// </summary>
        private IOpenFileService selectProfileService;
        /// <summary>
        /// ProfileInfo is built from these rows, so changes here show up there.
        /// </summary>
        public List<EditProfileInfo> EditProfileInfoList;

        public string RGBProfileName
        {
            get
            {
                // GetFileName returns null for a null path and an empty string for an empty path.
                return System.IO.Path.GetFileName(RGBProfilePath);
            }
        }

        public string CMYKProfileName
        {
            get
            {
                return System.IO.Path.GetFileName(CMYKProfilePath);
            }
        }

        public string CMYK2RGBProfileName
        {
            get { return System.IO.Path.GetFileName(CMYK2RGBProfilePath); }
        }

        /// <summary>
        /// Rejects names that are whitespace only, including the empty string, and names over 60
        /// UTF-8 bytes. The limit counts bytes, not characters, so 20 three-byte characters (60
        /// bytes) pass and 21 fail. Failures carry a null message.
        /// </summary>
        public static ValidationResult ValidateMediaName(string value, ValidationContext context)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return new ValidationResult(null);
            }
            if (System.Text.Encoding.UTF8.GetBytes(value).Length > 60)
            {
                return new ValidationResult(null);
            }
            return ValidationResult.Success;
        }

        /// <summary>
        /// Looks up the range for the member being validated, converts the text to the range's
        /// type, and checks it inclusively. Any other outcome (an unknown member, a non-view-model
        /// instance, or text that fails to convert) ends in a failure. Example with an Int32 range
        /// of 0..100: "50" succeeds, "150" fails, and "abc" throws FormatException, which is caught
        /// and reported as invalid.
        /// </summary>
        public static ValidationResult ValidateNumberRange(string value, ValidationContext context)
        {
            try
            {
                var vm = context.ObjectInstance as EditMediaViewModelBase;
                if (vm != null && vm.ValidationRange.ContainsKey(context.MemberName))
                {
                    var range = vm.ValidationRange[context.MemberName];
                    var val = Convert.ChangeType(value, range.ValueType) as IComparable;
                    return range.IsValid(val)
                        ? ValidationResult.Success
                        : new ValidationResult(null);
                }
            }
            catch (Exception)
            {
            }
            return new ValidationResult(null);
        }

        /// <summary>
        /// Clamps a value into the range of the calling property, named automatically through
        /// CallerMemberName. With an Int32 range of 1..10, 15 returns 10, 0 returns 1 and 5 returns
        /// 5. It returns null when the member has no range or conversion throws.
        /// </summary>
        protected object RoundToWithinRange(object value, [System.Runtime.CompilerServices.CallerMemberName] string memberName = "")
        {
            try
            {
                if (ValidationRange.ContainsKey(memberName))
                {
                    var range = ValidationRange[memberName];
                    var val = Convert.ChangeType(value, range.ValueType) as IComparable;
                    if (range != null)
                    {
                        //Min < Val < Maxの場合
                        //1. Val < Minの場合は、Minを返す
                        //2. Max < Valの場合は、Maxを返す
                        if (val.CompareTo(range.Min) < 0)
                        {
                            //元の値がMinより小さい場合はMinを返す
                            return range.Min;
                        }
                        else if (val.CompareTo(range.Max) > 0)
                        {
                            //元の値がMaxより大きい場合はMaxを返す
                            return range.Max;
                        }
                    }
                    // An in-range value is returned as passed, not as the converted val, so the
                    // caller gets back its own type.
                    return value;
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Reads the mechanical parameters without the cache, plus EMX and profile info. It returns
        /// null if any read fails or the model is not supported. Each view model is awaited through
        /// InitalizeAsync before it is returned, so callers receive it initialised.
        /// </summary>
        public static async System.Threading.Tasks.Task<EditMediaViewModelBase> CreateAsync(IEmxPrinter printer, UInt32 emxId, IOpenFileService selectProfileService)
        {
            var result = await printer.GetMechaParamInfoWithoutCacheAsync(emxId);
            var emxInfo = printer.GetEmxInfo(emxId);
            var profileInfo = printer.GetProfileInfo(emxId);
            if (result.Error != EmxPrinterError.Succeeded || emxInfo == null || profileInfo == null)
            {
                return null;
            }
            var mechaParam = result.Value;
            // The runtime type of the mechanical parameters picks the model-specific view model;
            // any type not listed falls through to null.
            switch (mechaParam)
            {
                case PrinterMediaInfoP75 media:
                    var vmP75 = new EditMediaP75ViewModel(emxInfo, profileInfo, mechaParam, selectProfileService);
                    await vmP75.InitalizeAsync(printer);
                    return vmP75;
                case MediaAssistant.Printers.P900.PrinterMediaInfoP900 mediaP900:
                    var vmP900 = new EditMediaP900ViewModel(emxInfo, profileInfo, mechaParam, selectProfileService);
                    await vmP900.InitalizeAsync(printer);
                    return vmP900;
                case MediaAssistant.Printers.P85.PrinterMediaInfoP85 mediaP85:
                    var vmP85 = new EditMediaP85ViewModel(emxInfo, profileInfo, mechaParam, selectProfileService);
                    await vmP85.InitalizeAsync(printer);
                    return vmP85;
                case MediaAssistant.Printers.P110.PrinterMediaInfoP110 mediaP110:
                    var vmP110 = new EditMediaP110ViewModel(emxInfo, profileInfo, mechaParam, selectProfileService);
                    await vmP110.InitalizeAsync(printer);
                    return vmP110;
                case MediaAssistant.Printers.P53.PrinterMediaInfoP53 mediaP53:
                    var vmP53 = new EditMediaP53ViewModel(emxInfo, profileInfo, mechaParam, selectProfileService);
                    await vmP53.InitalizeAsync(printer);
                    return vmP53;
                case MediaAssistant.Printers.P205.PrinterMediaInfoP205 mediaP205:
                    var vmP205 = new EditMediaP205ViewModel(emxInfo, profileInfo,  mechaParam, selectProfileService);
                    await vmP205.InitalizeAsync(printer);
                    return vmP205;
                case MediaAssistant.Printers.P73.PrinterMediaInfoP73 mediaP73:
                    var vmP73 = new EditMediaP73ViewModel(emxInfo, profileInfo, mechaParam, selectProfileService);
                    await vmP73.InitalizeAsync(printer);
                    return vmP73;
            }
            return null;
        }

        /// <summary>
        /// Extensions are compared case-sensitively against what GetExtension returns, so ".ICC" is
        /// not accepted.
        /// </summary>
        private static readonly string[] SupportExts = { ".icc", ".icm" };
        private RelayCommand<ProfileTypes> selectIccProfileCommand;
        /// <summary>
        /// The command is created on first access and reused afterwards.
        /// </summary>
        public RelayCommand<ProfileTypes> SelectIccProfileCommand { get { return selectIccProfileCommand ?? (selectIccProfileCommand = new RelayCommand<ProfileTypes>(SelectIccProfile, null)); } }

        private void SelectIccProfile(ProfileTypes type)
        {
            // The series is read before the dialog and used only for the distributable-profile
            // check.
            var series = MediaAssistant.Printers.SDK.EmxSdk.GetEMXType(EmxInfo.Series, EmxInfo.ID);
            var path = selectProfileService.SelectFile();
            if (path != null)
            {
                // A file passes only when its extension is listed and its file name's UTF-8 byte
                // count equals its character count, which holds only for all-ASCII names.
                // "paper.icc" passes, while "紙.icc" is 7 bytes for 5 characters and fails. Only
                // the file name is checked, not the folder.
                Func<bool> CheckPath = () =>
                {
                    string ext = System.IO.Path.GetExtension(path);
                    var info = new System.Globalization.StringInfo(path);
                    return SupportExts.All(o => o != ext) == false &&  //指定以外の拡張子を除外
                    System.Text.Encoding.UTF8.GetByteCount(System.IO.Path.GetFileName(path)) == System.IO.Path.GetFileName(path).Length; //ファイル名のみASCIIコードのもの
                };

                if (CheckPath() == false)
                {
                    System.Windows.MessageBox.Show(MediaAssistant.Printers.Properties.Resources.Str_Message_Common_ErrorFileImport, MediaAssistant.Printers.Properties.Resources.Str_Common_App_Name);
                    return;
                }

                // Series other than EMY also require EmxSdk.ChkDistributableICC to accept the
                // file.
                if (series != MediaAssistant.Printers.SDK.EMX_TYPE.EMY && !EmxSdk.ChkDistributableICC(path))
                {
                    System.Windows.MessageBox.Show(MediaAssistant.Printers.Properties.Resources.Str_Message_Common_ErrorCanNotSelectedICCProfile, MediaAssistant.Printers.Properties.Resources.Str_Common_App_Name);
                    path = null;
                    return;
                }
                // The chosen file replaces that profile kind's path in every PMI row, not only the
                // default row, so all modes then share one file. Both the name and path
                // notifications are raised so bound views refresh.
                switch (type)
                {
                    case ProfileTypes.RGB:
                        RGBProfilePath = path;
                        this.EditProfileInfoList.ForEach(o =>
                                            {
                                                o.RGBPforile.Path = path;
                                            }
                                            );
                        OnPropertyChanged("RGBProfileName");
                        OnPropertyChanged("RGBProfilePath");
                        break;
                    case ProfileTypes.CMYK:
                        CMYKProfilePath = path;
                        this.EditProfileInfoList.ForEach(o =>
                                             {
                                                 o.CMYKPforile.Path = path;
                                             }
                                             );
                        OnPropertyChanged("CMYKProfileName");
                        OnPropertyChanged("CMYKProfilePath");
                        break;
                    case ProfileTypes.Transfer:
                        CMYK2RGBProfilePath = path;
                        this.EditProfileInfoList.ForEach(o =>
                          {
                              o.CMYK2RGBPforile.Path = path;
                          }
                          );
                        OnPropertyChanged("CMYK2RGBProfileName");
                        OnPropertyChanged("CMYK2RGBProfilePath");
                        break;
                }
            }
        }

        /// <summary>
        /// The base always accepts; subclasses override to apply or refuse the edit.
        /// </summary>
        public virtual bool OnOK()
        {
            return true;
        }
    }

}
