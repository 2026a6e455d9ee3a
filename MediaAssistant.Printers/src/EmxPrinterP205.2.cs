/*
 * Reads and edits P205-series media parameters by combining printer queries through PrinterIF with
 * EMX file data from EmxSdk. Standard media fetched from the printer are replaced by their EMX
 * record, keeping only the printer's media name. User media keep the printer's values and take
 * only the vendor from EMX. Lookups by ID first ask the printer for its standard-media ID summary
 * to choose between the standard and user paths. EditMediaAsync rewrites the EMX file and, when
 * asked, pushes the new parameters to the printer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using MediaAssistant.Core.Entities;
using MediaAssistant.Printers.SDK;
using MediaAssistant.Core.UseCases.MediaManagement;
using MediaAssistant.Printers.P205;
using MediaAssistant.Printers.Entities;
using MediaAssistant.Core.Services.LoggerService;

namespace MediaAssistant.Printers
{
  public class EmxPrinterP205 : EmxPrinter
  {
    public override string QueryParam { get { return "scp205xx"; }}
    public override string EmxSeries { get { return SCP20500; } }

    public EmxPrinterP205(string name, string series, string serial) : base(name, series, serial)
    {

    }

    /// <summary>
    /// Reports whether the PS option is installed: true only when the first option status entry has
    /// PS_option equal to 1. Any status query error gives false rather than an exception.
    /// </summary>
    public async Task<bool> HasPSUnitAsync()
    {
      var optResult = await PrinterIF.EP_GetStatusOptionAsync(_handle);
      if (optResult.Error != EP_Error.NoError)
      {
        return false;
      }
      int ps = optResult.Value.First().PS_option;
      return ps == 1;
    }

    /// <summary>
    /// Builds a P205 record only when the mecha parameter is a MechaParamP205; any other CPBCommon
    /// subtype yields null. The media type lookup receives the negation of isStandardMedia.
    /// </summary>
    protected override MediaRecord CreateMediaRecord(CPBCommon mechaParam, EmxInfo emxInfo, bool isStandardMedia)
    {
      var type = GetMediaTypeForRecord(mechaParam.MediaID, !isStandardMedia);

      switch (mechaParam)
      {
        case MechaParamP205 o:
          return new MediaRecordP205(emxInfo, o, type);
      }

      return null;
    }

    /// <summary>
    /// Replaces the printer's standard parameters with the EMX record for the same MediaID,
    /// carrying over only the printer's MediaName. If the EMX lookup fails, the argument is left
    /// unchanged. The ref parameter lets the caller's array slot or variable receive the new
    /// object.
    /// </summary>
    protected void SetStandardMediaMechaParamFromEmx(ref MechaParamP205 standardMechaParam)
    {
      MechaParamP205 emxMechaParam;
      if (EmxSdk.GetEMXInfo(Series, standardMechaParam.MediaID, out emxMechaParam) == EMXResult.OK)
      {
        // The name is copied into the EMX object before the swap; otherwise the printer's name
        // would be lost with the replaced object.
        standardMechaParam.MediaName.CopyTo(emxMechaParam.MediaName, 0);
        standardMechaParam = emxMechaParam;
      }
    }

    /// <summary>
    /// User media keep every printer value except Vendor, which is taken from EMX when a record for
    /// that MediaID exists.
    /// </summary>
    protected void SetVendorNameFromEmx(ref MechaParamP205 userMechaParam)
    {
      MechaParamP205 emxMechaParam;
      if (EmxSdk.GetEMXInfo(Series, userMechaParam.MediaID, out emxMechaParam) == EMXResult.OK)
      {
        userMechaParam.Vendor = emxMechaParam.Vendor;
      }
    }

    /// <summary>
    /// Fetches all standard media by passing uint.MaxValue as the ID and patches each entry from
    /// EMX in place. The mapped error is returned together with the array; when the fetch failed,
    /// no patching is done.
    /// </summary>
    protected override async Task<Result<EmxPrinterError, CPBCommon[]>> GetStandardMediaMechaParamListAsync()
    {
      var result = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP205>(_handle, uint.MaxValue, EP_MediaType.StandardMediaP205);
      if (result.Error == EP_Error.NoError)
      {
        for (int i = 0; i < result.Value.Length; ++i)
        {
          SetStandardMediaMechaParamFromEmx(ref result.Value[i]);
        }
      }

      return Result.New(ToEmxPrinterError(result.Error), result.Value as CPBCommon[]);
    }

    /// <summary>
    /// Same as the standard list, but each user entry only has its Vendor filled from EMX.
    /// </summary>
    protected override  async Task<Result<EmxPrinterError, CPBCommon[]>> GetUserMediaMechaParamListAsync()
    {
      var result = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP205>(_handle, uint.MaxValue, EP_MediaType.UserMediaP205);
      if (result.Error == EP_Error.NoError)
      {
        for (int i = 0; i < result.Value.Length; ++i)
        {
          SetVendorNameFromEmx(ref result.Value[i]);
        }
      }
      return Result.New(ToEmxPrinterError(result.Error), result.Value as CPBCommon[]);
    }

    /// <summary>
    /// Routes by membership in the printer's standard-media ID summary. For example, if the summary
    /// holds 10 and 11, ID 11 takes the standard path and ID 50 takes the user path, which can fall
    /// back to EMX.
    /// </summary>
    protected override async Task<Result<EmxPrinterError, CPBCommon>> GetMediaInfoIDAsync(uint emxId)
    {
      var getResult = await PrinterIF.EP_GetStandardMediaSummaryAsync(_handle);
      if (getResult.Error != EP_Error.NoError)
      {
        // Any summary error is reported as PrinterAccess.
        return Result.New(EmxPrinterError.PrinterAccess, null as CPBCommon); // PrinterAccessに丸める
      }
      return getResult.Value.Any(o => o == emxId) ? await GetStandardMediaMechaParamAsync(emxId)
                                                  : await GetUserMediaMechaParamAsync(emxId);
    }

    /// <summary>
    /// Same routing as GetMediaInfoIDAsync, except that user media must exist on the printer, with
    /// no EMX fallback.
    /// </summary>
    protected override async Task<Result<EmxPrinterError, CPBCommon>> GetMediaInfoIDOnPrinterAsync(uint emxId)
    {
      var getResult = await PrinterIF.EP_GetStandardMediaSummaryAsync(_handle);
      if (getResult.Error != EP_Error.NoError)
      {
        return Result.New(EmxPrinterError.PrinterAccess, null as CPBCommon); // PrinterAccessに丸める
      }
      //Standardはemxから。
      //Userはプリンタから
      return getResult.Value.Any(o => o == emxId) ? await GetStandardMediaMechaParamAsync(emxId)
                                                  : await GetUserMediaMechaParamOnPrinterAsync(emxId);
    }

    /// <summary>
    /// Only the first returned entry is used, and it is then overwritten from EMX as in the list
    /// fetch.
    /// </summary>
    protected override async Task<Result<EmxPrinterError, CPBCommon>> GetStandardMediaMechaParamAsync(uint emxId)
    {
      var result = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP205>(_handle,emxId, EP_MediaType.StandardMediaP205);
      if (result.Error != EP_Error.NoError)
      {
        return Result.New(ToEmxPrinterError(result.Error), null as CPBCommon);
      }
      var mechaParam = result.Value.First();
      SetStandardMediaMechaParamFromEmx(ref mechaParam);
      return Result.New(EmxPrinterError.NoError, mechaParam as CPBCommon);
    }

    protected override async Task<Result<EmxPrinterError, CPBCommon>> GetUserMediaMechaParamAsync(uint emxId)
    {
      var result = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP205>(_handle, emxId, EP_MediaType.UserMediaP205);
      if (result.Error == EP_Error.NoError)
      {
        var mechaParam = result.Value.First();
        SetVendorNameFromEmx(ref mechaParam);
        return Result.New(EmxPrinterError.NoError, mechaParam as CPBCommon);
      }
      // A user ID unknown to the printer may still have an EMX file, so that record is returned
      // instead of NotFound.
      if (result.Error == EP_Error.NotFound)
      {
        MechaParamP205 emxMechaParam;
        if (EmxSdk.GetEMXInfo(Series, emxId, out emxMechaParam) == EMXResult.OK)
        {
          SetVendorNameFromEmx(ref emxMechaParam);
          return Result.New(EmxPrinterError.NoError, emxMechaParam as CPBCommon);
        }
      }
      // Reached on any other printer error, or on NotFound when EMX has no record either.
      return Result.New(ToEmxPrinterError(result.Error), null as CPBCommon);
    }

    protected async Task<Result<EmxPrinterError, CPBCommon>> GetUserMediaMechaParamOnPrinterAsync(uint emxId)
    {
      var result = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP205>(_handle, emxId, EP_MediaType.UserMediaP205);
      if (result.Error == EP_Error.NoError)
      {
        var mechaParam = result.Value.First();
        SetVendorNameFromEmx(ref mechaParam);
        return Result.New(EmxPrinterError.NoError, mechaParam as CPBCommon);
      }
      return Result.New(ToEmxPrinterError(result.Error), null as CPBCommon);
    }

    /// <summary>
    /// Builds a parameter set purely from EMX data, with no printer call. A missing base info
    /// record gives NotFound.
    /// </summary>
    public override Result<EmxPrinterError, CPBCommon> GetEmxMechaParam(uint emxId)
    {
      EMX_INFO_1[] emxInfo;
      EMXResult res = EmxSdk.GetEMXInfo(Series, emxId, out emxInfo);
      if (res != EMXResult.OK)
        return Result.New(EmxPrinterError.NotFound, null as CPBCommon);

      EMX_PROFILE_INFO_1[] profileInfo;
      EmxSdk.GetEMXInfo(Series, emxId, out profileInfo);

      EMX_INFO_1 emxInfoItem = emxInfo[0];
      var recommendPmi = emxInfoItem.recommend_pmi;
      EMX_PROFILE_INFO_1? profileItem = null;
      // Profile choice: a CMYK2RGB profile whose pmi equals recommend_pmi wins, then the first
      // CMYK2RGB one, else none. Example: recommend_pmi 2 with CMYK2RGB profiles of pmi 1 and 2
      // picks pmi 2; with only pmi 1 present, it picks that one.
      var cmykProfiles = profileInfo.Where(o => o.type == PROFILE_TYPE.CMYK2RGB);
      var recommendProfiles = cmykProfiles.Where(o => o.pmi == recommendPmi);
      if (recommendProfiles.Count() > 0)
      {
        profileItem = recommendProfiles.First();
      }
      else if (cmykProfiles.Count() > 0)
      {
        profileItem = cmykProfiles.First();
      }
      EmxSdk.GetEMXInfo(Series, emxId, out MechaParamP205 emxInfoDetailItem);
      if (profileItem.HasValue)
      {
        // With no CMYK2RGB profile, IccProfile keeps whatever the EMX detail record held.
        profileItem.Value.path.CopyTo(emxInfoDetailItem.IccProfile, 0);
      }

      return Result.New(EmxPrinterError.NoError, emxInfoDetailItem as CPBCommon);
    }

    /// <summary>
    /// With profiles, a new EMX file is created and its parameters are re-read. Without profiles,
    /// the given parameters are used, but their ICC path is restored from the existing EMX file.
    /// Either way the EMX file for emxId is then edited, and the returned ID is the MediaID of the
    /// parameters written.
    /// </summary>
    public override async Task<Result<EmxPrinterError, uint?>> EditMediaAsync(uint emxId, MechaParamInfoBase mechaParam, IEnumerable<IccProfileInfo> profiles, ProfileTypes? targetProfileType, bool isOnPrinterMedia )
    {
      CPBCommon printerMechaParam;

      if (profiles != null)
      {
        var printerProfileArray = profiles.Select(o => o.ToPrinterValue()).ToArray();
        printerMechaParam = mechaParam.ToPrinterValue();

        OptionInfoP205 printerOptionInfo = null;
        if (targetProfileType != null)
        {
          printerOptionInfo = new OptionInfoP205 { targetProfileType = (PROFILE_TYPE)targetProfileType };
        }

        EMX_INFO_1 newEmxInfo;
        // The created file's ID comes back in newEmxInfo and is used for the re-read below.
        var createEmxFileResult = EmxSdk.CreateEMXFile(Series, emxId, EMX_CREATE_TYPE.P205, (MechaParamP205)printerMechaParam, printerProfileArray, printerProfileArray.Length, printerOptionInfo, out newEmxInfo);

        if (createEmxFileResult != EMXResult.OK)
        {
          return Result.New(EmxPrinterError.EditMedia);
        }

        //Emx保存した媒体情報を再度使う場合がある、プリンタ媒体舷側保存登録用、それか測定などでプリンタ媒体編集。
        //Emx再取得しないと舷側fileパスを知らないので編集する
        var getEmxMechaParamResult = GetEmxMechaParam(newEmxInfo.id);

        //通常媒体編集時、ターゲットのプロファイルタイプを指定した場合
        if (targetProfileType != null)
        {
          // An explicit target type overrides the profile GetEmxMechaParam picked; if no supplied
          // profile has that type, the EMX choice stays.
          if (getEmxMechaParamResult.Value is MechaParamP205 mechaParamP205)
          {
            var targetProfile = profiles.FirstOrDefault(o => o.Type == targetProfileType);
            if (targetProfile != null)
            {
              // The buffer is zeroed first so that bytes of a longer previous path do not trail
              // the new UTF-8 path.
              Array.Clear(mechaParamP205.IccProfile, 0, mechaParamP205.IccProfile.Length);
              Encoding.UTF8.GetBytes(targetProfile.Path).CopyTo(mechaParamP205.IccProfile, 0);
              LoggerService.GetLogger().Info(string.Format("Profile: {0}", targetProfile.Path));
            }
          }
        }

        // On error Value is null, so the override above was skipped and the error is returned
        // here.
        if (getEmxMechaParamResult.Error != EmxPrinterError.NoError)
        {
          return Result.New(getEmxMechaParamResult.Error);
        }

        printerMechaParam = getEmxMechaParamResult.Value;
      }
      else
      {
        //emx編集する時にパスを切り詰めているので戻す
        var getEmxMechaParamResult = GetEmxMechaParam(emxId);
        if (getEmxMechaParamResult.Error != EmxPrinterError.NoError)
        {
          return Result.New(getEmxMechaParamResult.Error);
        }

        //プリンタ媒体舷側保存登録
        var printerMechaParamP205 = getEmxMechaParamResult.Value as MechaParamP205;
        // Only PrinterMediaInfoP205 input gets its IccProfile replaced by the EMX path before
        // conversion; other inputs are converted as given.
        var printerMediaInfoP205 = mechaParam as PrinterMediaInfoP205;
        if (printerMediaInfoP205 != null)
        {
          if (printerMechaParamP205 != null)
          {
            var printerMediaParamP205 = printerMechaParamP205.ToAppValue();
            printerMediaInfoP205.IccProfile = printerMediaParamP205.IccProfile;
          }
        }


        printerMechaParam = mechaParam.ToPrinterValue();
      }

      EMX_PROFILE_INFO_1[] emxInfo;
      // Each EMX failure below returns EditMedia, still carrying the target MediaID.
      if(EmxSdk.GetEMXInfo(Series, emxId, out emxInfo) != EMXResult.OK)
      {
        return Result.New(EmxPrinterError.EditMedia, (uint?)printerMechaParam.MediaID);
      }

      EMX_INFO_1 emxResult;
      if (EmxSdk.EditEMXFile(Series, emxId, printerMechaParam, emxInfo, out emxResult) != EMXResult.OK)
      {
        return Result.New(EmxPrinterError.EditMedia, (uint?)printerMechaParam.MediaID);
      }

      //プリンタへ通知
      if (isOnPrinterMedia)
      {
        // The new parameters are sent only when the printer already holds emxId as user media;
        // otherwise the EMX edit alone counts as success.
        var standardMediaResult = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP205>(_handle, emxId, EP_MediaType.UserMediaP205);
        if (standardMediaResult.Error == EP_Error.NoError)
        {
          var result = await PrinterIF.EP_EditMediaInfoIDAsync(_handle, emxId, printerMechaParam);
          return Result.New(ToEmxPrinterError(result), (uint?)printerMechaParam.MediaID);
        }
      }

      return Result.New(EmxPrinterError.NoError, (uint?)printerMechaParam.MediaID);
    }

    /// <summary>
    /// Reads the target profile type stored in the EMX option info; RGB is returned when that info
    /// cannot be read.
    /// </summary>
    public PROFILE_TYPE GetTargetProfileType(uint mediaID)
    {
      OptionInfoP205 info;
      if(EmxSdk.GetEMXInfo(Series, mediaID, out info) != EMXResult.OK)
      {
        return PROFILE_TYPE.RGB;
      }
      return info.targetProfileType;
    }
  }
}
