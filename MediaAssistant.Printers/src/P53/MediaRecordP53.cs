/*
 * Builds a list record for one P53 medium, either from values the caller already has or from its
 * mechanical parameters plus optional EMX information. Category codes become a localized display
 * name and a sort value through two static tables. The media ID is classified into an EMXType by
 * way of EmxSdk.
 */
using MediaAssistant.Printers.SDK;
using MediaAssistant.Core.UseCases.MediaManagement;
using MediaAssistant.Core.Entities;
using System.Collections.Generic;
using System.Text;
using MediaAssistant.Printers.Properties;

namespace MediaAssistant.Printers.P53
{
    public class MediaRecordP53 : MediaRecord
    {
        /// <summary>
        /// Display names come from the localized resources. A code missing here makes
        /// GetMediaCategoryName return null.
        /// </summary>
        public static readonly Dictionary<int, string> MediaTypesP53 = new Dictionary<int, string>
        {
            { 1, Resources.Str_MediaType_Common_PhotoPaper},
            { 2, Resources.Str_MediaType_Common_ProofingPaper},
            { 3, Resources.Str_MediaType_Common_MattePaper},
            { 4, Resources.Str_MediaType_Common_FineArtPaper},
            { 5, Resources.Str_MediaType_Common_Canvas},
            { 6, Resources.Str_MediaType_Common_PlanePaper},
            { 254, Resources.Str_MediaType_Common_Others},
            { 255, Resources.Str_MediaType_Common_UserCustomPaper}
        };
        
        // Sorting value converter
        public static readonly Dictionary<int, int> MediaCategorySortingValueP53 = new Dictionary<int, int>
        {
            {1, 1},      //	Photo paper
            {2, 2},      //	Proofing paper
            {3, 4},      // Matte paper
            {4, 3},      // Fine art paper
            {5, 5},      //	Canvas
            {6, 6},      //	Plain paper
            {254, 7},    //	Others
            {255, 99},   //      User Custom paper
        };
        
        /// <summary>
        /// Hands every supplied field straight to the base record without lookups, for callers that
        /// already have all the values.
        /// </summary>
        public MediaRecordP53(uint id, int group, string mediaName, string vendor, RecordStatusType recordStatus, MediaType type, bool isSupportPSUnit, bool canEdit, bool canRemove, bool hasEmxInfo, string emxPath, string emxFileName, string mediaCategoryName, EMXType emxType, int mediaCategorySortingValue) : base(id, group, mediaName, vendor, recordStatus, type, isSupportPSUnit, canEdit, canRemove, hasEmxInfo, emxPath, emxFileName, mediaCategoryName, emxType, mediaCategorySortingValue)
        {
        }

        /// <summary>
        /// A null emxInfo gives NotAcquired status and null EMX path and file name, while a
        /// non-null one gives Applied. Only cloned media can be edited, and any medium except
        /// standard media can be removed. Group, category name and sort value all come from the
        /// same MediaCategory code.
        /// </summary>
        public MediaRecordP53(EmxInfo emxInfo, MechaParamP53 mechaParam, MediaType mediaType)
        {
            ID = mechaParam.MediaID;
            Group = mechaParam.MediaCategory;
            MediaName = Encoding.UTF8.Decode(mechaParam.MediaName);
            Vendor = mechaParam.Vendor;
            RecordStatus = emxInfo != null ? RecordStatusType.Applied : RecordStatusType.NotAcquired;
            MediaType = mediaType;
            IsSupportPSUnit = false;
            CanEdit = MediaType == MediaType.Cloned;
            CanRemove = MediaType != MediaType.Standard;
            HasEmxInformation = emxInfo?.HasInformation == true;
            EmxPath = emxInfo?.FilePath;
            EmxFileName = emxInfo?.FileName;
            MediaCategoryName = GetMediaCategoryName(mechaParam.MediaCategory);
            EMXType = GetEMXType(mechaParam.MediaID);
            MediaCategorySortingValue = ConvertMediaCategoryToSortValue(mechaParam.MediaCategory);
        }

        /// <summary>
        /// An unlisted category leaves Value at its default of 0, so such media get sort value 0.
        /// For example, code 4 gives 3 and 255 gives 99.
        /// </summary>
        public int ConvertMediaCategoryToSortValue(int MediaCategoryNum)
        {
            MediaCategorySortingValueP53.TryGetValue(MediaCategoryNum, out int Value);
            return Value;
        }
        
        public string GetMediaCategoryName(int MediaCategoryNum)
        {
            MediaTypesP53.TryGetValue(MediaCategoryNum, out string sValue);
            return sValue;
        }

        /// <summary>
        /// EPML and EPML_Kadenz both become EPML. Any result not tested here falls through to NONE.
        /// </summary>
        public EMXType GetEMXType(uint emxId)
        {
            var eEmxType = EmxSdk.GetEMXType(nameof(MediaTypesP53), emxId);

            if (eEmxType == EMX_TYPE.Genuine) return EMXType.Genuine;
            if (eEmxType == EMX_TYPE.EMYv2) return EMXType.EMYv2;
            if (eEmxType == EMX_TYPE.EMY) return EMXType.EMY;
            if (eEmxType == EMX_TYPE.EPML || eEmxType == EMX_TYPE.EPML_Kadenz) return EMXType.EPML;
            return EMXType.NONE;
        }
    }
}
