/*
 * Adapts one printer series to the shared media workflow by combining two sources: the printer,
 * reached through PrinterIF with the inherited handle, and media definition files read and written
 * through EmxSdk for the inherited Series. Media lists and single lookups fetch MechaParamP53
 * records from the printer, then patch each record with values from the matching definition file.
 * Lookups by id first ask the printer for its standard media summary to choose the standard or
 * user path. Editing creates or updates a definition file with ink densities and ICC profiles, and
 * for a user medium present on the printer it also writes the parameters back to the printer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MediaAssistant.Printers.SDK;
using MediaAssistant.Printers.Entities;
using MediaAssistant.Printers.P53;
using MediaAssistant.Core.Entities;

namespace MediaAssistant.Printers
{
    public class EmxPrinterP53 : EmxPrinter
    {
        public override string QueryParam => "scp53xx";

        public override string EmxSeries => SCP5300;

        public EmxPrinterP53(string name, string series, string serial)
            : base(name, series, serial)
        {
        }

        #region Other

        /// <summary>
        /// Records are built only from MechaParamP53 values; any other CPBCommon subtype yields
        /// null. The user flag passed for the media type is the inverse of isStandardMedia.
        /// </summary>
        protected override Core.UseCases.MediaManagement.MediaRecord? CreateMediaRecord(CPBCommon mechaParam, EmxInfo emxInfo, bool isStandardMedia)
        {
            Core.UseCases.MediaManagement.MediaType mediaType = GetMediaTypeForRecord(mechaParam.MediaID, !isStandardMedia);

            return mechaParam switch
            {
                MechaParamP53 mechaParamP53 => new MediaRecordP53(emxInfo, mechaParamP53, mediaType),
                _ => null
            };
        }

        /// <summary>
        /// Replaces the caller's whole record with the one read from the definition file of the
        /// same MediaID. The printer's MediaName array is first copied into that record from index
        /// 0, so the name stays the printer's. On any EMX error the caller's record is left
        /// untouched.
        /// </summary>
        protected void SetStandardMediaMechaParamFromEmx(ref MechaParamP53 standardMechaParam)
        {
            var error = EmxSdk.GetEMXInfo(Series, standardMechaParam.MediaID, out MechaParamP53 verifyMechaParam);

            if (error == EMXResult.NoError)
            {
                //NOTE: MediaNameはEP_GetMediaInfoIDが返すモノを使う事
                standardMechaParam.MediaName.CopyTo(verifyMechaParam.MediaName, 0);

                standardMechaParam = verifyMechaParam;
            }
        }

        /// <summary>
        /// Unlike the standard case, only Vendor is taken from the definition file, and every other
        /// field keeps the printer's value. An EMX error leaves the record unchanged.
        /// </summary>
        protected void SetVendorNameFromEmx(ref MechaParamP53 userMechaParam)
        {
            var error = EmxSdk.GetEMXInfo(Series, userMechaParam.MediaID, out MechaParamP53 verifyMechaParam);

            if (error == EMXResult.NoError)
            {
                //Vendor名はEMXから取得する。
                userMechaParam.Vendor = verifyMechaParam.Vendor;
            }
        }

        protected override async Task<Result<EmxPrinterError, CPBCommon[]>> GetStandardMediaMechaParamListAsync()
        {
            // uint.MaxValue is passed in place of a single id, and every element of the returned
            // array is then processed.
            var mechas = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP53>(_handle, uint.MaxValue, EP_MediaType.StandardMediaP53);

            if (mechas.Error == EP_Error.NoError)
            {
                for (int i = 0; i < mechas.Value.Length; i++)
                {
                    // The genuine flag is saved and restored because the record swap below takes
                    // every field from the definition file, and this flag must keep the printer's
                    // value.
                    var genuine = mechas.Value[i].IsPrintersGenuineMedia;
                    SetStandardMediaMechaParamFromEmx(ref mechas.Value[i]);
                    mechas.Value[i].IsPrintersGenuineMedia = genuine;
                }
            }

            // On a printer error the array is returned as it is with the mapped error, so callers
            // must check Error before using Value.
            return Result.New(ToEmxPrinterError(mechas.Error), (CPBCommon[])mechas.Value);
        }

        protected override async Task<Result<EmxPrinterError, CPBCommon[]>> GetUserMediaMechaParamListAsync()
        {
            var mechas = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP53>(_handle, uint.MaxValue, EP_MediaType.UserMediaP53);

            if (mechas.Error == EP_Error.NoError)
            {
                for (int i = 0; i < mechas.Value.Length; i++)
                {
                    SetVendorNameFromEmx(ref mechas.Value[i]);
                }
            }

            return Result.New(ToEmxPrinterError(mechas.Error), (CPBCommon[])mechas.Value);
        }

        protected override async Task<Result<EmxPrinterError, CPBCommon>> GetMediaInfoIDAsync(uint emxId)
        {
            var standardMedias = await PrinterIF.EP_GetStandardMediaSummaryAsync(_handle);

            if (standardMedias.Error != EP_Error.NoError)
            {
                return Result.New<EmxPrinterError, CPBCommon>(EmxPrinterError.EP_Error, null);
            }

            // Membership in the printer's standard summary decides the path. For example, if the
            // summary holds ids 1, 2 and 3, id 2 goes to the standard lookup and id 7 goes to the
            // user lookup.
            if (standardMedias.Value.Any(o => o == emxId))
            {
                return await GetStandardMediaMechaParamAsync(emxId);
            }

            // Unlike GetMediaInfoIDOnPrinterAsync, this user path can fall back to the definition
            // file.
            return await GetUserMediaMechaParamAsync(emxId);
        }

        protected override async Task<Result<EmxPrinterError, CPBCommon>> GetMediaInfoIDOnPrinterAsync(uint emxId)
        {
            var standardMedias = await PrinterIF.EP_GetStandardMediaSummaryAsync(_handle);

            if (standardMedias.Error != EP_Error.NoError)
            {
                return Result.New<EmxPrinterError, CPBCommon>(EmxPrinterError.EP_Error, null);
            }

            if (standardMedias.Value.Any(o => o == emxId))
            {
                //標準メディアはEMXで取得
                return await GetStandardMediaMechaParamAsync(emxId);
            }

            return await GetUserMediaMechaParamOnPrinterAsync(emxId);
        }

        protected override async Task<Result<EmxPrinterError, CPBCommon>> GetStandardMediaMechaParamAsync(uint emxId)
        {
            var mechaParam = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP53>(_handle, emxId, EP_MediaType.StandardMediaP53);

            if (mechaParam.Error != EP_Error.NoError)
            {
                return Result.New<EmxPrinterError, CPBCommon>(ToEmxPrinterError(mechaParam.Error), null);
            }

            // A lookup by a single id reads its record from the first element of the returned
            // array.
            var mechaParam0 = mechaParam.Value[0];
            SetStandardMediaMechaParamFromEmx(ref mechaParam0);

            return Result.New<EmxPrinterError, CPBCommon>(EmxPrinterError.NoError, mechaParam0);
        }

        protected override async Task<Result<EmxPrinterError, CPBCommon>> GetUserMediaMechaParamAsync(uint emxId)
        {
            var mechaParam = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP53>(_handle, emxId, EP_MediaType.UserMediaP53);

            //NOTE: プリンターが稼働中だと、ユーザーメディアのGetMediaInfoIDは失敗する。
            //むしろ、何も出来ないジャン！
            if (mechaParam.Error == EP_Error.NoError)
            {
                var mechaParam0 = mechaParam.Value[0];
                SetVendorNameFromEmx(ref mechaParam0);
                return Result.New<EmxPrinterError, CPBCommon>(EmxPrinterError.NoError, mechaParam0);
            }
            else if (mechaParam.Error == EP_Error.NotFound)
            {
                // When the printer reports NotFound, the medium is loaded from its definition file
                // alone, so a user medium that exists only as a file can still be returned.
                if (EmxSdk.GetEMXInfo(Series, emxId, out MechaParamP53 mechaParamP53) == EMXResult.NoError)
                {
                    SetVendorNameFromEmx(ref mechaParamP53);
                    return Result.New<EmxPrinterError, CPBCommon>(EmxPrinterError.NoError, mechaParamP53);
                }
            }

            // Any other printer error, or a failed file read after NotFound, returns null with the
            // printer's mapped error.
            return Result.New<EmxPrinterError, CPBCommon>(ToEmxPrinterError(mechaParam.Error), null);
        }

        /// <summary>
        /// Works like GetUserMediaMechaParamAsync but has no file fallback, so a medium that is not
        /// on the printer gives an error.
        /// </summary>
        protected async Task<Result<EmxPrinterError, CPBCommon>> GetUserMediaMechaParamOnPrinterAsync(uint emxId)
        {
            var mechaParam = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP53>(_handle, emxId, EP_MediaType.UserMediaP53);

            //NOTE: プリンターが稼働中だと、ユーザーメディアのGetMediaInfoIDは失敗する。
            //むしろ、何も出来ないジャン！
            if (mechaParam.Error == EP_Error.NoError)
            {
                var mechaParam0 = mechaParam.Value[0];
                SetVendorNameFromEmx(ref mechaParam0);
                return Result.New<EmxPrinterError, CPBCommon>(EmxPrinterError.NoError, mechaParam0);
            }

            return Result.New<EmxPrinterError, CPBCommon>(ToEmxPrinterError(mechaParam.Error), null);
        }

        public override Result<EmxPrinterError, CPBCommon> GetEmxMechaParam(uint emxId)
        {
            // Success depends only on the EMX_INFO_1 query. The status of the MechaParamP53 read
            // below is discarded, and its value is returned once this query succeeds.
            var errorCheck = EmxSdk.GetEMXInfo(Series, emxId, out EMX_INFO_1[] infos);

            _ = EmxSdk.GetEMXInfo(Series, emxId, out MechaParamP53 mechaParam);

            if (errorCheck != EMXResult.NoError)
            {
                return Result.New<EmxPrinterError, CPBCommon>(EmxPrinterError.EMX_Error, null);
            }

            return Result.New<EmxPrinterError, CPBCommon>(EmxPrinterError.NoError, mechaParam);
        }

        public override async Task<Result<EmxPrinterError, uint?>> EditMediaAsync(uint emxId, MechaParamInfoBase mechaParam, uint inkDensityColor, uint inkDensityBlack, IEnumerable<IccProfileInfo>? profiles, ProfileTypes? targetProfileType, bool isOnPrinterMedia)
        {
            EMX_INK_DENSITY_INFO_1 inkDensityInfo = new EMX_INK_DENSITY_INFO_1()
            {
                ink_density_color = inkDensityColor,
                ink_density_black = inkDensityBlack,
            };

            // This is the id of the definition file to edit. It stays emxId unless a new file is
            // created for the profiles.
            uint updEmxId = emxId;

            if (isOnPrinterMedia)
            {
                // For a medium stored on the printer, the printer must be online before any file
                // is touched, so an offline printer leaves the files unchanged.
                var state = await PrinterIF.EP_IsOnlineAsync(_handle);

                if (state != EP_Error.NoError)
                {
                    return Result.New(EmxPrinterError.EP_Error);
                }
            }

            CPBCommon printerValue;

            // Any non-null profiles value, even an empty one, takes the file creation path.
            if (profiles is not null)
            {
                //NOTE: ICCプロファイル始まり

                var profileInfos = profiles.Select(o => SdkValueConverter.ToPrinterValue(o)).ToArray();

                var printerValueForNewEmx = SdkValueConverter.ToPrinterValue(mechaParam);

                EMX_INFO_1 newEmxInfo1;

                {
                    // Creates a new definition file from emxId, the edited parameters and the
                    // converted profiles. The new file's id comes back in newEmxInfo1.
                    var error = EmxSdk.CreateEMXFile(Series, emxId, printerValueForNewEmx, profileInfos, out newEmxInfo1);
                    if (error != EMXResult.NoError)
                    {
                        return Result.New(EmxPrinterError.EmxCreateFailed);
                    }
                }

                // The parameters are read back from the new file, so the later edit uses what the
                // file holds rather than the caller's converted values.
                var check = GetEmxMechaParam(newEmxInfo1.id);

                //NOTE: 追加したemxの情報を取得できない
                if (check.Error != EmxPrinterError.NoError)
                {
                    return Result.New(check.Error);
                }
                printerValue = check.Value;

                // From here on the new file is the edit target. For example, with emxId 10 and a
                // new file id of 11, file 11 is edited while the printer update below still
                // addresses 10.
                updEmxId = newEmxInfo1.id;
            }
            else
            {
                printerValue = SdkValueConverter.ToPrinterValue(mechaParam);
            }

            EMX_PROFILE_INFO_1[] emxprofiles;

            {
                // The profile list already stored in the target file is passed unchanged to the
                // edit, so the file keeps its profiles.
                var error = EmxSdk.GetEMXInfo(Series, updEmxId, out emxprofiles);

                //NOTE: 对象となるemxidを取得できない！
                if (error != EMXResult.NoError)
                {
                    // Failures from this point on return the MediaID with the error, so callers
                    // can still tell which medium was involved.
                    return Result.New<EmxPrinterError, uint?>(EmxPrinterError.EmxSdkApiFail, printerValue.MediaID);
                }
            }

            {
                // Writes the parameters and both ink densities into the target file. The file info
                // returned here is not used.
                var error = EmxSdk.EditEMXFile(Series, updEmxId, printerValue, inkDensityInfo, emxprofiles, out EMX_INFO_1 newEmxInfo1);

                if (error != EMXResult.NoError)
                {
                    return Result.New<EmxPrinterError, uint?>(EmxPrinterError.EmxSdkApiFail, printerValue.MediaID);
                }
            }

            if (isOnPrinterMedia)
            {
                //プリンター側のユーザーメディアだったら、EMX_PROFILEで指定したパスが存在していないと。。。
                var target = await PrinterIF.EP_GetMediaInfoIDAsync<MechaParamP53>(_handle, emxId, EP_MediaType.UserMediaP53);

                // The printer is updated only when it still holds a user medium with the original
                // emxId. Otherwise only the file changed and NoError is returned.
                if (target.Error == EP_Error.NoError)
                {
                    var result = await PrinterIF.EP_EditMediaInfoIDAsync(_handle, emxId, printerValue);
                    // The printer's own result sets the returned error here, even though the file
                    // edit has already succeeded.
                    return Result.New<EmxPrinterError, uint?>(ToEmxPrinterError(result), printerValue.MediaID);
                }
            }

            return Result.New<EmxPrinterError, uint?>(EmxPrinterError.NoError, printerValue.MediaID);
        }

        #endregion
    }
}
