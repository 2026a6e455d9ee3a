/*
 * Manages media definitions for a family of printers by combining a static printer interface, a
 * per-queue media sync service and the static EmxSdk, which holds media (EMX) files in local
 * storage. Initialize must set the static printer interface, sync factory and action mode before
 * any printer is created, because the constructor reads the factory. The usual sequence is Create,
 * then OpenPrinter to get the handle that most printer calls use, then register, import, clone,
 * export or list media. In DriverOnly mode the printer handle is bypassed and media go to the
 * driver by queue name. Results are reported as EmxPrinterError values, and some methods throw
 * instead.
 */
using MediaAssistant.Core.Entities;
using MediaAssistant.Core.Services;
using MediaAssistant.Core.Services.LoggerService;
using MediaAssistant.Core.UseCases.MediaManagement;
using MediaAssistant.Printers.Entities;
using MediaAssistant.Printers.Properties;
using MediaAssistant.Printers.SDK;
using MediaAssistant.Printers.Services.MediaSyncService;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace MediaAssistant.Printers
{
  /// <summary>
  /// Base class for printer models; Create picks the subclass from the series string, and
  /// subclasses supply the bank reads, the record builder and the storage parameter lookup.
  /// </summary>
  public abstract class EmxPrinter : IEmxPrinter, IDisposable
  {
    #region constant
    /// <summary>
    /// Serial value that means no serial is known; the constructor leaves it out of DisplayName,
    /// and the import checks skip serial matching when a medium carries it.
    /// </summary>
    public const string UnknownSerialNumber = "0000000000" ;
    /// <summary>
    /// Series strings matched in Create to choose the subclass; they must equal the series text the
    /// caller passes exactly.
    /// </summary>
    public const string SCP7500             = "SC-P7500 Series";
    public const string SCP9500             = "SC-P9500 Series";
    public const string SCP900              = "SC-P900 Series";
    public const string SCPX1VL             = "SC-PX1VL";
    public const string SCP700              = "SC-P700 Series";
    public const string SCPX1V              = "SC-PX1V";
    public const string SCP8500D            = "SC-P8500D Series";
    public const string SCT7700D            = "SC-T7700D Series";
    public const string SCP6500             = "SC-P6500 Series";
    public const string SCP6500D            = "SC-P6500D Series";
    public const string SCT3700             = "SC-T3700 Series";
    public const string SCT3700D            = "SC-T3700D Series";
    public const string SCT5700D            = "SC-T5700D Series";
    public const string SCP8500DL           = "SC-P8500DL Series";
    public const string SCT7700DL           = "SC-T7700DL Series";
    public const string SCT5700DM           = "SC-T5700DM Series";
    public const string SCP8500DM           = "SC-P8500DM Series";
    public const string SCT7700DM           = "SC-T7700DM Series";
    public const string SCT7600D_CMYK       = "SC-T7600D SeriesCMYK";
    public const string SCT7600D_CMYKLcLm   = "SC-T7600D SeriesCMYKLcLm";
    public const string SCT5600D_CMYK       = "SC-T5600D SeriesCMYK";
    public const string SCT5600D_CMYKLcLm   = "SC-T5600D SeriesCMYKLcLm";
    public const string SCT5600DM_CMYK      = "SC-T5600DM SeriesCMYK";
    public const string SCT5600DM_CMYKLcLm  = "SC-T5600DM SeriesCMYKLcLm";
    public const string SCP11000D           = "SC-P11000D Series";
    public const string SCP5300             = "SC-P5300 Series";
    public const string SCP20500            = "SC-P20500 Series";
    /// <summary>
    /// Limit on a media name in UTF-8 bytes, not characters, applied before a name is written to
    /// the printer or driver and when a clone suffix is added.
    /// </summary>
    private readonly int MaxMediaNameBytes  = 60;
    /// <summary>
    /// Suffix added to a cloned medium's name; it is 6 UTF-8 bytes, which AppendSuffixToMediaName
    /// reserves when trimming.
    /// </summary>
    private readonly string CloneMediaSuffix = "(Copy)";
    #endregion constant

    #region semi public field

    /// <summary>ドライバ専用動作モード</summary>
    public static ActionMode ActionMode  = ActionMode.Normal ;
    #endregion semi public field

    #region private field
    /// <summary>
    /// Marker appended by ToEllipsisAtBytes; its 3 UTF-8 bytes are subtracted from the budget
    /// before trimming, so the marked result still fits.
    /// </summary>
    private static readonly string Ellipsis = "...";
    #endregion private field

    #region protected filed
    /// <summary>
    /// Handle from EP_OpenPrinter; a positive value means open, and ClosePrinter resets it to 0;
    /// ImportOnlyEmxMediaAsync skips the printer write while it is 0.
    /// </summary>
    protected int _handle ;
    protected IMediaSyncService _mediaSyncService ;
    /// <summary>
    /// Shared by every instance and set only through Initialize; all static device enumeration also
    /// goes through it.
    /// </summary>
    protected static IPrinterInterface PrinterIF ;
    /// <summary>
    /// Read in the constructor, so Initialize has to run before any printer is constructed or the
    /// constructor fails on a null factory.
    /// </summary>
    protected static IMediaSyncServiceFactory MediaSyncFactory;
    #endregion private filed

    #region custom
    /// <summary>
    /// Removes whole text elements from the end, so a surrogate pair or combining sequence is never
    /// split, until the UTF-8 size fits. Example: "あいう" is 9 bytes; with a limit of 7 one element
    /// is dropped, giving "あい" at 6 bytes.
    /// </summary>
    public static string LeftAtBytes(string org, int bytes)
    {
      string result = org;
      var si = new System.Globalization.StringInfo(org);
      int caret = si.LengthInTextElements;
      // The size is checked before the first trim, so a string already within the limit is
      // returned unchanged.
      while (System.Text.Encoding.UTF8.GetByteCount(result) > bytes)
      {
        result = si.SubstringByTextElements(0, --caret);
      }
      return result;
    }
    /// <summary>
    /// Shortens a string to at most the given number of UTF-8 bytes, ending it with "..." only when
    /// trimming was needed.
    /// </summary>
    public static string ToEllipsisAtBytes(string org, int bytes)
    {
      if (System.Text.Encoding.UTF8.GetByteCount(org) <= bytes) return org;
      // Example: a 70-byte ASCII name with a limit of 60 becomes its first 57 characters plus
      // "...", exactly 60 bytes.
      return LeftAtBytes(org, bytes - System.Text.Encoding.UTF8.GetByteCount(Ellipsis)) + Ellipsis;
    }

    /// <summary>
    /// Sets the state shared by all printers; a later call replaces it for every instance at once,
    /// including the mode that the static enumerators check.
    /// </summary>
    public static void Initialize(IPrinterInterface printerIF, IMediaSyncServiceFactory mediaSyncFactory, ActionMode mode)
    {
      PrinterIF = printerIF;
      MediaSyncFactory = mediaSyncFactory;
      ActionMode = mode;
    }
    
    /// <summary>
    /// The queue name, followed by the serial in parentheses unless the serial is the unknown
    /// value.
    /// </summary>
    public string DisplayName { get; private set; }
    public string QueueName   { get; private set; }
    public string Series      { get; private set; }
    /// <summary>
    /// Null unless a subclass overrides it.
    /// </summary>
    public virtual string QueryParam { get; } = null;
    public string SerialNumber { get; private set; }
    /// <summary>
    /// True only when the factory produced a sync service for this queue; SyncMediaAsync treats a
    /// printer without one as already in sync.
    /// </summary>
    public bool IsDriverSupported => (_mediaSyncService != null);

    #endregion custom

    #region abstract
    /// <summary>
    /// Series name that stored media must report for RegisterOnlyEmxMediaAsync to accept them; it
    /// is compared with EmxInfo.Series, not with Series.
    /// </summary>
    public abstract string EmxSeries { get; }
    #endregion abstract

    #region abstract protected
    /// <summary>
    /// The standard and user bank lists read by GetMediaRecordsAsync and
    /// GetExportableMediaRecordsAsync; an error in either makes those methods report
    /// PrinterConnection.
    /// </summary>
    protected abstract Task<Result<EmxPrinterError, CPBCommon[]>> GetStandardMediaMechaParamListAsync();
    protected abstract Task<Result<EmxPrinterError, CPBCommon[]>> GetUserMediaMechaParamListAsync();
    /// <summary>
    /// Single-medium reads behind GetMechaParamInfoAsync and GetMechaParamInfoOnPrinterAsync; their
    /// CPBCommon is converted with ToAppValue only on NoError.
    /// </summary>
    protected abstract Task<Result<EmxPrinterError, CPBCommon>> GetMediaInfoIDAsync(uint emxId);
    protected abstract Task<Result<EmxPrinterError, CPBCommon>> GetMediaInfoIDOnPrinterAsync(uint emxId);
    protected abstract Task<Result<EmxPrinterError, CPBCommon>> GetStandardMediaMechaParamAsync(uint emxId);
    protected abstract Task<Result<EmxPrinterError, CPBCommon>> GetUserMediaMechaParamAsync(uint emxId);
    #endregion abstract protected

    #region abstract public
    /// <summary>
    /// Reads a medium's parameters by ID; every register and import path calls it after the SDK
    /// step, and its error is returned as is.
    /// </summary>
    public abstract Result<EmxPrinterError, CPBCommon> GetEmxMechaParam(uint emxId);
    /// <summary>
    /// Builds a list row; the flag tells whether the parameters came from the standard bank.
    /// </summary>
    protected abstract MediaRecord CreateMediaRecord(CPBCommon mechaParam, EmxInfo emxInfo, bool isStandardMedia);
    /// <summary>
    /// Writes edited parameters and ICC profiles for a medium and returns an ID.
    /// </summary>
    public abstract Task<Result<EmxPrinterError, uint?>> EditMediaAsync(uint emxId, MechaParamInfoBase mechaParam, IEnumerable<IccProfileInfo> profiles, ProfileTypes? targetProfileType, bool isOnPrinterMedia);
    #endregion abstract public

    /// <summary>
    /// Example: name "Q1" with serial "1234567890" gives DisplayName "Q1(1234567890)", while
    /// QueueName stays "Q1" and is what the printer interface and sync service are keyed by.
    /// </summary>
    public EmxPrinter(string name, string series, string serial)
    {
      if (serial != UnknownSerialNumber) DisplayName = name + "(" + serial + ")";
      else DisplayName = name;
      QueueName = name;
      Series = series;
      SerialNumber = serial;
      // The factory may return null, which IsDriverSupported and SyncMediaAsync check.
      _mediaSyncService = MediaSyncFactory.Create(QueueName);
    }

    public bool OpenPrinter()
    {
      // In DriverOnly mode no handle is opened and _handle stays as it was, so handle-based calls
      // should not be expected to reach a device in that mode.
      if (ActionMode == ActionMode.DriverOnly) return true ;
      _handle = PrinterIF.EP_OpenPrinter(QueueName);
      // A handle of 0 or below counts as failure.
      return (_handle > 0);
    }

    /// <summary>
    /// Hook for subclasses; the base does nothing and reports success.
    /// </summary>
    public virtual async Task<bool> InitalizeAsync()
    {
      return true;
    }
    /// <summary>
    /// Success is a 0 return from the interface; only then is the handle cleared, so after a failed
    /// close it keeps the old value.
    /// </summary>
    public bool ClosePrinter()
    {
      if (PrinterIF.EP_ClosePrinter(_handle) == 0)
      {
        _handle = 0;
        return true;
      }
      return false;
    }

    /// <summary>
    /// Syncs media through the sync service, either always (forceSync) or only when the printer
    /// reports a media change, and makes up to two attempts.
    /// </summary>
    public async Task<bool> SyncMediaAsync(bool forceSync = false)
    {
      if (_mediaSyncService == null) return true; //同期メディアがないプリンタはfalseにするとエラー表示を出してしまうのでtrueにする
      if(ActionMode == ActionMode.DriverOnly) return await _mediaSyncService.SyncMediaAsync();
      // Two passes; a pass is spent only when the printer reports no registered media parameters,
      // after which a status query runs before the next check.
      int retry = 2;
      while (retry > 0)
      {
        // Only when parameters are registered on the printer does any sync happen; otherwise the
        // loop falls through to the status query.
        if (await PrinterIF.EP_IsMechaParamInfoRegisteredAsync(_handle))
        {
          if (forceSync )
          {
            return (await _mediaSyncService.SyncMediaAsync());
          }
          else
          {
            // Change stamp from the printer; empty or null means nothing changed, so the sync is
            // skipped and counted as success.
            string changed_dt = await PrinterIF.EP_IsMediaChangedAsync(_handle);
            if (string.IsNullOrEmpty(changed_dt))
            {
              LoggerService.GetLogger().Info(string.Format("Skip ConvertTool: QueueName={0}", QueueName));
              return true;
            }
            // A failed sync leaves the loop and returns false without recording the stamp, so the
            // same change is seen again on the next call.
            if (!(await _mediaSyncService.SyncMediaAsync()))
            {
              break;
            }
            // The stamp is written back only after a successful sync, and the result is true only
            // if that write reports NoError.
            return (await PrinterIF.EP_UpdateMediaChangedInfoAsync(_handle, changed_dt) == EP_Error.NoError);
          }
        }
        // The status result is not read; after the second pass with no registered parameters the
        // method returns false.
        await PrinterIF.EP_GetStatusAsync(_handle);
        retry--;
      }
      return false;
    }

    /// <summary>
    /// Stores an EMX file through the SDK and writes its parameters to the printer's bank, or to
    /// the driver in DriverOnly mode. Already stored files are accepted, so this also refreshes a
    /// printer from storage.
    /// </summary>
    public async Task<EmxPrinterError> RegisterEmxMediaAsync(Stream emxStream, ObservableCollection<IEmxPrinter> printers, bool isForceImport = false, bool forceUpdate = true, int dummyBankNo = 0)
    {
      // The SDK works by file path, so the stream must be a FileStream; any other stream throws
      // InvalidDataException.
      var ms = emxStream as FileStream;
      if (ms == null) throw new InvalidDataException();
      string filepath = ms.Name ;


      CPBCommon cpb;
      if (EmxSdk.GetCPBCommon(filepath,out cpb) != EMXResult.OK ) return EmxPrinterError.GetCPBCommon;
      // The source printer check runs only for EMY media from a known, non-empty serial that
      // matches no printer in the given collection, unless isForceImport is set; a null collection
      // skips it.
      if (printers != null 
        && ! isForceImport 
        && EmxSdk.GetEMXType(cpb.Model, cpb.MediaID) == EMX_TYPE.EMY 
        && cpb.SerialNumber != "" 
        && cpb.SerialNumber != UnknownSerialNumber 
        && ! printers.Any(o => o.SerialNumber == cpb.SerialNumber) )
      {
        // Falls back to all serials the interface reports; if the medium's serial is still not
        // among them, the user is told and the import stops.
        string[] deviceSerialNoList = (await EnumSerialNoListAsync()).Select(o=>Encoding.UTF8.Decode(o.serial)).ToArray();
        if ( !deviceSerialNoList.Any(o => o == cpb.SerialNumber ) )
        {
          LoggerService.GetLogger().Info(string.Format("Serial number is not match: {0}", cpb.SerialNumber));
          MessageBox.Show(Resources.Str_Message_Common_ErrorImportSrcPrinterOfflineForWin.Replace("{{SerialNumber}}",cpb.SerialNumber),Resources.Str_Common_App_Name);
          return EmxPrinterError.ImportSrcPrinterOffline;
        }
      }

      EMX_INFO_1 emxInfo;
      // Both already-registered results count as success here, so re-importing a stored file
      // continues to the printer write.
      EMXResult result = EmxSdk.SetEMYv2File(filepath, out emxInfo, isForceImport);
      switch (result)
      {
        case EMXResult.OK:
        case EMXResult.AlreadyRegistered:
        case EMXResult.EMYv2AlreadyRegistered:
          break;
        case EMXResult.InvalidFormat:
          return EmxPrinterError.SetMedia;
        default:
          return EmxPrinterError.Unknown;
      }
      // This type check uses the stored ID and this printer's series, so it runs after the file
      // has been stored.
      if (EmxSdk.GetEMXType(Series, emxInfo.id) == EMX_TYPE.EPML_Kadenz)
      {
        return EmxPrinterError.NotSupportedEpml;
      }
      // With forceUpdate false the write is skipped when the user bank already lists the ID; a
      // null list from a connection or not-found error means no skip.
      if (ActionMode != ActionMode.DriverOnly && ! forceUpdate)
      {
        IEnumerable<uint> ids = await GetMediaIdListAsync(false);
        if (ids != null && ids.Any(o => o == emxInfo.id)) return EmxPrinterError.NoError;
      }
      // Parameters are read back by the stored ID, so the printer receives what storage holds, not
      // the raw file contents.
      var result_mecha = GetEmxMechaParam(emxInfo.id);
      if (result_mecha.Error != EmxPrinterError.NoError) return result_mecha.Error;
      // MediaName is a byte array: it is decoded, cut to 60 UTF-8 bytes with "...", and encoded
      // back with the array's own length passed in.
      result_mecha.Value.MediaName = Encoding.UTF8.Encode(ToEllipsisAtBytes(Encoding.UTF8.Decode(result_mecha.Value.MediaName), MaxMediaNameBytes), result_mecha.Value.MediaName.GetUpperBound(0) + 1);
      EP_Error result_generic = EP_Error.NoError;
      // Driver-only writes are addressed by queue name and bank number, printer writes by handle;
      // either result is mapped by ToEmxPrinterError.
      if (ActionMode == ActionMode.DriverOnly)
      {
        result_generic = await PrinterIF.EP_EditMediaInfoToDriverOnlyAsync(QueueName, dummyBankNo, emxInfo.id, result_mecha.Value);
      }
      else
      {
        result_generic = await PrinterIF.EP_EditMediaInfoIDAsync(_handle, emxInfo.id, result_mecha.Value);
      }
      return ToEmxPrinterError( result_generic ) ;
    }
    /// <summary>
    /// Like RegisterEmxMediaAsync, but rejects the unsupported type before storing, reports an
    /// already stored file as AlreadyRegistered unless the SDK is told to overwrite, and updates
    /// the printer only when a handle is open.
    /// </summary>
    public async Task<EmxPrinterError> ImportOnlyEmxMediaAsync(Stream emxStream, ObservableCollection<IEmxPrinter> printers, bool isForceImport = false, bool forceUpdate = true, int dummyBankNo = 0,bool isOverwrite=false)
    {
      var ms = emxStream as FileStream;
      if (ms == null) throw new InvalidDataException();
      string filepath = ms.Name;

      CPBCommon cpb;
      if (EmxSdk.GetCPBCommon(filepath,out cpb) != EMXResult.OK ) return EmxPrinterError.GetCPBCommon;
      if (printers != null
        && !isForceImport
        && EmxSdk.GetEMXType(cpb.Model, cpb.MediaID) == EMX_TYPE.EMY
        && cpb.SerialNumber != ""
        && cpb.SerialNumber != UnknownSerialNumber
        && !printers.Any(o => o.SerialNumber == cpb.SerialNumber))
      {
        string[] deviceSerialNoList = (await EnumSerialNoListAsync()).Select(o => Encoding.UTF8.Decode(o.serial)).ToArray();
        if (!deviceSerialNoList.Any(o => o == cpb.SerialNumber))
        {
          LoggerService.GetLogger().Info(string.Format("Serial number is not match: {0}", cpb.SerialNumber));
          MessageBox.Show(Resources.Str_Message_Common_ErrorImportSrcPrinterOfflineForWin.Replace("{{SerialNumber}}", cpb.SerialNumber), Resources.Str_Common_App_Name);
          return EmxPrinterError.ImportSrcPrinterOffline;
        }
      }
      // The ID is read from the file header here because the file is not stored yet.
      if( EmxSdk.GetEMXType(Series,GetEmxID(filepath)) == EMX_TYPE.EPML_Kadenz )
      {
        return EmxPrinterError.NotSupportedEpml;
      }

      EMX_INFO_1 emxInfo;
      // isOverwrite, not isForceImport, is passed to the SDK on this path.
      EMXResult result = EmxSdk.SetEMYv2File(filepath, out emxInfo,isOverwrite);
      switch (result)
      {
        case EMXResult.OK:
          break;
        case EMXResult.EMYv2AlreadyRegistered:
          return EmxPrinterError.AlreadyRegistered;
        case EMXResult.AlreadyRegistered:
          return EmxPrinterError.AlreadyRegistered;
        case EMXResult.InvalidFormat:
          return EmxPrinterError.SetMedia;
        default:
          return EmxPrinterError.Unknown;
      }

      if (ActionMode != ActionMode.DriverOnly && !forceUpdate)
      {
        IEnumerable<uint> ids = await GetMediaIdListAsync(false);
        if (ids != null && ids.Any(o => o == emxInfo.id)) return EmxPrinterError.NoError;
      }
      var result_mecha = GetEmxMechaParam(emxInfo.id);
      if (result_mecha.Error != EmxPrinterError.NoError) return result_mecha.Error;
      result_mecha.Value.MediaName = Encoding.UTF8.Encode(ToEllipsisAtBytes(Encoding.UTF8.Decode(result_mecha.Value.MediaName), MaxMediaNameBytes), result_mecha.Value.MediaName.GetUpperBound(0) + 1);
      EP_Error result_generic = EP_Error.NoError;
      // With no open handle nothing reaches the printer and the result is NoError, leaving the
      // medium only in storage.
      if (_handle != 0)
      {
        result_generic = await PrinterIF.EP_UpdateMediaInfoIDAsync(_handle, emxInfo.id, result_mecha.Value);
      }
      return ToEmxPrinterError(result_generic);
    }
    /// <summary>
    /// Registers a medium that must already be in storage: the header's media ID selects the stored
    /// entry, and nothing new is stored.
    /// </summary>
    public async Task<EmxPrinterError> RegisterOnlyEmxMediaAsync(Stream emxStream, ObservableCollection<IEmxPrinter> printers, bool isForceImport = false, bool forceUpdate = true, int dummyBankNo = 0)
    {
      var ms = emxStream as FileStream;
      if (ms == null) throw new InvalidDataException();
      string filepath = ms.Name;

      CPBCommon cpb;
      if(EmxSdk.GetCPBCommon(filepath,out cpb) != EMXResult.OK)
      {
        return EmxPrinterError.GetCPBCommon ;
      }
      // A medium not yet stored gives NotFound instead of being imported.
      var emxInfo = GetEmxInfo(cpb.MediaID);
      if( emxInfo == null )
      {
        return EmxPrinterError.NotFound;
      }
      if(EmxSdk.GetEMXType(Series,emxInfo.ID) == EMX_TYPE.EPML_Kadenz )
      {
        return EmxPrinterError.NotSupportedEpml;
      }

      // Media stored for another model family are refused, compared through EmxSeries.
      if( EmxSeries != emxInfo.Series )
      {
        return EmxPrinterError.NotSupportedMedia;
      }
      if (ActionMode != ActionMode.DriverOnly && ! forceUpdate)
      {
        IEnumerable<uint> ids = await GetMediaIdListAsync(false);
        if (ids != null && ids.Any(o => o == emxInfo.ID)) return EmxPrinterError.NoError;
      }
      var result_mecha = GetEmxMechaParam(emxInfo.ID);
      if (result_mecha.Error != EmxPrinterError.NoError) return result_mecha.Error;
      result_mecha.Value.MediaName = Encoding.UTF8.Encode(ToEllipsisAtBytes(Encoding.UTF8.Decode(result_mecha.Value.MediaName), MaxMediaNameBytes), result_mecha.Value.MediaName.GetUpperBound(0) + 1);
      EP_Error result_generic        = EP_Error.NoError;
      if (ActionMode == ActionMode.DriverOnly)
      {
        result_generic = await PrinterIF.EP_EditMediaInfoToDriverOnlyAsync(QueueName, dummyBankNo, emxInfo.ID, result_mecha.Value);
      }
      else
      {
        result_generic = await PrinterIF.EP_EditMediaInfoIDAsync(_handle, emxInfo.ID, result_mecha.Value);
      }
      return ToEmxPrinterError( result_generic ) ;
    }

    /// <summary>
    /// Removes the medium from the printer bank only; the stored file stays, which
    /// DeleteEmxMediaAsync handles.
    /// </summary>
    public async Task<EmxPrinterError> UnregisterEmxMediaAsync(uint emxId)
    {
      return ToEmxPrinterError(await PrinterIF.EP_RemoveMediaInfoIDAsync(_handle, emxId));
    }
    /// <summary>
    /// EMXデータをストレージから削除する。プリンタに登録されているかは考慮しない
    /// </summary>
    public async Task<EmxPrinterError> DeleteEmxMediaAsync(string emxSeries, uint emxId)
    {
      // Every SDK failure is reported as Unknown.
      if (EmxSdk.RemoveEMX(emxSeries, emxId) != EMXResult.OK) return EmxPrinterError.Unknown;
      return EmxPrinterError.NoError ;
    }

    // ICC ファイルが配布可能か判定
    public bool CheckDistributableICC(string iccfilepath)
    {
      return EmxSdk.ChkDistributableICC(iccfilepath);
    }

    /// <summary>
    /// Clears the printer bank through one interface call and maps its error.
    /// </summary>
    public async Task<EmxPrinterError> ClearAllEmxMediaAsync()
    {
      return ToEmxPrinterError( await PrinterIF.EP_RemoveMediaInfoBankAsync(_handle, -1));
    }
    /// <summary>
    /// Copies a medium into a new stored EMX file with the same profiles and a "(Copy)" name,
    /// returning the new ID; the copy is not written to the printer.
    /// </summary>
    public async Task<Result<EmxPrinterError,uint?>> CloneEmxMediaAsync(uint emxId)
    {
      // The cache entry is cleared first so the copy takes the current parameters, not a cached
      // read.
      var r_mecha = await GetMechaParamInfoWithoutCacheAsync(emxId);
      if (r_mecha.Error != EmxPrinterError.NoError) return Result.New<EmxPrinterError>(r_mecha.Error);

      EMX_PROFILE_INFO_1[] profiles;
      // A missing profile list for the source is reported as NotFound.
      if (EmxSdk.GetEMXInfo(Series, emxId, out profiles) != EMXResult.OK) return Result.New<EmxPrinterError>(EmxPrinterError.NotFound);

      MechaParamInfoBase param = r_mecha.Value; 
      // Example: "Matte" becomes "Matte(Copy)"; a name too long for 60 bytes with the suffix is
      // cut with "..." first.
      param.MediaName = AppendSuffixToMediaName(param.MediaName);

      EMX_INFO_1 emxInfo;
      // The SDK assigns the copy's ID and returns it in emxInfo.
      if (EmxSdk.CreateEMXFile(Series, emxId, param.ToPrinterValue(),profiles,out emxInfo) != EMXResult.OK )
      {
        return Result.New<EmxPrinterError>(EmxPrinterError.CreateMedia);
      }

      // Reading the new ID back confirms the copy can be loaded; a failure here is returned
      // instead of the ID.
      var r_reg = GetEmxMechaParam(emxInfo.id);
      if(r_reg.Error != EmxPrinterError.NoError) return Result.New<EmxPrinterError>(r_reg.Error);

      return Result.New(ToEmxPrinterError(EP_Error.NoError), (uint?)emxInfo.id);
    }

    /// <summary>
    /// Keeps the suffix whole and trims only the name. Example: a 58-byte name plus 6 suffix bytes
    /// is 64, so the name is cut to 54 bytes (51 plus "...") and the result is exactly 60.
    /// </summary>
    protected string AppendSuffixToMediaName(string mediaName)
    {
      string result = mediaName + CloneMediaSuffix;

      // The common case: names that fit with the suffix are returned without trimming.
      if (Encoding.UTF8.GetByteCount(result) <= MaxMediaNameBytes) return result;
      int suffixUTF8Length = Encoding.UTF8.GetByteCount(CloneMediaSuffix);
      int mediaNameUTF8ToBeTrimmed = MaxMediaNameBytes - suffixUTF8Length;
      result = ToEllipsisAtBytes(mediaName, mediaNameUTF8ToBeTrimmed) + CloneMediaSuffix;
      return result;
    }

    /// <summary>
    /// Maps the SDK type for this series to Standard for genuine media and to Cloned for both EMY
    /// kinds.
    /// </summary>
    public MediaType GetMediaType(uint emxId)
    {
      switch (EmxSdk.GetEMXType(Series, emxId))
      {
        case EMX_TYPE.Genuine:
          return MediaType.Standard;
        case EMX_TYPE.EMY:
        case EMX_TYPE.EMYv2:
          return MediaType.Cloned;
      }
      // Every type not listed here, including the vendor and sales types, is treated as Other.
      return MediaType.Other;
    }
    /// <summary>
    /// リストに表示されている用紙がメーカー純正用紙かsystemバンクの用紙で表示され、userバンクに登録されているのはメーカー純正用紙が Editした場合のみ
    /// </summary>
    public MediaType GetMediaTypeForRecord(uint emxId,bool isUserBank)
    {
      // Type before the user-bank adjustment below.
      MediaType result = GetMediaType(emxId);

      // A genuine medium found in the user bank is one that has been edited, so it is shown as
      // Other and not as Standard.
      if (result == MediaType.Standard && isUserBank) result = MediaType.Other;

      return result;
    }

    /// <summary>
    /// EMYv2 マスターEMXのみtrue
    /// </summary>
    /// <param name="emxId">EMX_ID</param>
    /// <returns>true:ダウンロード可能 false:ダウンロード不可</returns>
    public bool IsDownloadableMediaType(uint emxId)
    {
      switch (EmxSdk.GetEMXType(Series, emxId))
      {
        case EMX_TYPE.EMYv2:
        case EMX_TYPE.SEC:
        case EMX_TYPE.SalesCo:
        case EMX_TYPE.MediaVendor:
          return true;
        default:
          break;
      }
      return false;
    }

    /// <summary>
    /// Like GetMechaParamInfoAsync, but drops the interface's cache entry for this ID first so the
    /// value is read again.
    /// </summary>
    public async Task<Result<EmxPrinterError, MechaParamInfoBase>> GetMechaParamInfoWithoutCacheAsync(uint emxId)
    {
      // Has to run before the read; otherwise a cached value could be returned.
      PrinterIF.EP_ClearMediaInfoCache(_handle, emxId);
      return await GetMechaParamInfoAsync(emxId);
    }
    /// <summary>
    /// Converts the subclass's read to app values; on error the value is null and the error is
    /// kept.
    /// </summary>
    public async Task<Result<EmxPrinterError, MechaParamInfoBase>> GetMechaParamInfoAsync(uint emxId)
    {
      var result_local = await GetMediaInfoIDAsync(emxId);
      return (result_local.Error == EmxPrinterError.NoError
        ? Result.New<EmxPrinterError, MechaParamInfoBase>(EmxPrinterError.NoError, result_local.Value.ToAppValue())
        : Result.New<EmxPrinterError, MechaParamInfoBase>(result_local.Error, null));
    }
    /// <summary>
    /// Same conversion as GetMechaParamInfoAsync, over the subclass's read from the printer.
    /// </summary>
    public async Task<Result<EmxPrinterError, MechaParamInfoBase>> GetMechaParamInfoOnPrinterAsync(uint emxId)
    {
      var result_local = await GetMediaInfoIDOnPrinterAsync(emxId);
      return (result_local.Error == EmxPrinterError.NoError
        ? Result.New<EmxPrinterError, MechaParamInfoBase>(EmxPrinterError.NoError, result_local.Value.ToAppValue())
        : Result.New<EmxPrinterError, MechaParamInfoBase>(result_local.Error, null));
    }

    /// <summary>
    /// Returns null when storage has no media for this series and throws on any other SDK failure;
    /// callers must handle both the null and the exception.
    /// </summary>
    public IEnumerable<EmxInfo> GetAllEmxInfo()
    {
      var result = EmxSdk.GetEMXInfo(Series, out var emxInfo);
      // NoData is not an error, which lets the list methods treat empty storage like an empty
      // list.
      if (result == EMXResult.NoData)
      {
        return null;
      }
      else if (result != EMXResult.OK)
      {
        throw new InvalidOperationException();
      }
      return emxInfo.Select(o => o.ToAppValue());
    }
    /// <summary>
    /// Returns the first stored entry for the ID, null on NoData, and throws on other failures.
    /// </summary>
    public EmxInfo GetEmxInfo(uint emxId)
    {
      var result = EmxSdk.GetEMXInfo(Series, emxId, out EMX_INFO_1[] emxInfo);
      if (result == EMXResult.NoData)
      {
        return null;
      }
      else if (result != EMXResult.OK)
      {
        throw new InvalidOperationException();
      }
      return emxInfo[0].ToAppValue();
    }
    /// <summary>
    /// Passes the file path to the SDK duplicate check.
    /// </summary>
    public bool IsDuplicateMedia(string filePath)
    {
      return EmxSdk.ChkDuplicateMedia(filePath);
    }
    /// <summary>
    /// Throws on any non-OK result, NoData included, unlike GetAllEmxInfo.
    /// </summary>
    public IEnumerable<IccProfileInfo> GetProfileInfo(uint emxId)
    {
      if (EmxSdk.GetEMXInfo(Series, emxId, out EMX_PROFILE_INFO_1[] profiles) != EMXResult.OK)
      {
        throw new InvalidOperationException();
      }
      return profiles.Select(o => o.ToAppValue());
    }
    /// <summary>
    /// Builds the list of all media: user bank entries, standard bank entries with user entries
    /// placed after their group, then stored media that are on no bank, sorted by category.
    /// </summary>
    public async Task<Result<EmxPrinterError, IEnumerable<MediaRecord>>> GetMediaRecordsAsync()
    {
      var standardMediaListResult = await GetStandardMediaMechaParamListAsync();
      var userMediaListResult = await GetUserMediaMechaParamListAsync();
      // A failure of either bank list is reported as PrinterConnection, whatever the actual error was.
      if (standardMediaListResult.Error != EmxPrinterError.NoError ||
        userMediaListResult.Error != EmxPrinterError.NoError)
      {
        return Result.New<EmxPrinterError, IEnumerable<MediaRecord>>(EmxPrinterError.PrinterConnection, null);
      }
      // May be null; the lookups below use ?. so a null storage list gives null EmxInfo, and the
      // last pass is skipped.
      IEnumerable<EmxInfo> emxInfoList = GetAllEmxInfo();
      var result = new List<MediaRecord>();
      var userMediaList = new List<MediaRecord>();

      // User records are built first so they can be placed among the standard records by group.
      foreach (var userMedia in userMediaListResult.Value)
      {
        var emxInfo = emxInfoList?.FirstOrDefault(o => o.ID == userMedia.MediaID);
        var mediaRecord = CreateMediaRecord(userMedia, emxInfo, false);
        userMediaList.Add(mediaRecord);
      }

      // -1 marks that no standard record has been placed yet, so the first record starts the first
      // group.
      int nowGroup = -1;
      foreach (var standardMedia in standardMediaListResult.Value)
      {
        // UserMediaに含まれている場合はStandardには追加しない
        if (userMediaListResult.Value.FirstOrDefault(o => o.MediaID == standardMedia.MediaID) != null) continue;

        var emxInfo = emxInfoList?.FirstOrDefault(o => o.ID == standardMedia.MediaID);
        // A standard entry that is not the printer's genuine medium and has no stored file is left
        // out.
        if (!standardMedia.IsPrintersGenuineMedia && emxInfo == null) continue;

        var mediaRecord = CreateMediaRecord(standardMedia, emxInfo, true);
        // Example: standard groups 1, 1, 2 with user entry U in group 1 give S1, S1, U, S2, since
        // user entries of a group are added when the next group begins.
        if (nowGroup == -1 || nowGroup == mediaRecord.Group)
        {
          result.Add(mediaRecord);
        }
        else
        {
          // Group matching uses each record's Group as returned by CreateMediaRecord.
          foreach (var user in userMediaList.Where(user => user.Group == nowGroup))
          {
            result.Add(user);
          }
          result.Add(mediaRecord);
        }
        nowGroup = mediaRecord.Group;
      }
      // User media of the last group, and those whose group matches no standard group, are added
      // here.
      foreach (var user in userMediaList.Where(user => !result.Contains(user)))
      {
        result.Add(user);
      }
      // Stored media already shown from a bank are skipped, so each stored ID appears once and the
      // rest are flagged as not on the printer.
      if (emxInfoList != null)
      {
        foreach (var emxInfo in emxInfoList)
        {
          // すでに登録されているメディアでない場合だけ(登録済みのメディアはユーザーorストアのバンクにすでに含まれている)
          if (result?.FirstOrDefault(o => o.ID == emxInfo.ID) != null) continue;
          var data = GetEmxMechaParam(emxInfo.ID);
          // A failed lookup from GetEmxMechaParam is skipped, so no record is built for it.
          if (data.Error != EmxPrinterError.NoError) continue;
          MediaRecord mediaRecord = CreateMediaRecord(data.Value, emxInfo, false);
          // Marks a record built from storage whose ID matched no bank entry.
          mediaRecord.IsUnregisteredOnPrinter = true;
          result.Add(mediaRecord);
        }
      }
      
      // OrderBy is a stable sort, so records in one category keep the group order built above.
      var records = result.OrderBy(o => o.MediaCategorySortingValue).ToList();
      return Result.New<EmxPrinterError, IEnumerable<MediaRecord>>(EmxPrinterError.NoError, records.AsEnumerable());
    }
    /// <summary>
    /// Same assembly as GetMediaRecordsAsync, including the PrinterConnection result when either
    /// bank read fails, but keeps only exportable records.
    /// </summary>
    public async Task<Result<EmxPrinterError, IEnumerable<MediaRecord>>> GetExportableMediaRecordsAsync()
    {
      var standardMediaListResult = await GetStandardMediaMechaParamListAsync();
      var userMediaListResult = await GetUserMediaMechaParamListAsync();
      if (standardMediaListResult.Error != EmxPrinterError.NoError ||
        userMediaListResult.Error != EmxPrinterError.NoError)
      {
        return Result.New<EmxPrinterError, IEnumerable<MediaRecord>>(EmxPrinterError.PrinterConnection, null);
      }
      IEnumerable<EmxInfo> emxInfoList = GetAllEmxInfo();
      var result = new List<MediaRecord>();
      var userMediaList = new List<MediaRecord>();

      foreach (var userMedia in userMediaListResult.Value)
      {
        EmxInfo emxInfo = emxInfoList?.FirstOrDefault(o => o.ID == userMedia.MediaID);
        var mediaRecord = CreateMediaRecord(userMedia, emxInfo, false);
        userMediaList.Add(mediaRecord);
      }

      int nowGroup = -1;
      foreach (var standardMedia in standardMediaListResult.Value)
      {
        // UserMediaに含まれている場合はStandardには追加しない
        if (userMediaListResult.Value.FirstOrDefault(o => o.MediaID == standardMedia.MediaID) != null) continue;

        var emxInfo = emxInfoList?.FirstOrDefault(o => o.ID == standardMedia.MediaID);
        if (!standardMedia.IsPrintersGenuineMedia && emxInfo == null) continue;

        var mediaRecord = CreateMediaRecord(standardMedia, emxInfo, true);
        if (nowGroup == -1 || nowGroup == mediaRecord.Group)
        {
          result.Add(mediaRecord);
        }
        else
        {
          foreach (var user in userMediaList.Where(user => user.Group == nowGroup))
          {
            result.Add(user);
          }
          result.Add(mediaRecord);
        }
        nowGroup = mediaRecord.Group;
      }
      foreach (var user in userMediaList.Where(user => !result.Contains(user)))
      {
        result.Add(user);
      }

      if (emxInfoList != null)
      {
        foreach (var emxInfo in emxInfoList)
        {
          // すでに登録されているメディアでない場合だけ(登録済みのメディアはユーザーorストアのバンクにすでに含まれている)
          if (result?.FirstOrDefault(o => o.ID == emxInfo.ID) != null) continue;

          var data = GetEmxMechaParam(emxInfo.ID);
          if (data.Error != EmxPrinterError.NoError) continue;
          MediaRecord mediaRecord = CreateMediaRecord(data.Value, emxInfo, false);
          mediaRecord.IsUnregisteredOnPrinter = true;
          result.Add(mediaRecord);
        }
      }

      // Filters on CanExport, then sorts by category name in descending order instead of by the
      // sorting value.
      var records = result.Where(o => o.CanExport).ToList().OrderByDescending(o => o.MediaCategoryName).ToList();
      return Result.New<EmxPrinterError, IEnumerable<MediaRecord>>(EmxPrinterError.NoError, records.AsEnumerable());
    }

    /// <summary>
    /// Returns the media IDs in the standard or user bank, read through the open handle.
    /// </summary>
    private async Task<IEnumerable<uint>> GetMediaIdListAsync(bool isStandardMedia)
    {
      Result<EP_Error, uint[]> result;
      if (isStandardMedia)
      {
        result = await PrinterIF.EP_GetStandardMediaSummaryAsync(_handle);
      }
      else
      {
        result = await PrinterIF.EP_GetUserMediaSummaryAsync(_handle);
      }
      // PrinterConnection and NotFound both give null, so callers treat them as an empty list. Any other error
      // throws.
      var convResult = ToEmxPrinterError(result.Error);
      switch (convResult)
      {
        case EmxPrinterError.NoError:
          break;
        case EmxPrinterError.PrinterConnection:
        case EmxPrinterError.NotFound:
          return null;
        default:
          throw new InvalidOperationException();
      }
      return result.Value;
    }
    /// <summary>
    /// True when the medium has no profiles or every profile path passes the SDK check; false at
    /// the first profile that fails. GetProfileInfo throws if the medium is not stored.
    /// </summary>
    public bool CanDistributeIccProfile(uint emxId)
    {
      bool res = true;
      var iccProfileInfos = GetProfileInfo(emxId);
      if (iccProfileInfos != null)
      {
        foreach (IccProfileInfo profileInfo in iccProfileInfos)
        {
          if (EmxSdk.ChkDistributableICC(profileInfo.Path) == false)
          {
            return res = false;
          }
        }
      }
      return res;
    }
    /// <summary>
    /// A null path gives false without calling the SDK.
    /// </summary>
    public bool CheckOriginalTypeTag(string filePath)
    {
      bool result = false;
      if (filePath != null)
      {
        result = EmxSdk.ChkOrgType(filePath);
      }
      return result;
    }
    public async Task<PrinterInfoBase> GetStatusAsync()
    {
      return null;
    }

    /// <summary>
    /// Returns the media ID from the file header; the SDK result is not checked.
    /// </summary>
    public uint GetEmxID(string filePath)
    {
      EmxSdk.GetCPBCommon(filePath,out CPBCommon cpb) ;

      return cpb.MediaID ;
    }
    /// <summary>
    /// Resolves the file's model to a series name through two SDK calls; null if either fails.
    /// </summary>
    public string GetEmxSeries(string filePath)
    {
      if (EmxSdk.GetCPBCommon(filePath,out CPBCommon cpb) != EMXResult.OK ) return null;

      if (EmxSdk.GetEMXSeriesName(cpb.Model, out string series) != EMXResult.OK ) return null;

      return series;
    }
    /// <summary>
    /// Returns the base ID the SDK reads from the file.
    /// </summary>
    public uint GetBaseID(string filepath)
    {
      return EmxSdk.GetBaseID(filepath) ;
    }

    public void Dispose()
    {
    }

    /// <summary>
    /// Writes a medium to outPath as an EMX file with current parameters, its profiles and the
    /// vendor string; every failure is thrown as EmxPrinterException, and success returns NoError.
    /// </summary>
    public async Task<EmxPrinterError> ExportAsync(uint emxId, string vendor, string outPath)
    {
      // Parameters are read without cache so the exported file holds current values.
      var resultMechaParam = await GetMechaParamInfoWithoutCacheAsync(emxId);
      if (resultMechaParam.Error != EmxPrinterError.NoError)
      {
        throw new EmxPrinterException(EmxPrinterError.GetMedia);
      }

      EMX_PROFILE_INFO_1[] profiles;
      if (EmxSdk.GetEMXInfo(Series, emxId, out profiles) != EMXResult.OK)
      {
        throw new EmxPrinterException(EmxPrinterError.NotFound);
      }

      EMX_INFO_1 emxInfo;
      // For cloned media the stored file is rewritten with the current parameters before export;
      // for other types the stored entry only has to exist.
      if (GetMediaType(emxId) == MediaType.Cloned)
      {
        if (EmxSdk.EditEMXFile(Series, emxId, resultMechaParam.Value.ToPrinterValue(), profiles, out emxInfo) != EMXResult.OK)
        {
          throw new EmxPrinterException(EmxPrinterError.Unknown);
        }
      }
      else
      {
        if (EmxSdk.GetEMXInfo(Series, emxId, out EMX_INFO_1[] array) != EMXResult.OK)
        {
          throw new EmxPrinterException(EmxPrinterError.NotFound);
        }
        emxInfo = array[0];
      }

      // A missing EMX ID is reported as NotFoundEMXID, any other failure as Unknown.
      var result = EmxSdk.ExportEMXFile(Series, emxId, resultMechaParam.Value.ToPrinterValue(), profiles, vendor, outPath);
      if (result != EMXResult.OK)
      {
        if (result == EMXResult.NotFoundEMXID)
        {
          throw new EmxPrinterException(EmxPrinterError.NotFoundEMXID);
        }
        throw new EmxPrinterException(EmxPrinterError.Unknown);
      }
      return ToEmxPrinterError(EP_Error.NoError);
    }
    /// <summary>
    /// Import through the register-only path: the medium must already be stored, forceUpdate is
    /// true and bank 0 is used.
    /// </summary>
    public Task<EmxPrinterError> ImportAsync(Stream emxStream, ObservableCollection<IEmxPrinter> printers, bool isForceImport)
    {
      return RegisterOnlyEmxMediaAsync( emxStream, printers, isForceImport, true, 0);
    }
    /// <summary>
    /// Import through the store-and-update path with forceUpdate true, passing isOverwrite through.
    /// </summary>
    public Task<EmxPrinterError> ImportOnlyAsync(Stream emxStream, ObservableCollection<IEmxPrinter> printers, bool isForceImport, bool isOverwrite = false)
    {
      return ImportOnlyEmxMediaAsync(emxStream, printers, isForceImport, true, 0,isOverwrite);
    }

    /// <summary>
    /// Asks the user to confirm overwriting the listed files and returns true only when OK is
    /// chosen.
    /// </summary>
    public bool ConformForceImport(List<string> mediaList)
    {
      bool result = false;
      string filenames = "";
      foreach (string filepath in mediaList)
      {
        filenames = filenames + Path.GetFileName(filepath);
        // Each file name is followed by CRLF, so the names appear one per line.
        filenames = filenames + "\r\n";
      }
      // The names replace the {{MediaFile}} placeholder in the resource text.
      if (MessageBox.Show(Resources.Str_Message_MediaManagement_ConfirmOverwriteImportMedia.Replace("{{MediaFile}}", filenames), "Confirmation", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
      {
        result = true;
      }
      return result;
    }
    /// <summary>
    /// Lists devices from the driver in DriverOnly mode or from the printer interface otherwise,
    /// throwing on any error.
    /// </summary>
    public static DEVICE_INFO_1[] EnumDeviceList()
    {
      var result = (ActionMode == ActionMode.DriverOnly ? PrinterIF.EP_GetDeviceListToDriverOnly(out var deviceInfos) : PrinterIF.EP_GetDeviceList(out deviceInfos) ) ;
      if (result != EP_Error.NoError)
      {
        throw new InvalidOperationException();
      }
      return deviceInfos;
    }
    /// <summary>
    /// Asynchronous form of EnumDeviceList with the same mode choice and the same throw on error.
    /// </summary>
    public static async Task<DEVICE_INFO_1[]> EnumDeviceListAsync()
    {
      Result<EP_Error, DEVICE_INFO_1[]> result;
      if (ActionMode == ActionMode.DriverOnly)
      {
        result = await PrinterIF.EP_GetDeviceListToDriverOnlyAsync();
      }
      else
      {
        result = await PrinterIF.EP_GetDeviceListAsync();
      }
      if (result.Error != EP_Error.NoError)
      {
        throw new InvalidOperationException();
      }
      return result.Value;
    }
    /// <summary>
    /// Returns the serial array filled in by the interface.
    /// </summary>
    public static SERIAL_LIST[] EnumSerialNoList()
    {
      var result = PrinterIF.EP_GetSerialNoList(out SERIAL_LIST[] serials);

      return serials;
    }
    /// <summary>
    /// Throws on any interface error; the import checks call this, so an error there ends the
    /// import with an exception.
    /// </summary>
    public static async Task<SERIAL_LIST[]> EnumSerialNoListAsync()
    {
      var result = await PrinterIF.EP_GetSerialNoListAsync();
      if (result.Error != EP_Error.NoError)
      {
        throw new InvalidOperationException();
      }
      return result.Value;
    }
    /// <summary>
    /// Chooses the subclass from the exact series string; an unlisted series returns null, which
    /// callers must check before use.
    /// </summary>
    public static EmxPrinter Create(string name, string series, string serial)
    {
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
      }
      // The constructor already ran by now, so the new printer has its sync service.
      return printer;
    }


    /// <summary>
    /// Every busy, not-connected or communication error becomes PrinterConnection. Codes not listed here
    /// become Unknown.
    /// </summary>
    protected static EmxPrinterError ToEmxPrinterError(EP_Error self)
    {
      // Maps interface codes to app errors as the summary above states.
      switch (self)
      {
        case EP_Error.NoError:
          return EmxPrinterError.NoError;
        // Bad parameters and buffer size errors are both reported as SetMedia.
        case EP_Error.Parameter:
          return EmxPrinterError.SetMedia;
        case EP_Error.BufferSize:
          return EmxPrinterError.SetMedia;
        // A full printer bank is reported as InsufficientBank.
        case EP_Error.InsufficientFreeSpaceOnPrinter:
          return EmxPrinterError.InsufficientBank;
        case EP_Error.NotFound:
          return EmxPrinterError.NotFound;
        case EP_Error.PrinterOffline:
        case EP_Error.PrinterBusy:
        case EP_Error.PrinterModeInvalid:
        case EP_Error.PrinterReply:
          return EmxPrinterError.PrinterConnection;
        default:
          return EmxPrinterError.Unknown;
      }
    }
  }
}
