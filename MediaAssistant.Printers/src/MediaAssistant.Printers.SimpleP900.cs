/*
 * Provides the shared editing model behind the per-printer media editors. CreateAsync reads a
 * media entry's mechanical parameters, EMX info and ICC profiles from a printer, then builds the
 * view model that matches the parameter type. The constructor keeps the passed objects as
 * originals and works on clones. It folds the profiles into one RGB/CMYK/CMYK2RGB triple per PMI
 * and chooses the starting profile paths. Property setters and the ICC selection command change
 * the working copies, and IsModified compares them with the originals. Numeric checks use a
 * name-keyed ValidationRange table that derived classes supply; both ValidateNumberRange and
 * RoundToWithinRange read it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MediaAssistant.Printers {
    
    
    /// <summary>
    /// MechaParamSelectionItem
    /// </summary>
    public class MechaParamSelectionItem<T> {
        
        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Value
        /// </summary>
        public T Value { get; set; }
    }
    
    /// <summary>
    /// ValidationRange
    /// </summary>
    public class ValidationRange {
        
        /// <summary>
        /// Min
        /// </summary>
        public System.IComparable Min { get; set; }

        /// <summary>
        /// Max
        /// </summary>
        public System.IComparable Max { get; set; }

        /// <summary>
        /// ValueType
        /// </summary>
        public System.Type ValueType {
            // The range's type is taken from Min alone, so callers convert input to Min's runtime
            // type. Max must hold the same type, because the boxed CompareTo of a primitive throws
            // when given a different type.
            get { return Min.GetType(); }
        }

        /// <summary>
        /// IsValid
        /// </summary>
        public bool IsValid(System.IComparable val) {
            // Both bounds are inclusive: with Min 0 and Max 100, the values 0 and 100 pass while
            // 101 fails.
            return (val.CompareTo(Min) >= 0 && val.CompareTo(Max) <= 0);
        }
    }
    
    /// <summary>
    /// EditProfileInfo
    /// </summary>
    public class EditProfileInfo
    {
    
        /// <summary>
        /// PMI
        /// </summary>
        public uint PMI { get; set; }
        
        /// <summary>
        /// RGBPforile
        /// </summary>
        public MediaAssistant.Core.Entities.IccProfileInfo RGBPforile { get; set; }
        
        /// <summary>
        /// CMYKPforile
        /// </summary>
        public MediaAssistant.Core.Entities.IccProfileInfo CMYKPforile { get; set; }
        
        /// <summary>
        /// CMYK2RGBPforile
        /// </summary>
        public MediaAssistant.Core.Entities.IccProfileInfo CMYK2RGBPforile { get; set; }
    }
    
    /// <summary>
    /// EditMediaViewModelBase
    /// </summary>
    public abstract class EditMediaViewModelBase : MediaAssistant.Printers.Common.ValidatableBase {
        
        /// <summary>
        /// selectProfileService
        /// </summary>
        private MediaAssistant.Core.Services.IOpenFileService selectProfileService;

        /// <summary>
        /// ValidationRange
        /// </summary>
        protected abstract System.Collections.Generic.Dictionary<string, MediaAssistant.Printers.ValidationRange> ValidationRange { get; }

        /// <summary>
        /// MediaName
        /// </summary>
        [System.ComponentModel.DataAnnotations.CustomValidationAttribute(typeof(MediaAssistant.Printers.EditMediaViewModelBase), "ValidateMediaName")]
        public string MediaName {
            get {
                return MechaParam.MediaName;
            }
            set {
                // The write and the notifications happen only on a real change, so assigning the
                // same name again raises no event and no revalidation. The CustomValidation
                // attribute on this property points validation at ValidateMediaName.
                if (MechaParam.MediaName != value) {
                    MechaParam.MediaName = value;
                    OnPropertyChanged("MediaName");
                    ValidateProperty(value, "MediaName");
                }
            }
        }

        /// <summary>
        /// EmxInfo
        /// </summary>
        public MediaAssistant.Core.Entities.EmxInfo EmxInfo { get; private set; }

        /// <summary>
        /// ProfileInfo
        /// </summary>
        public System.Collections.Generic.IEnumerable<MediaAssistant.Core.Entities.IccProfileInfo> ProfileInfo {
            get {
                // Flattens the per-PMI triples into one sequence: every entry's RGB profile first,
                // then every CMYK, then every CMYK2RGB. Two PMIs therefore yield six items,
                // including the placeholders with empty paths. The query is rebuilt on each
                // enumeration, so it reflects path changes made by SelectIccProfile.
                return EditProfileInfoList.Select(o => o.RGBPforile)
                    .Concat(EditProfileInfoList.Select(o => o.CMYKPforile))
                    .Concat(EditProfileInfoList.Select(o => o.CMYK2RGBPforile));
            }
        }

        /// <summary>
        /// EditProfileInfoList
        /// </summary>
        public System.Collections.Generic.List<EditProfileInfo> EditProfileInfoList;

        /// <summary>
        /// RGBProfilePath
        /// </summary>
        public string RGBProfilePath { get; private set; }

        /// <summary>
        /// CMYKProfilePath
        /// </summary>
        public string CMYKProfilePath { get; private set; }

        /// <summary>
        /// CMYK2RGBProfilePath
        /// </summary>
        public string CMYK2RGBProfilePath { get; protected set; }

        /// <summary>
        /// MechaParam
        /// </summary>
        public MediaAssistant.Core.Entities.MechaParamInfoBase MechaParam { get; private set; }

        /// <summary>
        /// OriginalEmxInfo
        /// </summary>
        public MediaAssistant.Core.Entities.EmxInfo OriginalEmxInfo { get; }

        /// <summary>
        /// OriginalRGBProfilePath
        /// </summary>
        public string OriginalRGBProfilePath { get; private set; }

        /// <summary>
        /// OriginalCMYKProfilePath
        /// </summary>
        public string OriginalCMYKProfilePath { get; private set; }

        /// <summary>
        /// OriginalCMYK2RGBProfilePath
        /// </summary>
        public string OriginalCMYK2RGBProfilePath { get; private set; }

        /// <summary>
        /// OriginalMechaParam
        /// </summary>
        public MediaAssistant.Core.Entities.MechaParamInfoBase OriginalMechaParam { get; }

        /// <summary>
        /// IsModified
        /// </summary>
        public bool IsModified {
            get {
                // True when any of the three parts differs from its original: the EMX info, the
                // profile paths or the mechanical parameters. The working objects are clones, so
                // the result depends on how those types implement Equals.
                return !(EmxInfo.Equals(OriginalEmxInfo) && !IsModifiedProfileInfo && MechaParam.Equals(OriginalMechaParam));
            }
        }

        /// <summary>
        /// IsModifiedProfileInfo
        /// </summary>
        public virtual bool IsModifiedProfileInfo {
            get {
                // Compares each working path with the one captured at construction. The string
                // comparison is ordinal and case-sensitive, so picking the same file with
                // different letter case counts as a change.
                return !(this.RGBProfilePath.Equals(this.OriginalRGBProfilePath) && this.CMYKProfilePath.Equals(this.OriginalCMYKProfilePath) && this.CMYK2RGBProfilePath.Equals(this.OriginalCMYK2RGBProfilePath));
            }
        }

        /// <summary>
        /// GetTargetProfileType
        /// </summary>
        public virtual MediaAssistant.Core.Entities.ProfileTypes? GetTargetProfileType() {
            // The base reports no target profile type; derived editors can override this.
            return null;
        }

        /// <summary>
        /// EditMediaViewModelBase
        /// </summary>
        protected EditMediaViewModelBase(MediaAssistant.Core.Entities.EmxInfo emxInfo, System.Collections.Generic.IEnumerable<MediaAssistant.Core.Entities.IccProfileInfo> profileInfo, MediaAssistant.Core.Entities.MechaParamInfoBase mechaParam, MediaAssistant.Core.Services.IOpenFileService selectProfileService) {
            // The passed objects become the originals, and the setters write only to the clones
            // made below, leaving the originals for IsModified to compare against.
            this.selectProfileService = selectProfileService;
            this.OriginalEmxInfo = emxInfo;
            this.OriginalMechaParam = mechaParam;
            this.EmxInfo = emxInfo.Clone() as MediaAssistant.Core.Entities.EmxInfo;
            this.MechaParam = mechaParam.Clone() as MediaAssistant.Core.Entities.MechaParamInfoBase;
            // Profile
            EditProfileInfoList = new List<EditProfileInfo>();
            // Only RGB, CMYK and CMYK2RGB profiles are kept, and they are grouped by PMI. Each PMI
            // therefore yields one EditProfileInfo, whatever other profile types it has.
            foreach(var group in profileInfo
                .Where(o=> o.Type == Core.Entities.ProfileTypes.CMYK || o.Type == Core.Entities.ProfileTypes.RGB || o.Type == Core.Entities.ProfileTypes.CMYK2RGB)
                .GroupBy(o=> o.PMI))
            {
                // If a group holds two profiles of the same type, only the first one is used.
                var rgb = group.FirstOrDefault(o => o.Type == Core.Entities.ProfileTypes.RGB);
                var cmyk = group.FirstOrDefault(o => o.Type == Core.Entities.ProfileTypes.CMYK);
                var cmyk2rgb = group.FirstOrDefault(o => o.Type == Core.Entities.ProfileTypes.CMYK2RGB);
                // A missing type is filled with a placeholder that has an empty path and borrows
                // its mode name from a sibling in the same group. Every group holds at least one
                // of the three types, so each fallback chain reaches an existing profile. For
                // example, in a group with only a CMYK2RGB profile, the RGB and CMYK placeholders
                // both take that profile's mode name.
                EditProfileInfoList.Add(new EditProfileInfo {
                    PMI = group.Key,
                    RGBPforile = rgb ?? new Core.Entities.IccProfileInfo(group.Key, Core.Entities.ProfileTypes.RGB, "", cmyk?.ModeName ?? cmyk2rgb.ModeName),
                    CMYKPforile=cmyk ?? new Core.Entities.IccProfileInfo(group.Key, Core.Entities.ProfileTypes.CMYK, "", rgb?.ModeName ?? cmyk2rgb.ModeName),
                    CMYK2RGBPforile = cmyk2rgb ?? new Core.Entities.IccProfileInfo(group.Key, Core.Entities.ProfileTypes.CMYK2RGB, "", rgb?.ModeName ?? cmyk?.ModeName)
                });
            }
            // The starting PMI is the recommended one when RecommendPmi is positive and present in
            // the list; zero means no recommendation.
            var defaultInfo = EditProfileInfoList.FirstOrDefault(o => EmxInfo.RecommendPmi > 0 && o.PMI == EmxInfo.RecommendPmi);
            if(defaultInfo == null)
            {
                // Otherwise the first PMI with a real RGB file is used, and failing that the first
                // PMI of all. First throws when profileInfo had no RGB, CMYK or CMYK2RGB entry, so
                // at least one is required.
                defaultInfo = EditProfileInfoList.FirstOrDefault(o => !string.IsNullOrEmpty(o.RGBPforile.Path)) ?? EditProfileInfoList.First();
            }

            // The RGB and CMYK paths come from the chosen PMI and are empty when that PMI's slot
            // is a placeholder.
            RGBProfilePath = defaultInfo.RGBPforile.Path;
            CMYKProfilePath = defaultInfo.CMYKPforile.Path;
            OriginalRGBProfilePath = RGBProfilePath?.Clone() as string;
            OriginalCMYKProfilePath = CMYKProfilePath?.Clone() as string;
            // CMYK2RGB has its own fallback: the recommended PMI's path, then the first non-empty
            // CMYK2RGB path of any PMI, then the RGB path if set, otherwise the CMYK path.
            // Example: there is no recommendation, PMI 3 has RGB file a.icc and no PMI has a
            // CMYK2RGB file, so the path becomes a.icc.
            CMYK2RGBProfilePath = EditProfileInfoList.FirstOrDefault(o => EmxInfo.RecommendPmi > 0 && o.PMI == EmxInfo.RecommendPmi)?.CMYK2RGBPforile.Path;
            if (string.IsNullOrEmpty(CMYK2RGBProfilePath))
            {
                CMYK2RGBProfilePath = EditProfileInfoList.FirstOrDefault(o => !string.IsNullOrEmpty(o.CMYK2RGBPforile.Path))?.CMYK2RGBPforile.Path
                             ?? (!string.IsNullOrEmpty(RGBProfilePath) ? RGBProfilePath: CMYKProfilePath);
            }
            // The originals are captured only after all fallbacks have run, so the starting
            // selection itself does not count as a modification.
            OriginalCMYK2RGBProfilePath = CMYK2RGBProfilePath?.Clone() as string;
        }

        /// <summary>
        /// RGBProfileName
        /// </summary>
        public string RGBProfileName {
            // Only the file name is shown; Path.GetFileName returns null for a null path and an
            // empty string for an empty one.
            get { return System.IO.Path.GetFileName(RGBProfilePath); }
        }

        /// <summary>
        /// CMYKProfileName
        /// </summary>
        public string CMYKProfileName {
            get { return System.IO.Path.GetFileName(CMYKProfilePath); }
        }

        /// <summary>
        /// CMYK2RGBProfileName
        /// </summary>
        public string CMYK2RGBProfileName {
            get { return System.IO.Path.GetFileName(CMYK2RGBProfilePath); }
        }

        /// <summary>
        /// ValidateMediaName
        /// </summary>
        public static new System.ComponentModel.DataAnnotations.ValidationResult ValidateMediaName(string value, System.ComponentModel.DataAnnotations.ValidationContext context) {
            // A null, empty or whitespace-only name fails.
            if (string.IsNullOrWhiteSpace(value)) {
                // The failure carries no message text; the cast selects the string overload of the
                // constructor.
                return new System.ComponentModel.DataAnnotations.ValidationResult((string)null);
            }
            
            // The limit counts UTF-8 bytes, not characters. Sixty ASCII characters pass, but 21
            // characters of three bytes each make 63 bytes and fail.
            if (System.Text.Encoding.UTF8.GetBytes(value).Count() > 60) {
                return new System.ComponentModel.DataAnnotations.ValidationResult((string)null);
            }
            return System.ComponentModel.DataAnnotations.ValidationResult.Success;
        }

        /// <summary>
        /// ValidateNumberRange
        /// </summary>
        public static new System.ComponentModel.DataAnnotations.ValidationResult ValidateNumberRange(string value, System.ComponentModel.DataAnnotations.ValidationContext context) {
            // Any exception, such as a null context, a value that cannot be converted to the
            // range's type, or an overflow, falls through to the failure result at the end.
            try {
                var viewModelBase = context.ObjectInstance as EditMediaViewModelBase;
                if (viewModelBase != null) {
                    // The range is looked up by the name of the property being validated. A
                    // property with no entry, or an instance of another type, fails.
                    if (viewModelBase.ValidationRange.ContainsKey(context.MemberName)) {
                        var valueRange = viewModelBase.ValidationRange[context.MemberName];
                        // The string is converted to Min's type before comparing. With an int
                        // range of 1 to 10, "7" passes, "11" fails, and "abc" throws and so fails.
                        var val = System.Convert.ChangeType(value, valueRange.ValueType) as IComparable;
                        return valueRange.IsValid(val) ? System.ComponentModel.DataAnnotations.ValidationResult.Success :new System.ComponentModel.DataAnnotations.ValidationResult((string)null);
                    }

                }
            } catch (Exception) {
            }
            return new System.ComponentModel.DataAnnotations.ValidationResult((string)null);
        }

        /// <summary>
        /// RoundToWithinRange
        /// </summary>
        protected object RoundToWithinRange(object value, [System.Runtime.CompilerServices.CallerMemberName] string memberName = "") {
            // The compiler fills memberName with the calling member's name, so a property setter
            // that calls this without a name looks up its own entry.
            try {
                if (ValidationRange.ContainsKey(memberName)) {
                    var valueRange = ValidationRange[memberName];
                    // Conversion serves only the comparison; an in-range value is returned as it
                    // was passed, not in the converted type.
                    var val = System.Convert.ChangeType(value, valueRange.ValueType) as IComparable;
                    if (valueRange != null) {
                        // Out-of-range values are clamped to the nearest bound, boxed as that
                        // bound's type. With Min 0 and Max 50, 70 returns 50 and -5 returns 0.
                        if(val.CompareTo(valueRange.Min) < 0) {
                            return valueRange.Min;
                        } else if (val.CompareTo(valueRange.Max) > 0) {
                            return valueRange.Max;
                        }
                    }
                    return value;
                }

            } catch (Exception) { }
            // Null is returned when the member has no range or when conversion or comparison
            // throws, so callers must handle a null result.
            return null;
        }

        /// <summary>
        /// CreateAsync
        /// </summary>
        public static async System.Threading.Tasks.Task<MediaAssistant.Printers.EditMediaViewModelBase> CreateAsync(MediaAssistant.Core.Entities.IEmxPrinter printer, uint emxId, MediaAssistant.Core.Services.IOpenFileService selectProfileService) {
            // The mechanical parameters are read fresh from the printer. The EMX and profile info
            // are taken from the printer object, and any read error or missing piece yields null
            // instead of a view model.
            var mechaResult = await printer.GetMechaParamInfoWithoutCacheAsync(emxId);
            var emxInfo = printer.GetEmxInfo(emxId);
            var profileInfo = printer.GetProfileInfo(emxId);
            if (mechaResult.Error != Core.Entities.EmxPrinterError.NoError || emxInfo == null || profileInfo == null)
                return null;
            var param = mechaResult.Value;
            // The concrete type of the parameters picks the printer-specific editor. Each editor
            // is constructed first and then awaits InitalizeAsync with the same printer before
            // being returned.
            switch (param) {
                case Printers.P75.PrinterMediaInfoP75 _: {
                        var vmP75 = new Printers.P75.EditMediaP75ViewModel(emxInfo, profileInfo, param, selectProfileService);
                        await vmP75.InitalizeAsync(printer);
                        return vmP75;
                    }
                case Printers.P900.PrinterMediaInfoP900 _: {
                        var vmP900 = new Printers.P900.EditMediaP900ViewModel(emxInfo, profileInfo, param, selectProfileService);
                        await vmP900.InitalizeAsync(printer);
                        return vmP900;
                    }
                case Printers.P85.PrinterMediaInfoP85 _: {
                        var vmP85 = new Printers.P85.EditMediaP85ViewModel(emxInfo, profileInfo, param, selectProfileService);
                        await vmP85.InitalizeAsync(printer);
                        return vmP85;
                    }
                case Printers.P110.PrinterMediaInfoP110 _: {
                        var vmP110 = new Printers.P110.EditMediaP110ViewModel(emxInfo, profileInfo, param, selectProfileService);
                        await vmP110.InitalizeAsync(printer);
                        return vmP110;
                    }
                case Printers.P53.PrinterMediaInfoP53 _: {
                        var vmP53 = new Printers.P53.EditMediaP53ViewModel(emxInfo, profileInfo, param, selectProfileService);
                        await vmP53.InitalizeAsync(printer);
                        return vmP53;
                    }
                case Printers.P205.PrinterMediaInfoP205 _: {
                        var vmP205 = new Printers.P205.EditMediaP205ViewModel(emxInfo, profileInfo, param, selectProfileService);
                        await vmP205.InitalizeAsync(printer);
                        return vmP205;
                    }

                // A parameter type not listed above produces no editor, and the caller receives
                // null.
                default:
                    break;
            }
            return null;
        }

        /// <summary>
        /// SupportExts
        /// </summary>
        static readonly string[] SupportExts = new string[] { ".icc", ".icm" };

        private MediaAssistant.Printers.Common.RelayCommand<MediaAssistant.Core.Entities.ProfileTypes> selectIccProfileCommand;

        /// <summary>
        /// SelectIccProfileCommand
        /// </summary>
        public MediaAssistant.Printers.Common.RelayCommand<MediaAssistant.Core.Entities.ProfileTypes> SelectIccProfileCommand {
            get {
                // The command is created on first access, and the same instance is returned
                // afterwards.
                return selectIccProfileCommand ?? (selectIccProfileCommand = new Common.RelayCommand<Core.Entities.ProfileTypes>(SelectIccProfile, null));
            }
        }

        /// <summary>
        /// SelectIccProfile
        /// </summary>
        private void SelectIccProfile(MediaAssistant.Core.Entities.ProfileTypes type) {
            // EMYのみ配布可能チェック除外
            var Type = Printers.SDK.EmxSdk.GetEMXType(EmxInfo.Series, EmxInfo.ID);
            // A null path from the file service means the selection was cancelled, and nothing
            // changes.
            var path = selectProfileService.SelectFile();
            if (path != null) {
                // For every EMX type other than EMY, the chosen file must pass the SDK's
                // distributable check; otherwise an error message is shown and the current paths
                // stay.
                if (Type != SDK.EMX_TYPE.EMY && !Printers.SDK.EmxSdk.ChkDistributableICC(path)) {
                    System.Windows.MessageBox.Show(Printers.Properties.Resources.Str_Message_Common_ErrorCanNotSelectedICCProfile, Printers.Properties.Resources.Str_Common_App_Name);
                    path = null;
                    return;
                }
                // The extension and character check runs only after the distributable check
                // passes. A failure shows an import error and keeps the current paths.
                if (!CheckIccFile())
                {
                    System.Windows.MessageBox.Show(Printers.Properties.Resources.Str_Message_Common_ErrorFileImport, Printers.Properties.Resources.Str_Common_App_Name);
                    return;
                }
                // The chosen file replaces the path for that slot in the view model and in every
                // PMI entry, so all PMIs share one profile per type afterwards. Both the name and
                // path properties are announced so bound views refresh.
                switch (type)
                {
                    case Core.Entities.ProfileTypes.RGB:
                        this.RGBProfilePath = path;
                        EditProfileInfoList.ForEach(o=> o.RGBPforile.Path = path);
                        OnPropertyChanged("RGBProfileName");
                        OnPropertyChanged("RGBProfilePath");
                        break;
                    case Core.Entities.ProfileTypes.CMYK:
                        this.CMYKProfilePath = path;
                        EditProfileInfoList.ForEach(o => o.CMYKPforile.Path = path);
                        OnPropertyChanged("CMYKProfileName");
                        OnPropertyChanged("CMYKProfilePath");
                        break;
                    case Core.Entities.ProfileTypes.CMYK2RGB:
                        this.CMYK2RGBProfilePath = path;
                        EditProfileInfoList.ForEach(o => o.CMYK2RGBPforile.Path = path);
                        OnPropertyChanged("CMYK2RGBProfileName");
                        OnPropertyChanged("CMYK2RGBProfilePath");
                        break;
                }
                // ファイルの拡張子確認
                bool CheckIccFile()
                {
                    // The extension must be exactly .icc or .icm, compared case-sensitively, so
                    // .ICC is rejected. The path's length in text elements must also equal its
                    // UTF-16 length, which rejects paths with surrogate pairs or combining marks.
                    // A path with one emoji, for example, has one text element for two chars and
                    // fails.
                    var ext = System.IO.Path.GetExtension(path);
                    var element = new System.Globalization.StringInfo(path);
                    return !SupportExts.All(o => o != ext) && (element.LengthInTextElements == path.Length);
                }
            }
        }

        /// <summary>
        /// OnOK
        /// </summary>
        public virtual bool OnOK() {
            // Returns true with no checks in the base; derived editors can override it.
            return true;
        }
    }
}
