/*
 * Builds list records for P205 media from a raw parameter block and its EMX information. It maps
 * the numeric media category to a display name and a sort value, and converts the SDK's EMX type
 * to the core enum. The two static tables share their keys and add entry 255 for custom media,
 * which the edit dialog does not offer.
 */
using MediaAssistant.Core.Entities;
using MediaAssistant.Core.UseCases.MediaManagement;
using MediaAssistant.Printers.Properties;
using MediaAssistant.Printers.SDK;
using System.Collections.Generic;
using System.Text;

namespace MediaAssistant.Printers.P205 {

    /// <summary>
    /// Fields are set by the base constructor or, in the second constructor, assigned one by one.
    /// </summary>
    public class MediaRecordP205 : MediaRecord {

        public static readonly Dictionary<int, string> MediaTypesP205 = new Dictionary<int, string>() {
            { 1, Resources.Str_MediaType_Common_PhotoPaper },
            { 2, Resources.Str_MediaType_Common_ProofingPaper },
            { 3, Resources.Str_MediaType_Common_MattePaper },
            { 4, Resources.Str_MediaType_Common_FineArtPaper },
            { 5, Resources.Str_MediaType_Common_Canvas },
            { 6, Resources.Str_MediaType_Common_PlanePaper },
            { 254, Resources.Str_MediaType_Common_Others },//fixed Media Category for Others option
            { 255, Resources.Str_MediaType_Common_UserCustomPaper }, //Custom media
        };
        
        //The value is same as MediaTypesP205, but order is different
        public static readonly Dictionary<int, int> MediaCategorySortingValueP205 = new Dictionary<int, int>() {
            { 1, 1 }, //Photo
            { 2, 2 }, //Proofing
            { 4, 3 }, //Fine Art
            { 3, 4 }, //Matte
            { 5, 5 }, //Canvas
            { 6, 6 }, //Plane
            { 254, 7 }, //Others (fixed Media Category for Others option)
            { 255, 99 }, //hardcode for Custom media
        };

        public MediaRecordP205(uint id, int group, string mediaName, string vendor, RecordStatusType recordStatus, MediaType type
            , bool isSupportPSUnit, bool canEdit, bool canRemove, bool hasEmxInfo, string emxPath, string emxFileName, string modelName, EMXType emxType, int mediaCategorySortingValue)
            : base(id, group, mediaName, vendor, recordStatus, type, isSupportPSUnit, canEdit, canRemove, hasEmxInfo, emxPath, emxFileName, modelName, emxType, mediaCategorySortingValue)
        { }

        /// <summary>
        /// A missing emxInfo marks the record NotAcquired and leaves the EMX path, file name and
        /// HasEmxInformation empty or false.
        /// </summary>
        public MediaRecordP205(EmxInfo emxInfo, MechaParamP205 mechaParam, MediaType mediaType)
        {
            ID = mechaParam.MediaID;
            Group = mechaParam.MediaCategory;
            MediaName = Encoding.UTF8.Decode(mechaParam.MediaName);
            Vendor = mechaParam.Vendor;
            RecordStatus = emxInfo != null ? RecordStatusType.Applied : RecordStatusType.NotAcquired;
            MediaType = mediaType;
            var iccProfName = mechaParam.IccProfile != null ? Encoding.UTF8.Decode(mechaParam.IccProfile) : null;
            // PS unit support is read from whether an ICC profile name is present, not from a
            // separate flag.
            IsSupportPSUnit = !string.IsNullOrEmpty(iccProfName);
            // Only cloned media can be edited, but any type other than Standard can be removed.
            CanEdit = MediaType == MediaType.Cloned;
            CanRemove = MediaType != MediaType.Standard;
            HasEmxInformation = emxInfo?.HasInformation ?? false;
            EmxPath = emxInfo?.FilePath;
            EmxFileName = emxInfo?.FileName;
            MediaCategoryName = GetMediaCategoryName(mechaParam.MediaCategory);
            EMXType = GetEMXType(mechaParam.MediaID);
            MediaCategorySortingValue = ConvertMediaCategoryToSortValue(mechaParam.MediaCategory);
        }

        /// <summary>
        /// An unknown category leaves TryGetValue's default, so the method returns 0.
        /// </summary>
        public int ConvertMediaCategoryToSortValue(int MediaCategoryNum)
        {
            MediaCategorySortingValueP205.TryGetValue(MediaCategoryNum, out int retSortValue);
            return retSortValue;
        }

        /// <summary>
        /// Returns null for a category not in MediaTypesP205.
        /// </summary>
        public string GetMediaCategoryName(int MediaCategoryNum)
        {
            MediaTypesP205.TryGetValue(MediaCategoryNum, out string retCategoryName);
            return retCategoryName;
        }

        /// <summary>
        /// Both EPML and EPML_Kadenz become EPML, and every unlisted SDK type maps to NONE.
        /// </summary>
        public EMXType GetEMXType(uint emxId)
        {
            var type = EmxSdk.GetEMXType("MediaTypesP205", emxId);
            if(type == EMX_TYPE.Genuine) {
                return EMXType.Genuine;
            } else if(type == EMX_TYPE.EMYv2) {
                return EMXType.EMYv2;
            } else if(type == EMX_TYPE.EMY) {
                return EMXType.EMY;
            } else if(type == EMX_TYPE.EPML || type == EMX_TYPE.EPML_Kadenz) {
                return EMXType.EPML;
            } else {
                return EMXType.NONE;
            }
        }
    }
}
