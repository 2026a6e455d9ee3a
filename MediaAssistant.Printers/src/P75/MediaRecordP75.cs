/*
 * Builds one media list record for a P75 printer, either from ready values passed to the base
 * constructor or derived from a media's mechanical settings plus its EMX info, which may be null.
 * The derived form maps the category number to a display name and a sort key through two static
 * tables and asks the EMX SDK for the EMX type of the media ID.
 */
using MediaAssistant.Core.Entities;
using MediaAssistant.Core.UseCases.MediaManagement;
using MediaAssistant.Printers.Properties;
using MediaAssistant.Printers.SDK;
using System.Collections.Generic;
using System.Text;

namespace MediaAssistant.Printers.P75
{
    public class MediaRecordP75 : MediaRecord
    {
        public MediaRecordP75(uint id, int group, string mediaName, string vendor, RecordStatusType recordStatus, MediaType type, bool isSupportPSUnit, bool canEdit, bool canRemove, bool hasEmxInfo, string emxPath, string emxFileName, string mediaCategoryName, EMXType emxType, int mediaCategorySortingValue)
            : base(id, group, mediaName, vendor, recordStatus, type, isSupportPSUnit, canEdit, canRemove, hasEmxInfo, emxPath, emxFileName, mediaCategoryName, emxType, mediaCategorySortingValue)
        {
        }

        /// <summary>
        /// emxInfo may be null: the record is then NotAcquired, has no EMX information and gets a
        /// null path and file name.
        /// </summary>
        public MediaRecordP75(EmxInfo emxInfo, MechaParamP75 mechaParam, MediaType mediaType)
        {
            this.ID = mechaParam.MediaID;
            this.Group = mechaParam.MediaCategory;
            this.MediaName = Encoding.UTF8.Decode(mechaParam.MediaName);
            this.Vendor = mechaParam.Vendor;
            this.RecordStatus = emxInfo != null ? RecordStatusType.Applied : RecordStatusType.NotAcquired;
            this.MediaType = mediaType;

            var iccProfile = mechaParam.IccProfile != null ? Encoding.UTF8.Decode(mechaParam.IccProfile) : null;
            // PS unit support is taken from a non-empty decoded ICC profile; a null profile counts
            // as empty.
            this.IsSupportPSUnit = string.IsNullOrEmpty(iccProfile) ? false : true;
            // Only cloned media can be edited, while every type except Standard can be removed.
            this.CanEdit = MediaType == MediaType.Cloned ? true : false;
            this.CanRemove = MediaType == MediaType.Standard ? false : true;
            this.HasEmxInformation = emxInfo?.HasInformation ?? false;
            this.EmxPath = emxInfo?.FilePath;
            this.EmxFileName = emxInfo?.FileName;
            this.MediaCategoryName = GetMediaCategoryName(mechaParam.MediaCategory);
            this.EMXType = GetEMXType(mechaParam.MediaID);
            this.MediaCategorySortingValue = ConvertMediaCategoryToSortValue(mechaParam.MediaCategory);
        }

        /// <summary>
        /// An unknown category number gives 0, which sorts ahead of every known category; 255 gives
        /// 99 and sorts last.
        /// </summary>
        public int ConvertMediaCategoryToSortValue(int MediaCategoryNum)
        {
            MediaCategorySortingValueP75.TryGetValue(MediaCategoryNum, out int MediaCategorySortingValue);
            return MediaCategorySortingValue;
        }

        /// <summary>
        /// An unknown category number gives null.
        /// </summary>
        public string GetMediaCategoryName(int MediaCategoryNum)
        {
            MediaTypesP75.TryGetValue(MediaCategoryNum, out string MediaCategoryName);
            return MediaCategoryName;
        }

        /// <summary>
        /// Queries the SDK with the name of the category table as a string; both EPML variants map
        /// to EPML and any other SDK value becomes NONE.
        /// </summary>
        public EMXType GetEMXType(uint emxId)
        {
            var oemType = EmxSdk.GetEMXType(nameof(MediaTypesP75), emxId);
            if (oemType == EMX_TYPE.Genuine)
            {
                return EMXType.Genuine;
            }
            if (oemType == EMX_TYPE.EMYv2)
            {
                return EMXType.EMYv2;
            }
            if (oemType == EMX_TYPE.EMY)
            {
                return EMXType.EMY;
            }
            if (oemType == EMX_TYPE.EPML || oemType == EMX_TYPE.EPML_Kadenz)
            {
                return EMXType.EPML;
            }
            return EMXType.NONE;
        }

        public static readonly Dictionary<int, string> MediaTypesP75 = new Dictionary<int, string>()
        {
            { 1, Resources.Str_MediaType_Common_PhotoPaper },
            { 2, Resources.Str_MediaType_Common_ProofingPaper },
            { 3, Resources.Str_MediaType_Common_MattePaper },
            { 4, Resources.Str_MediaType_Common_FineArtPaper },
            { 5, Resources.Str_MediaType_Common_Canvas },
            { 6, Resources.Str_MediaType_Common_PlanePaper },
            { 254, Resources.Str_MediaType_Common_Others },
            { 255, Resources.Str_MediaType_Common_UserCustomPaper },
        };

        /// <summary>
        /// Sort key per category: fine art sorts before matte, so category 4 gives 3 and category 3
        /// gives 4.
        /// </summary>
        public static readonly Dictionary<int, int> MediaCategorySortingValueP75 = new Dictionary<int, int>()
        {
            { 1, 1 }, //PhotoPaper
            { 2, 2 }, //ProofingPaper
            { 3, 4 }, //MattePaper
            { 4, 3 }, //FineArtPaper
            { 5, 5 }, //Canvas
            { 6, 6 }, //PlanePaper
            { 254, 7 }, //Others
            { 255, 99 }, //UserCustomPaper
        };
    }
}
