/*
 * Wraps one printer queue as an abstract base that each series subclass completes. Media
 * operations go through the shared static printer interface using an open handle, or, in
 * driver-only mode, through the queue name instead. Initialize must run before any instance is
 * built, because the constructor asks the static sync factory for a per-queue sync service and
 * nearly every method calls the static printer interface. Register, import and clone flows read an
 * EMX file's common header through SDK.EmxSdk, write or create the local file, read back its mecha
 * parameters, cut the media name to the 60-byte budget and push the result to the printer or
 * driver. Listing merges standard-bank, user-bank and local-only media into ordered rows, and
 * Create picks the subclass from the device-reported series string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Text;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Collections.ObjectModel;
using MediaAssistant.Core.Entities;
using MediaAssistant.Core.Services;
using MediaAssistant.Core.UseCases.MediaManagement;
using MediaAssistant.Core.Services.LoggerService;
using MediaAssistant.Printers.Entities;

namespace MediaAssistant.Printers
{
    /// <summary>
    /// Subclasses supply the per-series bank reads, single-ID lookups, row building and editing.
    /// The shared flows below call those abstract members, so each subclass decides where an ID is
    /// actually read from.
    /// </summary>
    public abstract class EmxPrinter : IEmxPrinter, IDisposable
    {
        /// <summary>
        /// Set by OpenPrinter and reset to zero only by a successful ClosePrinter. In driver-only
        /// mode it stays zero, so handle-based calls made then receive zero.
        /// </summary>
        protected int _handle = 0;
        /// <summary>
        /// Built once per instance by the factory. When it is null, IsDriverSupported is false and
        /// SyncMediaAsync reports success without doing anything.
        /// </summary>
        protected IMediaSyncService _mediaSyncService;
        /// <summary>
        /// Shared by every instance and assigned only by Initialize. Every printer call in this
        /// class goes through it, so it must be set before any printer is opened or enumerated.
        /// </summary>
        protected static MediaAssistant.Printers.Entities.IPrinterInterface PrinterIF = null;
        /// <summary>
        /// Read only by the constructor. If it is still null when a printer is constructed, the
        /// Create call throws NullReferenceException.
        /// </summary>
        protected static MediaAssistant.Printers.Services.MediaSyncService.IMediaSyncServiceFactory MediaSyncFactory = null;
        #region Definition of constant number
        /// <summary>
        /// Serial value treated as no serial. The constructor leaves it out of DisplayName, and
        /// import skips the source-printer check for it.
        /// </summary>
        public const string UnknownSerialNumber = "0000000000";

        /// <summary>
        /// Series strings that Create matches exactly, including case and spacing. Each blank-line
        /// group maps to one subclass, except where Create says otherwise.
        /// </summary>
        public const string SCP7500 = "SC-P7500 Series";
        public const string SCP9500 = "SC-P9500 Series";

        public const string SCP900 = "SC-P900 Series";
        public const string SCPX1VL = "SC-PX1VL";

        public const string SCP700 = "SC-P700 Series";
        public const string SCPX1V = "SC-PX1V";

        public const string SCP8500D = "SC-P8500D Series";
        public const string SCT7700D = "SC-T7700D Series";
        public const string SCP6500 = "SC-P6500 Series";
        public const string SCP6500D = "SC-P6500D Series";
        public const string SCT3700 = "SC-T3700 Series";
        public const string SCT3700D = "SC-T3700D Series";
        public const string SCT5700D = "SC-T5700D Series";
        public const string SCP8500DL = "SC-P8500DL Series";
        public const string SCT7700DL = "SC-T7700DL Series";
        public const string SCT5700DM = "SC-T5700DM Series";
        public const string SCP8500DM = "SC-P8500DM Series";
        public const string SCT7700DM = "SC-T7700DM Series";

        /// <summary>
        /// These values have an ink-set suffix joined straight onto the series text with no
        /// separator. The reported series string must carry the same suffix to match.
        /// </summary>
        public const string SCT7600D_CMYK = "SC-T7600D SeriesCMYK";
        public const string SCT7600D_CMYKLcLm = "SC-T7600D SeriesCMYKLcLm";
        public const string SCT5600D_CMYK = "SC-T5600D SeriesCMYK";
        public const string SCT5600D_CMYKLcLm = "SC-T5600D SeriesCMYKLcLm";
        public const string SCT5600DM_CMYK = "SC-T5600DM SeriesCMYK";
        public const string SCT5600DM_CMYKLcLm = "SC-T5600DM SeriesCMYKLcLm";
        public const string SCP11000D = "SC-P11000D Series";

        public const string SCP5300 = "SC-P5300 Series";

        public const string SCP20500 = "SC-P20500 Series";

        public const string SCP7300 = "SC-P7300 Series";

        public const string SCP9300 = "SC-P9300 Series";

        /// <summary>
        /// UTF-8 byte budget for media names. Register and import paths cut longer names to it with
        /// an ellipsis, and cloned names keep their suffix within it.
        /// </summary>
        private readonly int MaxMediaNameBytes = 60;
        /// <summary>
        /// Added to a cloned media name. AppendSuffixToMediaName shortens the original part so that
        /// name plus suffix still fits MaxMediaNameBytes.
        /// </summary>
        private readonly string CloneMediaSuffix = "(Copy)";

        /// <summary>
        /// Process-wide mode set by Initialize. DriverOnly skips opening a handle, enumerates
        /// devices through the driver, and sends register edits to the driver by queue name.
        /// </summary>
        public static ActionMode ActionMode = ActionMode.Normal;
        /// <summary>
        /// Three ASCII characters, so it costs 3 UTF-8 bytes, which ToEllipsisAtBytes reserves from
        /// the budget.
        /// </summary>
        private static readonly string Ellipsis = "...";
        #endregion
        #region インスタンスメソッド
        /// <summary>
        /// Needs Initialize to have run first, because the last step calls the static factory.
        /// </summary>
        public EmxPrinter(string name, string series, string serial)
        {
            // For name "Q" and serial "123", DisplayName becomes "Q(123)". With the unknown serial
            // it is just "Q". QueueName keeps the bare name, since that is what the interface and
            // the factory receive.
            DisplayName = (serial != UnknownSerialNumber) ? name + "(" + serial + ")" : name;
            QueueName = name;
            Series = series;
            SerialNumber = serial;
            _mediaSyncService = MediaSyncFactory.Create(QueueName);
        }

        /// <summary>
        /// Compared with the stored series of a local file in RegisterOnlyEmxMediaAsync. It is kept
        /// apart from Series, which is the string the SDK lookups here receive.
        /// </summary>
        public abstract string EmxSeries { get; }

        /// <summary>
        /// Reads of a whole bank. Both listing methods call the standard and user reads, and an
        /// error from either turns the whole list into PrinterCommError.
        /// </summary>
        protected abstract Task<Result<EmxPrinterError, SDK.CPBCommon[]>> GetStandardMediaMechaParamListAsync();

        protected abstract Task<Result<EmxPrinterError, SDK.CPBCommon[]>> GetUserMediaMechaParamListAsync();

        /// <summary>
        /// Single-ID read behind GetMechaParamInfoAsync, so clone and export reach it after the
        /// cache for the ID has been cleared.
        /// </summary>
        protected abstract Task<Result<EmxPrinterError, SDK.CPBCommon>> GetMediaInfoIDAsync(uint emxId);

        /// <summary>
        /// Single-ID read behind GetMechaParamInfoOnPrinterAsync.
        /// </summary>
        protected abstract Task<Result<EmxPrinterError, SDK.CPBCommon>> GetMediaInfoIDOnPrinterAsync(uint emxId);

        protected abstract Task<Result<EmxPrinterError, SDK.CPBCommon>> GetStandardMediaMechaParamAsync(uint emxId);

        protected abstract Task<Result<EmxPrinterError, SDK.CPBCommon>> GetUserMediaMechaParamAsync(uint emxId);

        /// <summary>
        /// Synchronous read of the mecha parameters held for a local EMX file. Register, import and
        /// clone call it right after the SDK writes or creates the file, and listing calls it for
        /// local files the printer does not report.
        /// </summary>
        public abstract Result<EmxPrinterError, SDK.CPBCommon> GetEmxMechaParam(uint emxId);

        /// <summary>
        /// Builds one list row. isStandardMedia is true only for genuine standard-bank media, and
        /// emxInfo is null when no local file matches the ID.
        /// </summary>
        protected abstract MediaRecord CreateMediaRecord(SDK.CPBCommon mechaParam, EmxInfo emxInfo, bool isStandardMedia);

        public abstract Task<Result<EmxPrinterError, uint?>> EditMediaAsync(uint emxId, MechaParamInfoBase mechaParam, uint inkDensityColor, uint inkDensityBlack, IEnumerable<IccProfileInfo> profiles, ProfileTypes? targetProfileType, bool isOnPrinterMedia);

        public string DisplayName { get; private set; }

        public string QueueName { get; private set; }

        public string Series { get; private set; }

        /// <summary>
        /// Get-only auto-property with no initializer, so it stays null unless a subclass overrides
        /// it.
        /// </summary>
        public virtual string QueryParam { get; }

        public string SerialNumber { get; private set; }

        /// <summary>
        /// True only when the factory produced a sync service for this queue.
        /// </summary>
        public bool IsDriverSupported
        {
            get
            {
                return this._mediaSyncService != null;
            }
        }

        /// <summary>
        /// Removes whole text elements (grapheme clusters) from the end until the UTF-8 byte count
        /// fits, so a surrogate pair or combining sequence is never split. Example with bytes 5:
        /// "abcあ" is 6 bytes, dropping "あ" leaves "abc" at 3 bytes. A string that already fits
        /// comes back unchanged.
        /// </summary>
        public static string LeftAtBytes(string org, int bytes)
        {
            var result = org;
            var stringInfo = new StringInfo(org);
            var length = stringInfo.LengthInTextElements;
            // Each pass rebuilds from the start with one element fewer. A negative budget drives
            // length below zero, and SubstringByTextElements then throws
            // ArgumentOutOfRangeException.
            while (Encoding.UTF8.GetByteCount(result) > bytes)
            {
                length--;
                result = stringInfo.SubstringByTextElements(0, length);
            }
            return result;
        }

        /// <summary>
        /// Adds the ellipsis only when the string is over budget, and reserves its 3 bytes first.
        /// Example with bytes 60: a 70-byte name is cut to at most 57 bytes, so name plus "..." is
        /// at most 60.
        /// </summary>
        public static string ToEllipsisAtBytes(string org, int bytes)
        {
            if (Encoding.UTF8.GetByteCount(org) <= bytes)
            {
                return org;
            }
            return LeftAtBytes(org, bytes - Encoding.UTF8.GetByteCount(Ellipsis)) + Ellipsis;
        }

        /// <summary>
        /// Call once before constructing printers or using the static enumerations. The three
        /// values are shared by every instance and every later call.
        /// </summary>
        public static void Initialize(MediaAssistant.Printers.Entities.IPrinterInterface printerIF, MediaAssistant.Printers.Services.MediaSyncService.IMediaSyncServiceFactory mediaSyncFactory, ActionMode mode)
        {
            PrinterIF = printerIF;
            MediaSyncFactory = mediaSyncFactory;
            ActionMode = mode;
        }

        public bool OpenPrinter()
        {
            // Driver-only mode opens nothing and reports success, leaving _handle at zero.
            if (ActionMode == ActionMode.DriverOnly) return true;
            else
            {
                _handle = PrinterIF.EP_OpenPrinter(QueueName);
                // The returned value is stored even when it is not positive. Only a positive
                // handle counts as success.
                return _handle > 0;
            }
        }

        /// <summary>
        /// The base version does nothing and reports success, and subclasses can override it for
        /// series-specific setup.
        /// </summary>
        public virtual async Task<bool> InitalizeAsync()
        {
            return true;
        }

        public bool ClosePrinter()
        {
            // A zero return from EP_ClosePrinter means success. Only then is the handle cleared;
            // on failure _handle keeps its old value.
            if (PrinterIF.EP_ClosePrinter(_handle) == 0)
            {
                _handle = 0;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Without a sync service it reports success and does nothing. In driver-only mode it syncs
        /// every time. Otherwise the printer must report registered mecha info. Without forceSync,
        /// the sync runs only when a non-empty change marker is returned, and afterwards the marker
        /// is sent back so the same change is not synced again. forceSync syncs whenever
        /// registration is reported and skips the marker exchange.
        /// </summary>
        public async Task<bool> SyncMediaAsync(bool forceSync = false)
        {
            if (this._mediaSyncService != null)
            {
                if (ActionMode == ActionMode.DriverOnly)
                {
                    return await this._mediaSyncService.SyncMediaAsync(EmaLibPath, EmaLibPath32);
                }
                else
                {
                    // Two attempts. When the printer reports no registered info, a status query is
                    // made and the check is repeated once. After two misses the method falls
                    // through to false.
                    int retry = 2;
                    while (retry > 0)
                    {
                        if (await PrinterIF.EP_IsMechaParamInfoRegisteredAsync(_handle))
                        {
                            if (!forceSync)
                            {
                                var changed_dt = await PrinterIF.EP_IsMediaChangedAsync(_handle);
                                // An empty or null marker means nothing changed since the last
                                // acknowledged sync, so the converter run is skipped and the
                                // result is success.
                                if (string.IsNullOrEmpty(changed_dt))
                                {
                                    LoggerService.GetLogger().Info(string.Format("Skip ConvertTool: QueueName={0}", this.QueueName));
                                    return true;
                                }
                                // A failed sync leaves the loop at once without a second attempt,
                                // and the method ends in false.
                                var isSucceeded = await this._mediaSyncService.SyncMediaAsync(EmaLibPath, EmaLibPath32);
                                if (isSucceeded)
                                {
                                    // Sends back exactly the marker read before the sync. The
                                    // overall result is true only if this acknowledgement also
                                    // succeeds.
                                    var res = await PrinterIF.EP_UpdateMediaChangedInfoAsync(_handle, changed_dt);
                                    return res == SDK.EP_Error.NoError;
                                }
                                else break;
                            }
                            else
                            {
                                return await this._mediaSyncService.SyncMediaAsync(EmaLibPath, EmaLibPath32);
                            }
                        }
                        // The status result is ignored; the call only comes before the second
                        // registration check.
                        await PrinterIF.EP_GetStatusAsync(_handle);
                        retry--;
                    }
                }
            }
            else return true;
            
            return false;
        }


        /// <summary>
        /// Register an EMX file
        /// </summary>
        /// <param name="emxStream">Stream of EMX file</param>
        /// <returns>Error code</returns>
        public async Task<EmxPrinterError> RegisterEmxMediaAsync(Stream emxStream, ObservableCollection<IEmxPrinter> printers, bool isForceImport = false, bool forceUpdate = true, int dummyBankNo = 0)
        {
            // Only a FileStream is accepted, because the SDK works from the file path in fs.Name.
            // Any other stream type throws InvalidDataException.
            var fs = emxStream as FileStream;
            if (fs == null)
            {
                throw new InvalidDataException();
            }
            var filepath = fs.Name;
            SDK.CPBCommon emxCPB = new SDK.CPBCommon();
            SDK.EMX_INFO_1 info;

            // A header that cannot be read is reported as OtherPrinter, before anything is written
            // locally.
            if (SDK.EmxSdk.GetCPBCommon(filepath, out emxCPB) != SDK.EMXResult.Success)
            {
                return EmxPrinterError.OtherPrinter;
            }

            // Writes the file to the local store and fills info. Its third argument here is
            // isForceImport, the same slot that ImportOnlyEmxMediaAsync fills with isOverwrite.
            var rc = SDK.EmxSdk.SetEMYv2File(filepath, out info, isForceImport);

            switch (rc)
            {
                case SDK.EMXResult.Success:
                    break;
                // An existing EMYv2 entry counts as success here. The ID is taken from the
                // header's MediaID and the flow goes on to push the media.
                case SDK.EMXResult.EMYv2AlreadyRegistered:
                    info.id = emxCPB.MediaID;
                    break;
                // An existing entry of another kind also continues, using the ID that info
                // carries.
                case SDK.EMXResult.AlreadyRegistered:
                    break;
                case SDK.EMXResult.InvalidFormat:
                    return EmxPrinterError.EmxInvalidFormat;
                case SDK.EMXResult.EMYv2InvalidFormat:
                default:
                    return EmxPrinterError.EmxUnknownError;
            }

            // Needs at least one Normal or Monochrome profile held locally for this media ID.
            // GetProfileInfo throws InvalidOperationException if the profile read itself fails.
            if (!this.CheckValidICCProfileSetting(emxCPB.MediaID))
            {
                return EmxPrinterError.UseOnlyKadenz;
            }

            // This check runs after the local write has already happened, so refused media stays
            // in the local store.
            if (SDK.EmxSdk.GetEMXType(Series, info.id) == SDK.EMX_TYPE.EPML_Kadenz)
            {
                return EmxPrinterError.KadenzMediaIDError;
            }

            // With forceUpdate false and a handle-based printer, an ID already in the user bank
            // skips the push and returns NoError. A null list, from a communication error or an
            // unsupported bank, falls through to the push.
            if (ActionMode != ActionMode.DriverOnly && !forceUpdate)
            {
                var mediaIdList = await GetMediaIdListAsync(false);
                if (mediaIdList != null && mediaIdList.Any(o => o == info.id))
                {
                    return EmxPrinterError.NoError;
                }
            }

            var emxMechaParamResult = GetEmxMechaParam(info.id);
            if (emxMechaParamResult.Error != EmxPrinterError.NoError)
            {
                return emxMechaParamResult.Error;
            }

            // Decodes the fixed-size name buffer, cuts it to 60 UTF-8 bytes with an ellipsis, and
            // re-encodes it into a buffer of the original length (GetUpperBound(0) + 1). The array
            // size of the parameter struct therefore stays the same.
            emxMechaParamResult.Value.MediaName = SDK.EncodingExtensions.Encode(Encoding.UTF8, ToEllipsisAtBytes(SDK.EncodingExtensions.Decode(Encoding.UTF8, emxMechaParamResult.Value.MediaName), MaxMediaNameBytes), emxMechaParamResult.Value.MediaName.GetUpperBound(0) + 1);
                
            var error = SDK.EP_Error.NoError;

            // Driver-only mode writes to the driver by queue name into dummyBankNo. Otherwise the
            // open handle is used.
            if (ActionMode == ActionMode.DriverOnly)
            {
                error = await PrinterIF.EP_EditMediaInfoToDriverOnlyAsync(QueueName,
                                                                    dummyBankNo,
                                                                    info.id,
                                                                    emxMechaParamResult.Value);
                
            }
            else
            {
                error = await PrinterIF.EP_EditMediaInfoIDAsync(_handle,
                                                                info.id,
                                                                emxMechaParamResult.Value);
            }

            return ToEmxPrinterError(error);
        }

        /// <summary>
        /// Import an EMX file
        /// </summary>
        /// <param name="emxStream">Stream of EMX file</param>
        /// <returns>Error code</returns>
        public async Task<EmxPrinterError> ImportOnlyEmxMediaAsync(Stream emxStream, ObservableCollection<IEmxPrinter> printers, bool isForceImport = false, bool forceUpdate = true, int dummyBankNo = 0, bool isOverwrite = false)
        {
            // Unlike registration, this checks the source printer before writing locally, turns
            // already-registered results into errors, and updates the printer only when a handle
            // is open.
            var fs = emxStream as FileStream;
            if (fs == null)
            {
                throw new InvalidDataException();
            }
            var filepath = fs.Name;
            SDK.CPBCommon emxCPB = new SDK.CPBCommon();
            SDK.EMX_INFO_1 info;

            if (SDK.EmxSdk.GetCPBCommon(filepath, out emxCPB) != SDK.EMXResult.Success)
            {
                return EmxPrinterError.OtherPrinter;
            }

            // Reads the media ID from the header a second time for the type check further down.
            var emxId = GetEmxID(filepath);

            // The serial check runs only when all of these hold: printers is not null,
            // isForceImport is false, the file is EMY type, its serial is neither empty nor the
            // unknown value, and no listed printer has that serial. In that case the serial must
            // appear among the connected printers, or the import stops.
            if (printers != null && !isForceImport && 
                SDK.EmxSdk.GetEMXType(emxCPB.Model, emxCPB.MediaID) == SDK.EMX_TYPE.EMY &&
                    emxCPB.SerialNumber != "" &&
                        emxCPB.SerialNumber != UnknownSerialNumber &&
                            !printers.Any(o => o.SerialNumber == emxCPB.SerialNumber))
            {
                // Throws InvalidOperationException on enumeration errors other than
                // PrinterNotExists. Serials arrive as UTF-8 byte buffers and are decoded before
                // they are compared with the header string.
                var srcPrinters = await EnumSerialNoListAsync();
                if (!srcPrinters.Any(o => SDK.EncodingExtensions.Decode(Encoding.UTF8, o.serial) == emxCPB.SerialNumber))
                {
                    LoggerService.GetLogger().Info(string.Format("Serial number is not match: {0}", emxCPB.SerialNumber));
                    // The {{SerialNumber}} placeholder in the message is replaced with the file's
                    // serial. The box blocks until the user dismisses it, and then the error is
                    // returned.
                    System.Windows.MessageBox.Show(Properties.Resources.Str_Message_Common_ErrorImportSrcPrinterOfflineForWin.Replace("{{SerialNumber}}", emxCPB.SerialNumber), Properties.Resources.Str_Common_App_Name);
                    return EmxPrinterError.UnmatchSrcSerialNum;
                }
            }

            // check kadenz
            if (SDK.EmxSdk.GetEMXType(Series, emxId) == SDK.EMX_TYPE.EPML_Kadenz)
            {
                return EmxPrinterError.KadenzMediaIDError;
            }

            // Here the overwrite flag is isOverwrite. Both already-registered results become
            // errors, so an import never reuses an existing entry.
            var rc = SDK.EmxSdk.SetEMYv2File(filepath, out info, isOverwrite);

            switch (rc)
            {
                case SDK.EMXResult.Success:
                    break;
                case SDK.EMXResult.EMYv2AlreadyRegistered:
                    return EmxPrinterError.DriveBankUnableToOverwrite;
                case SDK.EMXResult.AlreadyRegistered:
                    return EmxPrinterError.DriveBankDuplicateMedia;
                case SDK.EMXResult.InvalidFormat:
                    return EmxPrinterError.EmxInvalidFormat;
                // AllICCProfileMissing is mapped only on this path. ConformAllICCProfileMissing
                // shows a message naming the file for it.
                case SDK.EMXResult.AllICCProfileMissing:
                    return EmxPrinterError.AllProfileNotExists;
                case SDK.EMXResult.EMYv2InvalidFormat:
                default:
                    return EmxPrinterError.EmxUnknownError;
            }

            

            // Same skip rule as registration. With forceUpdate false, an ID already in the user
            // bank returns NoError before any printer write.
            if (ActionMode != ActionMode.DriverOnly && !forceUpdate)
            {
                var mediaIdList = await GetMediaIdListAsync(false);
                if (mediaIdList != null && mediaIdList.Any(o => o == info.id))
                {
                    return EmxPrinterError.NoError;
                }

            }
            var emxMechaParamResult = GetEmxMechaParam(info.id);
            
           
            if (emxMechaParamResult.Error != EmxPrinterError.NoError)
            {
                return emxMechaParamResult.Error;
            }

            // Same name cut as in registration: at most 60 UTF-8 bytes inside a buffer of
            // unchanged length.
            emxMechaParamResult.Value.MediaName = SDK.EncodingExtensions.Encode(Encoding.UTF8, ToEllipsisAtBytes(SDK.EncodingExtensions.Decode(Encoding.UTF8, emxMechaParamResult.Value.MediaName), MaxMediaNameBytes), emxMechaParamResult.Value.MediaName.GetUpperBound(0) + 1);
                
            var error = SDK.EP_Error.NoError;

            // With no open handle, as in driver-only mode or after a close, only the local file is
            // written and NoError is returned.
            if (_handle != 0)
            {
                // Uses the update call, where both register paths use the edit call.
                error = await PrinterIF.EP_UpdateMediaInfoIDAsync(_handle, info.id, emxMechaParamResult.Value);
            }
            return ToEmxPrinterError(error);
        }

        /// <summary>
        /// Register EMX file
        /// </summary>
        /// <param name="emxStream">Stream of EMX file</param>
        /// <returns>Error code</returns>
        public async Task<EmxPrinterError> RegisterOnlyEmxMediaAsync(Stream emxStream, bool forceUpdate = true, int dummyBankNo = 0)
        {
            // Registers media that already exists locally. Nothing is written to the local store;
            // the header only supplies the ID, which must have a local entry.
            var fs = emxStream as FileStream;
            if (fs == null)
            {
                throw new InvalidDataException();
            }
            SDK.CPBCommon emxCPB = new SDK.CPBCommon();
            if (SDK.EmxSdk.GetCPBCommon(fs.Name, out emxCPB) != SDK.EMXResult.Success)
            {
                return EmxPrinterError.OtherPrinter;
            }

            // Null means the SDK reported NoData for the ID or for its ink densities, and that
            // becomes FudaInoperativeInstaller. Other SDK failures throw InvalidOperationException
            // out of GetEmxInfo.
            var info = GetEmxInfo(emxCPB.MediaID);

            if (info == null)
            {
                return EmxPrinterError.FudaInoperativeInstaller;
            }
            if (!this.CheckValidICCProfileSetting(emxCPB.MediaID))
            {
                return EmxPrinterError.UseOnlyKadenz;
            }
            if (SDK.EmxSdk.GetEMXType(Series, info.ID) == SDK.EMX_TYPE.EPML_Kadenz)
            {
                return EmxPrinterError.KadenzMediaIDError;
            }
            // Refuses a local entry whose stored series differs from this subclass's EmxSeries.
            if (EmxSeries != info.Series)
            {
                return EmxPrinterError.SeriesNotMatch;
            }

            // Same forceUpdate skip as the other register paths.
            if (ActionMode != ActionMode.DriverOnly && !forceUpdate)
            {
                var mediaIdList = await GetMediaIdListAsync(false);
                if (mediaIdList != null && mediaIdList.Any(o => o == info.ID))
                {
                    return EmxPrinterError.NoError;
                }

            }

            var emxMechaParamResult = GetEmxMechaParam(info.ID);
            if (emxMechaParamResult.Error != EmxPrinterError.NoError)
            {
                return emxMechaParamResult.Error;
            }

            // Same 60-byte name cut as the other register paths.
            emxMechaParamResult.Value.MediaName = SDK.EncodingExtensions.Encode(Encoding.UTF8, ToEllipsisAtBytes(SDK.EncodingExtensions.Decode(Encoding.UTF8, emxMechaParamResult.Value.MediaName), MaxMediaNameBytes), emxMechaParamResult.Value.MediaName.GetUpperBound(0) + 1);
                
            var error = SDK.EP_Error.NoError;

            if (ActionMode == ActionMode.DriverOnly)
            {
                error = await PrinterIF.EP_EditMediaInfoToDriverOnlyAsync(QueueName,
                                                                    dummyBankNo,
                                                                    info.ID,
                                                                    emxMechaParamResult.Value);
            }
            else
            {
                error = await PrinterIF.EP_EditMediaInfoIDAsync(_handle,
                                                                info.ID,
                                                                emxMechaParamResult.Value);
            }
            return ToEmxPrinterError(error);
        }

        public bool CheckValidICCProfileSetting(uint emxId)
        {
            // Throws InvalidOperationException if the profile read fails, so this never returns
            // false for an unreadable entry.
            var result = this.GetProfileInfo(emxId);

            // Any profile of the right type is enough; other profile types on the same media do
            // not matter.
            return result.Any(p => p.Type == ProfileTypes.Normal || p.Type == ProfileTypes.Monochrome);
        }

        /// <summary>
        /// Unregister EMX file
        /// </summary>
        /// <param name="emxId">EMX file ID</param>
        /// <returns>Error code</returns>
        public async Task<EmxPrinterError> UnregisterEmxMediaAsync(uint emxId)
        {
            // Removes the entry from the printer only. The local file stays; DeleteEmxMediaAsync
            // handles that.
            var error = await PrinterIF.EP_RemoveMediaInfoIDAsync(_handle, emxId);
            return ToEmxPrinterError(error);
        }

        /// <summary>
        /// Delete EMX file
        /// </summary>
        /// <param name="emxSeries">Target printer series</param>
        /// <param name="emxId">EMX file ID</param>
        /// <returns>Error code</returns>
        public async Task<EmxPrinterError> DeleteEmxMediaAsync(string emxSeries, uint emxId)
        {
            // A failed SDK removal is reported as UnknownError. Nothing on the
            // printer is touched.
            if (SDK.EmxSdk.RemoveEMX(emxSeries, emxId) != SDK.EMXResult.Success)
            {
                return EmxPrinterError.UnknownError;
            }
            return EmxPrinterError.NoError;
        }

        public bool CheckDistributableICC(string iccfilepath)
        {
            return SDK.EmxSdk.ChkDistributableICC(iccfilepath);
        }

        /// <summary>
        /// Delete all user media
        /// </summary>
        /// <returns>Error code</returns>
        public async Task<EmxPrinterError> ClearAllEmxMediaAsync()
        {
            var error = await PrinterIF.EP_RemoveMediaInfoBankAsync(_handle, -1);
            return ToEmxPrinterError(error);
        }

        public async Task<Result<EmxPrinterError, uint?>> CloneEmxMediaAsync(uint emxId)
        {
            // Reads fresh mecha parameters, copies the local profile list, appends the clone
            // suffix to the name and has the SDK create a new local file. The new ID is returned
            // only after its parameters can be read back. Nothing is written to the printer here.
            var mechaParamResult = await GetMechaParamInfoWithoutCacheAsync(emxId);
            if (mechaParamResult.Error != EmxPrinterError.NoError)
            {
                return Result.New<EmxPrinterError>(mechaParamResult.Error);
            }

            SDK.EMX_PROFILE_INFO_1[] iccProfilesInfo;
            if (SDK.EmxSdk.GetEMXInfo(Series, emxId, out iccProfilesInfo) != SDK.EMXResult.Success)
            {
                return Result.New<EmxPrinterError>(EmxPrinterError.FudaInoperativeInstaller);
            }

            var mechaParam = mechaParamResult.Value;
            mechaParam.MediaName = AppendSuffixToMediaName(mechaParam.MediaName);

            SDK.EMX_INFO_1 emxInfo;
            // Every create failure is reported as EmxInvalidFormat, whatever the SDK returned.
            if (SDK.EmxSdk.CreateEMXFile(Series, emxId, mechaParam.ToPrinterValue(), iccProfilesInfo, out emxInfo) != SDK.EMXResult.Success)
            {
                return Result.New<EmxPrinterError>(EmxPrinterError.EmxInvalidFormat);
            }

            var emxMechaParamResult = GetEmxMechaParam(emxInfo.id);
            if (emxMechaParamResult.Error != EmxPrinterError.NoError)
            {
                return Result.New<EmxPrinterError>(emxMechaParamResult.Error);
            }

            // On success the result carries NoError and the ID of the newly created file; error
            // results carry no ID.
            return Result.New<EmxPrinterError, uint?>(this.ToEmxPrinterError(SDK.EP_Error.NoError), emxInfo.id);
        }

        protected string AppendSuffixToMediaName(string mediaName)
        {
            // Example: a 58-byte name plus the 6-byte "(Copy)" is 64 bytes, which is over 60. The
            // name is then cut to 54 bytes (51 bytes of text plus "..."), and with the suffix the
            // result is at most 60.
            var convertedMediaName = mediaName + this.CloneMediaSuffix;
            if (Encoding.UTF8.GetByteCount(convertedMediaName) > this.MaxMediaNameBytes)
            {
                var originalMediaNameMaxBytes = this.MaxMediaNameBytes - Encoding.UTF8.GetByteCount(this.CloneMediaSuffix);
                convertedMediaName = ToEllipsisAtBytes(mediaName, originalMediaNameMaxBytes) + this.CloneMediaSuffix;
            }

            return convertedMediaName;
        }

        public MediaType GetMediaType(uint emxId)
        {
            // Genuine maps to Printers, both EMY kinds map to UserCaliblated, and every other
            // type, including EPML_Kadenz and unlisted values, maps to UserProfileRegistered.
            switch (SDK.EmxSdk.GetEMXType(Series, emxId))
            {
                case SDK.EMX_TYPE.Genuine:
                    return MediaType.Printers;
                case SDK.EMX_TYPE.EMY:
                case SDK.EMX_TYPE.EMYv2:
                    return MediaType.UserCaliblated;
                case SDK.EMX_TYPE.SEC:
                case SDK.EMX_TYPE.SalesCo:
                case SDK.EMX_TYPE.MediaVendor:
                case SDK.EMX_TYPE.EPML:
                default:
                    return MediaType.UserProfileRegistered;
            }

        }

        public MediaType GetMediaTypeForRecord(uint emxId, bool isUserBank)
        {
            // Differs from GetMediaType only in the single case handled below, which depends on
            // isUserBank alone.
            var mediaType = this.GetMediaType(emxId);

            if (mediaType == MediaType.Printers && isUserBank)
            {
                // P9300のバンク1にプリンター純正仕様のメディアに登録を行った結果
                // 「プリンター純正タイプメディアの登録対象？」が発生したが、
                // そうしたメディアは対象外としてリードオンリーとして表示するために、
                // 以下のように、シリーズとしてはプリンター純正、バンク的にはユーザーバンクの場合
                // 判定が行われない為、ユーザー登録のプロファイルとして登録する。
                // 表示上は純正以外は異常として判定する。
                mediaType = MediaType.UserProfileRegistered;
            }

            return mediaType;
        }

        public bool IsDownloadableMediaType(uint emxId)
        {
            // Only Genuine, EMY, EMYv2 and SEC count as downloadable. All other types, including
            // unlisted ones, return false.
            switch (SDK.EmxSdk.GetEMXType(Series, emxId))
            {
                case SDK.EMX_TYPE.Genuine:
                case SDK.EMX_TYPE.EMY:
                case SDK.EMX_TYPE.EMYv2:
                case SDK.EMX_TYPE.SEC:
                    return true;
                case SDK.EMX_TYPE.EPML:
                case SDK.EMX_TYPE.EPML_Kadenz:
                case SDK.EMX_TYPE.SalesCo:
                case SDK.EMX_TYPE.MediaVendor:
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Get mecha param without cache
        /// </summary>
        /// <param name="emxId">ID of mecha param</param>
        /// <returns>Error code and mecha param</returns>
        public async Task<Result<EmxPrinterError, MechaParamInfoBase>> GetMechaParamInfoWithoutCacheAsync(uint emxId)
        {
            // Drops the interface's cached entry for this ID first, so the read that follows does
            // not return a cached value.
            PrinterIF.EP_ClearMediaInfoCache(_handle, emxId);
            return await GetMechaParamInfoAsync(emxId);
        }
        /// <summary>
        /// Get a mecha param
        /// </summary>
        /// <param name="emxId">ID of mecha param or EMX file ID</param>
        /// <returns>Error code and mecha param</returns>
        public async Task<Result<EmxPrinterError, MechaParamInfoBase>> GetMechaParamInfoAsync(uint emxId)
        {
            var ret = await GetMediaInfoIDAsync(emxId);
            // Converts the SDK struct to the app model only on success. On error Value is null, so
            // callers must check Error before using it.
            return ret.Error == EmxPrinterError.NoError ? Result.New<EmxPrinterError, MechaParamInfoBase>(EmxPrinterError.NoError, Entities.SdkValueConverter.ToAppValue(ret.Value)) : Result.New<EmxPrinterError, MechaParamInfoBase>(ret.Error, null);
        }

        /// <summary>
        /// Get a mecha param on the printer
        /// </summary>
        /// <param name="emxId">ID of mecha param or EMX file ID</param>
        /// <returns>Error code and mecha param</returns>
        public async Task<Result<EmxPrinterError, MechaParamInfoBase>> GetMechaParamInfoOnPrinterAsync(uint emxId)
        {
            var ret = await GetMediaInfoIDOnPrinterAsync(emxId);
            // Same conversion rule as GetMechaParamInfoAsync, applied to the on-printer read.
            return ret.Error == EmxPrinterError.NoError ? Result.New<EmxPrinterError, MechaParamInfoBase>(EmxPrinterError.NoError, Entities.SdkValueConverter.ToAppValue(ret.Value)) : Result.New<EmxPrinterError, MechaParamInfoBase>(ret.Error, null);
        }


        /// <summary>
        /// Enumerate All EMX File List
        /// </summary>
        /// <returns>Information of EMX files, or null if there is none</returns>
        public IEnumerable<EmxInfo> GetAllEmxInfo()
        {
            SDK.EMX_INFO_1[] values;
            SDK.EMXResult ret;

            // NoData gives null rather than an empty sequence, which is why callers use ?. on the
            // result. Any other failure throws InvalidOperationException.
            ret = SDK.EmxSdk.GetEMXInfo(Series, out values);

            switch (ret)
            {
                case SDK.EMXResult.Success:
                    break;
                case SDK.EMXResult.NoData:
                    return null;
                default:
                    throw new InvalidOperationException();
            }
            // Select is lazy, so the conversion runs again each time the result is enumerated.
            return values.Select(o => o.ToAppValue());
        }

        /// <summary>
        /// Get information of an EMX file
        /// </summary>
        /// <param name="emxId">EMX file ID</param>
        /// <returns>Information of the EMX file, or null if there is none</returns>
        public EmxInfo GetEmxInfo(uint emxId)
        {
            SDK.EMX_INFO_1[] values;
            SDK.EMXResult ret;
            // Two SDK reads: general info first, then ink densities. NoData from either gives
            // null, and other failures throw.
            ret = SDK.EmxSdk.GetEMXInfo(Series, emxId, out values);

            switch (ret)
            {
                case SDK.EMXResult.Success:
                    break;
                case SDK.EMXResult.NoData:
                    return null;
                default:
                    throw new InvalidOperationException();
            }

            SDK.EMX_INK_DENSITY_INFO_1 densityValues;
            ret = SDK.EmxSdk.GetEMXInfo(Series, emxId, out densityValues);

            switch (ret)
            {
                case SDK.EMXResult.Success:
                    break;
                case SDK.EMXResult.NoData:
                    return null;
                default:
                    throw new InvalidOperationException();
            }

            // Only the first element of the info array is used, with the two density values copied
            // onto it.
            var value = values[0].ToAppValue();
            value.InkDensityColor = (uint)densityValues.ink_density_color;
            value.InkDensityBlack = (uint)densityValues.ink_density_black;
            return value;

        }

        /// <summary>
        /// ファイルが重複登録されているかどうか判断する
        /// </summary>
        /// <param name="filePath">判定を行う元ファイルのパス</param>
        public bool IsDuplicateMedia(string filePath)
        {
            return SDK.EmxSdk.ChkDuplicateMedia(filePath);
        }

        public IEnumerable<IccProfileInfo> GetProfileInfo(uint emxId)
        {
            SDK.EMX_PROFILE_INFO_1[] value;
            // Unlike the info reads, every non-success result here, NoData included, throws
            // InvalidOperationException. The method therefore returns a sequence or throws, never
            // null.
            if (SDK.EmxSdk.GetEMXInfo(Series, emxId, out value) != SDK.EMXResult.Success)
            {
                throw new InvalidOperationException();
            }

            return value.Select(o => o.ToAppValue());
        }

        /// <summary>
        /// Get information for displaying in the media list (MediaRecord)
        /// </summary>
        /// <returns>Information for media list display (MediaRecord)</returns>
        public async Task<Result<EmxPrinterError, IEnumerable<MediaRecord>>> GetMediaRecordsAsync()
        {
            // The two bank reads run one after the other. If either fails, the whole list is
            // reported as PrinterCommError with a null value.
            var standardMediaListResult = await GetStandardMediaMechaParamListAsync();
            var userMediaListResult = await GetUserMediaMechaParamListAsync();

            if (standardMediaListResult.Error != EmxPrinterError.NoError || userMediaListResult.Error != EmxPrinterError.NoError)
            {
                return Result.New<EmxPrinterError, IEnumerable<MediaRecord>>(EmxPrinterError.PrinterCommError, null);
            }

            // Null when the SDK has no local files. Every emxInfo lookup below then yields null.
            var emxInfoList = GetAllEmxInfo();

            //　コンバート元由来と分かるものは、プリンタに存在しないものでも一覧に表示する
            var sourceLocalMediaRecords = new List<MediaRecord>();
            var userMediaRecords = new List<MediaRecord>();
            var ignoreMediaIds = new List<uint>();

            // User-bank rows are built first but not yet listed. They are inserted after the
            // standard media of the same group.
            foreach (var userMedia in userMediaListResult.Value)
            {
                var emxInfo = emxInfoList?.FirstOrDefault(o => o.ID == userMedia.MediaID);

                var record = CreateMediaRecord(userMedia, emxInfo, false);

                userMediaRecords.Add(record);
            }


            // Group of the last standard row listed. The value -1 means none yet, so the first
            // standard row is always added directly.
            var nowGroup = -1;

            foreach (var standardMedia in standardMediaListResult.Value)
            {
                // A standard entry whose ID is also in the user bank is dropped, so the media
                // appears once, as user media.
                var standardMediaIsDuplicateWithUserMedia = userMediaListResult.Value.FirstOrDefault(o => o.MediaID == standardMedia.MediaID) != null;

                if (standardMediaIsDuplicateWithUserMedia)
                {
                    // コンバートツール製の媒体は純正バンクに保存できないが、純正バンク内に入ってしまっていることがあるので無視する
                    continue;
                }

                var emxInfo = emxInfoList?.FirstOrDefault(o => o.ID == standardMedia.MediaID);

                // Non-genuine entries are left out. Their IDs are recorded so that the local-file
                // pass below does not add them back as unregistered.
                if (!standardMedia.IsPrintersGenuineMedia)
                {
                    ignoreMediaIds.Add(standardMedia.MediaID);
                    continue;
                }

                var record = CreateMediaRecord(standardMedia, emxInfo, true);

                
                // Each time the group changes, the user rows of the group just finished are placed
                // before the new standard row. Example: standard groups 1, 1, 2 with user rows in
                // groups 1 and 2 give std1, std1, user1, std2, user2.
                if (nowGroup == -1 || nowGroup == record.Group)
                {
                    // そのまま追加で問題なし
                    sourceLocalMediaRecords.Add(record);
                }
                else
                {
                    foreach (var localRecord in userMediaRecords.Where(user => user.Group == nowGroup))
                    {
                        sourceLocalMediaRecords.Add(localRecord);
                    }
                    sourceLocalMediaRecords.Add(record);
                }
                nowGroup = record.Group;

            }

            // The user rows of the last group have no later group change to trigger them, so they,
            // and any user rows not yet placed, are added after the loop.
            foreach(var localRecord in userMediaRecords.Where(user => !sourceLocalMediaRecords.Contains(user)))
            {
                // もしくり残しがあったら処理
                sourceLocalMediaRecords.Add(localRecord);
            }

            // Local files that match no listed row become rows marked IsUnregisteredOnPrinter.
            // Their parameters come from GetEmxMechaParam on the local file.
            if (emxInfoList != null)
            {
                foreach (var emxInfo in emxInfoList)
                {
                    if (sourceLocalMediaRecords?.FirstOrDefault(o => o.ID == emxInfo.ID) == null &&
                        !ignoreMediaIds.Contains(emxInfo.ID))
                    {
                        var mechaParamResult = this.GetEmxMechaParam(emxInfo.ID);
                        if (mechaParamResult.Error != EmxPrinterError.NoError) continue;
                        var record = CreateMediaRecord(mechaParamResult.Value, emxInfo, false);
                        record.IsUnregisteredOnPrinter = true;
                        sourceLocalMediaRecords.Add(record);
                    }
                }
            }

            // OrderBy is stable, so rows with equal sort values keep the group-merged order built
            // above.
            var recordList = sourceLocalMediaRecords.OrderBy(o => o.MediaCategorySortingValue).ToList();

            return Result.New<EmxPrinterError, IEnumerable<MediaRecord>>(EmxPrinterError.NoError, recordList.AsEnumerable());
        }

        /// <summary>
        /// Get information for displaying in the media list (MediaRecord)
        /// </summary>
        /// <returns>Information for media list display (MediaRecord)</returns>
        public async Task<Result<EmxPrinterError, IEnumerable<MediaRecord>>> GetExportableMediaRecordsAsync()
        {
            // Builds the same merged list as GetMediaRecordsAsync, then keeps only rows whose
            // CanExport is true.
            var standardMediaListResult = await GetStandardMediaMechaParamListAsync();
            var userMediaListResult = await GetUserMediaMechaParamListAsync();

            if (standardMediaListResult.Error != EmxPrinterError.NoError || userMediaListResult.Error != EmxPrinterError.NoError)
            {
                return Result.New<EmxPrinterError, IEnumerable<MediaRecord>>(EmxPrinterError.PrinterCommError, null);
            }

            // Null when there are no local files, which leaves emxInfo null for every row below.
            var emxInfoList = GetAllEmxInfo();

            //　コンバート元由来と分かるものは、プリンタに存在しないものでも一覧に表示する
            var sourceLocalMediaRecords = new List<MediaRecord>();
            var userMediaRecords = new List<MediaRecord>();
            var ignoreMediaIds = new List<uint>();

            // User rows wait here until the standard walk reaches a change in group.
            foreach (var userMedia in userMediaListResult.Value)
            {
                var emxInfo = emxInfoList?.FirstOrDefault(o => o.ID == userMedia.MediaID);

                var record = CreateMediaRecord(userMedia, emxInfo, false);

                userMediaRecords.Add(record);

            }


            var nowGroup = -1;

            // Same walk as the display list: duplicates of user media are dropped and non-genuine
            // IDs are set aside.
            foreach (var standardMedia in standardMediaListResult.Value)
            {
                var standardMediaIsDuplicateWithUserMedia = userMediaListResult.Value.FirstOrDefault(o => o.MediaID == standardMedia.MediaID) != null;

                if (standardMediaIsDuplicateWithUserMedia)
                {
                    // コンバートツール製の媒体は純正バンクに保存できないが、純正バンク内に入ってしまっていることがあるので無視する
                    continue;
                }

                var emxInfo = emxInfoList?.FirstOrDefault(o => o.ID == standardMedia.MediaID);

                if (!standardMedia.IsPrintersGenuineMedia)
                {
                    ignoreMediaIds.Add(standardMedia.MediaID);
                    continue;
                }

                var record = CreateMediaRecord(standardMedia, emxInfo, true);


                // A change in group inserts the finished group's user rows ahead of the new
                // standard row.
                if (nowGroup == -1 || nowGroup == record.Group)
                {
                    // そのまま追加で問題なし
                    sourceLocalMediaRecords.Add(record);
                }
                else
                {
                    foreach (var localRecord in userMediaRecords.Where(user => user.Group == nowGroup))
                    {
                        sourceLocalMediaRecords.Add(localRecord);
                    }
                    sourceLocalMediaRecords.Add(record);
                }
                nowGroup = record.Group;

            }

            // Adds the user rows of the final group, which no later change would trigger, and any
            // user rows not yet placed.
            foreach (var localRecord in userMediaRecords.Where(user => !sourceLocalMediaRecords.Contains(user)))
            {
                // もしくり残しがあったら処理
                sourceLocalMediaRecords.Add(localRecord);
            }

            // Local-only files are appended as unregistered, except IDs set aside as non-genuine.
            if (emxInfoList != null)
            {
                foreach (var emxInfo in emxInfoList)
                {
                    if (sourceLocalMediaRecords?.FirstOrDefault(o => o.ID == emxInfo.ID) == null &&
                        !ignoreMediaIds.Contains(emxInfo.ID))
                    {
                        var mechaParamResult = this.GetEmxMechaParam(emxInfo.ID);
                        if (mechaParamResult.Error != EmxPrinterError.NoError) continue;
                        var record = CreateMediaRecord(mechaParamResult.Value, emxInfo, false);
                        record.IsUnregisteredOnPrinter = true;
                        sourceLocalMediaRecords.Add(record);
                    }
                }
            }

            // Sorted by MediaCategoryName in descending order rather than by the sort value.
            // OrderByDescending is stable, so ties keep the merged order.
            var recordList = sourceLocalMediaRecords
                .Where(o => o.CanExport)
                .OrderByDescending(o => o.MediaCategoryName)
                .ToList();

            return Result.New<EmxPrinterError, IEnumerable<MediaRecord>>(EmxPrinterError.NoError, recordList.AsEnumerable());
        }

        /// <summary>
        /// Gets available media id.
        /// </summary>
        /// <param name="isStandardMedia">If it is true, get standard media. If it is false, get user media.</param>
        /// <returns>Media IDs, or null if the printer cannot provide them</returns>
        private async Task<IEnumerable<uint>> GetMediaIdListAsync(bool isStandardMedia)
        {
            // Maps the SDK error first. Communication errors and an unsupported standard bank give
            // null, which callers treat as not known to be present. Any other error throws
            // InvalidOperationException.
            var ret = isStandardMedia ? await PrinterIF.EP_GetStandardMediaSummaryAsync(_handle) : await PrinterIF.EP_GetUserMediaSummaryAsync(_handle);
            switch (ToEmxPrinterError(ret.Error))
            {
                case EmxPrinterError.NoError:
                    return ret.Value;
                case EmxPrinterError.PrinterCommError:
                case EmxPrinterError.StandardBankUnSupported:
                    return null;
                default:
                    throw new InvalidOperationException();
            }
        }

        public async Task<int> GetUserMediaBankAllCountAsync()
        {
            var result = await PrinterIF.EP_GetMediaSummaryAsync(_handle);
            // Counts every entry in the summary. Any error gives 0, the same as an empty bank.
            return result.Error == SDK.EP_Error.NoError ? result.Value.Count() : 0;
        }

        public async Task<int> GetUserMediaBankCountAsync()
        {
            var result = await PrinterIF.EP_GetRegisteredMediaSummaryAsync(_handle);
            // Counts only the non-zero entries of the registered summary. Any error gives 0.
            return result.Error == SDK.EP_Error.NoError ? result.Value.Count( n => n != 0) : 0;
        }

        public bool CanDistributeIccProfile(uint emxId)
        {
            var NGCount = true;
            // GetProfileInfo throws if the read fails. Otherwise the first profile whose file path
            // fails ChkDistributableICC makes the result false, and no profiles at all gives true.
            IEnumerable<IccProfileInfo> profileInfoArray = this.GetProfileInfo(emxId);
            if(profileInfoArray != null)
            {
                foreach (var profileInfo in profileInfoArray)
                {
                    if (!SDK.EmxSdk.ChkDistributableICC(profileInfo.Path))
                    {
                        return NGCount = false;
                    }
                }
            }
            return NGCount;
        }

        public bool CheckOriginalTypeTag(string filePath)
        {
            bool check = false;
            // A null path returns false without calling the SDK.
            if (filePath != null)
            {
                check = SDK.EmxSdk.ChkOrgType(filePath);
            }
            return check;
        }

        /// <summary>
        /// Get printer information
        /// </summary>
        public async Task<PrinterInfoBase> GetStatusAsync()
        {
            return null;
        }

        /// <summary>
        /// EMXファイルの機種情報
        /// </summary>
        /// <param name="filePath">EMXファイルパス</param>
        /// <returns>
        /// emxIDを返す
        /// </returns>
        public uint GetEmxID(string filePath)
        {
            // Reads only the media ID from the file's common header.
            SDK.CPBCommon emxCPB = new SDK.CPBCommon();
            SDK.EmxSdk.GetCPBCommon(filePath, out emxCPB);
            return emxCPB.MediaID;
        }

        public string GetEmxSeries(string filePath)
        {
            SDK.CPBCommon emxCPB = new SDK.CPBCommon();
            // Both SDK results are compared with 0 as the success value. Any failure returns null.
            if (SDK.EmxSdk.GetCPBCommon(filePath, out emxCPB) == 0)
            {
                string name;
                if (SDK.EmxSdk.GetEMXSeriesName(emxCPB.Model, out name) == 0)
                {
                    return name;
                }
            }
            return null;
        }

        public uint GetBaseID(string filepath)
        {
            // Passes the path straight to the SDK and returns its value unchanged.
            return SDK.EmxSdk.GetBaseID(filepath);
        }

        public void Dispose()
        {
        }
        #endregion インスタンスメソッド

        #region クラスメソッド
        public IEmxPrinter CreateEmxPrinter(string series)
        {
            // Builds a printer of the given series with no name or serial. The factory still gets
            // a null queue name, DisplayName becomes "()", and an unknown series returns null.
            return Create(null, series, null);
        }

        public async Task<EmxPrinterError> ExportAsync(uint emxId, string vendor, string outPath)
        {
            // Reads fresh mecha parameters. For user-calibrated media the local file is rewritten
            // with them first, then the export writes to outPath with the vendor name. Every
            // failure throws EmxPrinterException instead of returning an error code.
            var mechaParamInfoResult = await GetMechaParamInfoWithoutCacheAsync(emxId);
            if (mechaParamInfoResult.Error != EmxPrinterError.NoError)
            {
                // Any read failure is reported as StandardBankUnSupported, whatever the underlying
                // error was.
                throw new EmxPrinterException(EmxPrinterError.StandardBankUnSupported);
            }

            SDK.EMX_PROFILE_INFO_1[] iccProfilesInfo;
            if (SDK.EmxSdk.GetEMXInfo(Series, emxId, out iccProfilesInfo) != SDK.EMXResult.Success)
            {
                throw new EmxPrinterException(EmxPrinterError.FudaInoperativeInstaller);
            }

            SDK.EMX_INFO_1 emxInfo;

            if (this.GetMediaType(emxId) == MediaType.UserCaliblated)
            {
                // Saves the parameters just read from the printer into the local file before
                // export, so the exported file matches the printer.
                if (SDK.EmxSdk.EditEMXFile(Series, emxId, mechaParamInfoResult.Value.ToPrinterValue(), null, iccProfilesInfo, out emxInfo) != SDK.EMXResult.Success)
                {
                    throw new EmxPrinterException(EmxPrinterError.NotEmxMedia);
                }
            }
            else
            {
                // Other media types keep their local file as it is and only read its stored info.
                SDK.EMX_INFO_1[] emxInfoArray;
                if (SDK.EmxSdk.GetEMXInfo(Series, emxId, out emxInfoArray) != SDK.EMXResult.Success)
                {
                    throw new EmxPrinterException(EmxPrinterError.FudaInoperativeInstaller);
                }

                emxInfo = emxInfoArray[0];
            }

            SDK.EMXResult result = SDK.EmxSdk.ExportEMXFile(Series, emxId, mechaParamInfoResult.Value.ToPrinterValue(), iccProfilesInfo, vendor, outPath);

            if (result != SDK.EMXResult.Success)
            {
                // A missing ID becomes FudaNotExists; every other export failure becomes
                // NotEmxMedia.
                if (result == SDK.EMXResult.NotFoundEMXID)
                {
                    throw new EmxPrinterException(EmxPrinterError.FudaNotExists);
                }

                throw new EmxPrinterException(EmxPrinterError.NotEmxMedia);
            }

            return ToEmxPrinterError(SDK.EP_Error.NoError);
        }
        public Task<EmxPrinterError> RegisterAsync(Stream emxStream)
        {
            // Registers with forceUpdate true, so the printer is written even when the ID is
            // already listed.
            return this.RegisterOnlyEmxMediaAsync(emxStream, true);
        }

        public Task<EmxPrinterError> ImportOnlyAsync(Stream emxStream, ObservableCollection<IEmxPrinter> printers, bool isForceImport, bool isOverwrite = false)
        {
            // forceUpdate is fixed to true and the bank number to 0; the other flags pass through.
            return this.ImportOnlyEmxMediaAsync(emxStream, printers, isForceImport, true, 0, isOverwrite);
        }

        public bool ConformForceImport(List<string> mediaList)
        {
            bool check = false;
            string mediaName = "";
            // Builds the file-name list with each name on its own CRLF-ended line for the
            // {{MediaFile}} placeholder. The result is true only when the user presses OK.
            foreach (var list in mediaList)
            {
                mediaName += Path.GetFileName(list);
                mediaName += "\r\n";
            }
            if (MessageBox.Show(Properties.Resources.Str_Message_MediaManagement_ConfirmOverwriteImportMedia.Replace("{{MediaFile}}", mediaName), "Confirmation", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                check = true;
            }
            return check;
        }
        public void ConformAllICCProfileMissing(string mediaName)
        {
            // Shows the file name, not the full path, in place of {{MediaName}}.
            MessageBox.Show(Properties.Resources.Str_Message_MediaManagement_ErrorAllICCProfileMissingMultipleImport.Replace("{{MediaName}}", Path.GetFileName(mediaName)), "", MessageBoxButton.OK);
        }


        /// <summary>
        /// Enumerate Connected Printer List
        /// </summary>
        /// <returns>Array of connected printers</returns>
        public static SDK.DEVICE_INFO_1[] EnumDeviceList()
        {
            SDK.DEVICE_INFO_1[] array;
            // Driver-only mode enumerates through the driver. PrinterNotExists is accepted, and
            // the array is returned as the call left it; other errors throw
            // InvalidOperationException.
            SDK.EP_Error err = ActionMode == ActionMode.DriverOnly ? PrinterIF.EP_GetDeviceListToDriverOnly(out array) : PrinterIF.EP_GetDeviceList(out array);

            if (err != SDK.EP_Error.NoError && err != SDK.EP_Error.PrinterNotExists)
            {
                throw new InvalidOperationException();
            }
            return array;
        }

        public static async Task<SDK.DEVICE_INFO_1[]> EnumDeviceListAsync()
        {
            // Same rule as EnumDeviceList: PrinterNotExists passes, and any other error throws
            // InvalidOperationException.
            var result = ActionMode == ActionMode.DriverOnly ? await PrinterIF.EP_GetDeviceListToDriverOnlyAsync() : await PrinterIF.EP_GetDeviceListAsync();
            if (result.Error != SDK.EP_Error.NoError && result.Error != SDK.EP_Error.PrinterNotExists)
            {
                throw new InvalidOperationException();
            }
            return result.Value;
        }

        public static SDK.SERIAL_LIST[] EnumSerialNoList()
        {
            SDK.SERIAL_LIST[] array;
            // Unlike the async variant, the error code is not checked; the array is returned as
            // the call left it.
            PrinterIF.EP_GetSerialNoList(out array);
            return array;
        }

        public static async Task<SDK.SERIAL_LIST[]> EnumSerialNoListAsync()
        {
            // PrinterNotExists is accepted like success. Import relies on the returned value for
            // its serial check.
            var result = await PrinterIF.EP_GetSerialNoListAsync();
            if (result.Error != SDK.EP_Error.NoError && result.Error != SDK.EP_Error.PrinterNotExists)
            {
                throw new InvalidOperationException();
            }
            return result.Value;
        }

        /// <summary>
        /// Create EmxPrinter instance
        /// </summary>
        /// <param name="name">DeviceName in DEVICE_INFO</param>
        /// <param name="series">Series in DEVICE_INFO</param>
        /// <returns>EmxPrinter instance</returns>
        public static EmxPrinter Create(string name, string series, string serial)
        {
            // Stays null when the series matches none of the constants, so callers must handle a
            // null result.
            EmxPrinter printer = null;
            switch (series)
            {
                case SCP7500:
                case SCP9500:
                    printer = new EmxPrinterP75(name, series, serial);
                    break;
                case SCP900:
                case SCPX1VL:
                case SCP700:
                case SCPX1V:
                    printer = new EmxPrinterP900(name, series, serial);
                    break;
                case SCP8500D:
                case SCT7700D:
                case SCP6500:
                case SCP6500D:
                case SCT3700:
                case SCT3700D:
                case SCT5700D:
                case SCP8500DL:
                case SCT7700DL:
                case SCT5700DM:
                case SCP8500DM:
                case SCT7700DM:
                    printer = new EmxPrinterP85(name, series, serial);
                    break;
                case SCT7600D_CMYK:
                case SCT7600D_CMYKLcLm:
                case SCT5600D_CMYK:
                case SCT5600D_CMYKLcLm:
                case SCT5600DM_CMYK:
                case SCT5600DM_CMYKLcLm:
                case SCP11000D:
                    printer = new EmxPrinterP110(name, series, serial);
                    break;
                case SCP5300:
                    printer = new EmxPrinterP53(name, series, serial);
                    break;
                case SCP20500:
                    printer = new EmxPrinterP205(name, series, serial);
                    break;
                case SCP7300:
                    printer = new EmxPrinterP73(name, series, serial);
                    break;
                // SCP9300 builds the same subclass as SCP7300.
                case SCP9300:
                    printer = new EmxPrinterP73(name, series, serial);
                    break;
            }
            return printer;
        }

        protected static EmxPrinterError ToEmxPrinterError(SDK.EP_Error self)
        {
            // Folds SDK errors into app errors. Invalid parameters join OtherError, several
            // device-side failures including PrinterNotExists become PrinterCommError, and
            // anything unlisted becomes UnknownError. GetMediaIdListAsync relies on
            // PrinterCommError to return null instead of throwing.
            switch (self)
            {
                case SDK.EP_Error.NoError:
                    return EmxPrinterError.NoError;
                case SDK.EP_Error.OtherError:
                case SDK.EP_Error.InvalidParam:
                    return EmxPrinterError.OtherError;
                case SDK.EP_Error.NoMemory:
                    return EmxPrinterError.NoMemory;
                case SDK.EP_Error.ShmError:
                case SDK.EP_Error.PrinterNotSupportCMD:
                case SDK.EP_Error.OtherPrinter:
                case SDK.EP_Error.KenzMediaIDError:
                case SDK.EP_Error.PrinterNotExists:
                    return EmxPrinterError.PrinterCommError;
                case SDK.EP_Error.DevNotExists:
                    return EmxPrinterError.DriveBankMediaExists;
                default:
                    return EmxPrinterError.UnknownError;
            }
        }

        #endregion クラスメソッド

        #region クラスプロパティ
        public static string EmaLibPath
        {
            // Passed with EmaLibPath32 to every sync call. Both stay null unless the host sets
            // them.
            get { return m_emxLibPath; }
            set
            {
                m_emxLibPath = value;
            }
        }

        public static string EmaLibPath32
        {
            get { return m_emxLibPath32; }
            set
            {
                m_emxLibPath32 = value;
            }
        }
        #endregion クラスプロパティ

        #region フィールド

        /// <summary>
        /// EMXが格納されたパス
        /// </summary>
        private static string m_emxLibPath = null;
        /// <summary>
        /// EMXが格納されたパス（32bitアプリ）
        /// </summary>
        private static string m_emxLibPath32 = null;
        #endregion
    }
}
