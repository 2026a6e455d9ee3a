/*
 * Builds the P900 row of a media list, either from values passed straight to MediaRecord or from
 * an EmxInfo plus a MechaParamP900. The second path derives display fields from the category code
 * through two static tables, one for names and one for sort order. It also asks EmxSdk to classify
 * the media ID.
 */
using MediaAssistant.Core.Entities;
using MediaAssistant.Printers.SDK;
using System.Collections.Generic;

namespace MediaAssistant.Printers.P900 {
    public class MediaRecordP900 : Core.UseCases.MediaManagement.MediaRecord {

        public MediaRecordP900(uint id, int group, string mediaName, string vendor, Core.UseCases.MediaManagement.RecordStatusType recordStatus,
            Core.UseCases.MediaManagement.MediaType type, bool isSupportPSUnit, bool canEdit, bool canRemove, bool hasEmxInfo, string emxPath,
            string emxFileName, string mediaCategoryName, Core.UseCases.MediaManagement.EMXType emxType, int mediaCategorySortingValue)
            : base(id, group, mediaName, vendor, recordStatus, type, isSupportPSUnit, canEdit, canRemove, hasEmxInfo, emxPath, emxFileName, mediaCategoryName, emxType, mediaCategorySortingValue) {
        }

        /// <summary>
        /// A null emxInfo marks the record NotAcquired, leaves HasEmxInformation false and sets
        /// both EMX path fields to null. Standard media is editable but not removable; every other
        /// MediaType is the reverse.
        /// </summary>
        public MediaRecordP900(EmxInfo emxInfo, MechaParamP900 mechaParam, Core.UseCases.MediaManagement.MediaType mediaType) {
            ID = mechaParam.MediaID;
            Group = mechaParam.MediaCategory;
            // MediaName is turned into text by the SDK's Decode helper using UTF-8.
            MediaName = SDK.EncodingExtensions.Decode(System.Text.Encoding.UTF8, mechaParam.MediaName);
            Vendor = mechaParam.Vendor;
            RecordStatus = emxInfo != null ? Core.UseCases.MediaManagement.RecordStatusType.Applied : Core.UseCases.MediaManagement.RecordStatusType.NotAcquired;
            MediaType = mediaType;
            IsSupportPSUnit = false;
            CanEdit = MediaType == Core.UseCases.MediaManagement.MediaType.Standard;
            CanRemove = MediaType != Core.UseCases.MediaManagement.MediaType.Standard;
            HasEmxInformation = emxInfo?.HasInformation ?? false;
            EmxPath = emxInfo?.FilePath;
            EmxFileName = emxInfo?.FileName;
            MediaCategoryName = GetMediaCategoryName(mechaParam.MediaCategory);
            EMXType = GetEMXType(mechaParam.MediaID);
            MediaCategorySortingValue = ConvertMediaCategoryToSortValue(mechaParam.MediaCategory);
        }

        public static readonly Dictionary<int, string> MediaTypesP900 = new Dictionary<int, string> {
            { 1, Properties.Resources.Str_MediaType_Common_PhotoPaper },
            { 2, Properties.Resources.Str_MediaType_Common_ProofingPaper },
            { 3, Properties.Resources.Str_MediaType_Common_MattePaper },
            { 4, Properties.Resources.Str_MediaType_Common_FineArtPaper },
            { 5, Properties.Resources.Str_MediaType_Common_Canvas },
            { 6, Properties.Resources.Str_MediaType_Common_PlanePaper },
            { 7, Properties.Resources.Str_MediaType_Common_PostCard },
            { 8, Properties.Resources.Str_MediaType_Common_DiskLabel },
            { 254, Properties.Resources.Str_MediaType_Common_Others },
            { 255, Properties.Resources.Str_MediaType_Common_UserCustomPaper},
        };

        /// <summary>
        /// Sort keys per category code: photo paper (1) comes first and fine art (4) second, while
        /// proofing (2) and user custom (255) share 99 and sort last.
        /// </summary>
        public static readonly Dictionary<int, int> MediaCategorySortingValueP900 = new Dictionary<int, int> {
            { 1, 1 },
            { 2, 99 },
            { 3, 3 },
            { 4, 2 },
            { 5, 4 },
            { 6, 5 },
            { 7, 6 },
            { 8, 7 },
            { 254, 8 },
            { 255, 99 },
        };

        /// <summary>
        /// TryGetValue leaves 0 for an unknown code, which sorts ahead of every listed category.
        /// </summary>
        public int ConvertMediaCategoryToSortValue(int MediaCategoryNum) {
            int returnValue;
            MediaCategorySortingValueP900.TryGetValue(MediaCategoryNum, out returnValue);
            return returnValue;
        }

        /// <summary>
        /// Returns null when the code is not in MediaTypesP900.
        /// </summary>
        public string GetMediaCategoryName(int MediaCategoryNum) {
            string tempMediaCategoryName;

            MediaTypesP900.TryGetValue(MediaCategoryNum, out tempMediaCategoryName);

            return tempMediaCategoryName;
        }

        /// <summary>
        /// Passes the ID with the key "MediaTypesP900" to EmxSdk.GetEMXType and maps the SDK enum
        /// onto the core one. EPML and EPML_Kadenz both become EPML, and any other SDK value gives
        /// NONE.
        /// </summary>
        public Core.UseCases.MediaManagement.EMXType GetEMXType(uint emxId) {
            var emxType = EmxSdk.GetEMXType("MediaTypesP900", emxId);

            if (emxType == EMX_TYPE.Genuine) {
                return Core.UseCases.MediaManagement.EMXType.Genuine;
            }

            if (emxType == EMX_TYPE.EMYv2) {
                return Core.UseCases.MediaManagement.EMXType.EMYv2;
            }

            if (emxType == EMX_TYPE.EMY) {
                return Core.UseCases.MediaManagement.EMXType.EMY;
            }

            if (emxType == EMX_TYPE.EPML || emxType == EMX_TYPE.EPML_Kadenz) {
                return Core.UseCases.MediaManagement.EMXType.EPML;
            }

            return Core.UseCases.MediaManagement.EMXType.NONE;

        }

    }
}
