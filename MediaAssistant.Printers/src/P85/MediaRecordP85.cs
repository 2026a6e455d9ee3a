/*
 * Builds the list-row record for one P85 media entry, either from values passed straight to the
 * MediaRecord base or from a mechanical-parameter struct plus optional EMX info. The second
 * constructor works out every field itself: status and EMX fields come from whether emxInfo is
 * present, edit and remove rights from the media type, and the category name and sort value from
 * static tables keyed by the same category numbers. The sort value also depends on the printer
 * model string, and the EMX type comes from the SDK.
 */
using System.Collections.Generic;
using System.Text;
using MediaAssistant.Core.UseCases.MediaManagement;
using MediaAssistant.Printers.SDK;

namespace MediaAssistant.Printers.P85
{
    /// <summary>
    /// Info about media for P85 printer.
    /// </summary>
    public class MediaRecordP85 : MediaRecord
    {
        /// <summary>
        /// Category numbers 7, 8 and 10 to 253 are not keys, so lookups for them give null.
        /// </summary>
        public static readonly Dictionary<int, string> MediaTypesP85 = new Dictionary<int, string>
        {
            { 1, Printers.Properties.Resources.Str_MediaType_Common_PhotoPaper },
            { 2, Printers.Properties.Resources.Str_MediaType_Common_ProofingPaper },
            { 3, Printers.Properties.Resources.Str_MediaType_Common_MattePaper },
            { 4, Printers.Properties.Resources.Str_MediaType_Common_FineArtPaper },
            { 5, Printers.Properties.Resources.Str_MediaType_Common_Canvas },
            { 6, Printers.Properties.Resources.Str_MediaType_Common_PlanePaper },
            { 9, Printers.Properties.Resources.Str_MediaType_Common_CAD },
            { 254, Printers.Properties.Resources.Str_MediaType_Common_Others },
            { 255, Printers.Properties.Resources.Str_MediaType_Common_UserCustomPaper}
        };

        /// <summary>
        /// Sort positions used when the model falls to the default branch of
        /// ConvertMediaCategoryToSortValue; categories mapped to 99 tie with each other, and
        /// category 6 sorts first.
        /// </summary>
        public static readonly Dictionary<int, int> MediaCategorySortingValueP85R = new Dictionary<int, int>
        {
            { 1, 3 },
            { 2, 99 },
            { 3, 2 },
            { 4, 99 },
            { 5, 5 },
            { 6, 1 },
            { 9, 4 },
            { 254, 6 },
            { 255, 99 }
        };

        /// <summary>
        /// Same keys as the other table in a different order, used for the first group of model
        /// names; here category 1 sorts first and 6 fifth.
        /// </summary>
        public static readonly Dictionary<int, int> MediaCategorySortingValueP85G = new Dictionary<int, int>
        {
            { 1, 1 },
            { 2, 99 },
            { 3, 3 },
            { 4, 2 },
            { 5, 4 },
            { 6, 5 },
            { 9, 99 },
            { 254, 6 },
            { 255, 99 }
        };

        public MediaRecordP85(
            uint id,
            int group,
            string mediaName,
            string vendor,
            RecordStatusType recordStatus,
            MediaType type,
            bool isSupportPSUnit,
            bool canEdit,
            bool canRemove,
            bool hasEmxInfo,
            string emxPath,
            string emxFileName,
            string mediaCategoryName,
            EMXType emxType,
            int mediaCategorySortingValue) : base(id, group, mediaName, vendor, recordStatus, type, isSupportPSUnit, canEdit, canRemove, hasEmxInfo, emxPath, emxFileName, mediaCategoryName, emxType, mediaCategorySortingValue)
        {
        }

        /// <summary>
        /// A null emxInfo gives NotAcquired status, no EMX information and a null path and file
        /// name.
        /// </summary>
        public MediaRecordP85(Core.Entities.EmxInfo emxInfo, Printers.SDK.MechaParamP85 mechaParam, MediaType mediaType) 
        {
            ID = mechaParam.MediaID;
            Group = mechaParam.MediaCategory;
            MediaName = Encoding.UTF8.Decode(mechaParam.MediaName);
            Vendor = mechaParam.Vendor;
            RecordStatus = emxInfo != null ? RecordStatusType.Applied : RecordStatusType.NotAcquired;
            MediaType = mediaType;
            var iccProfileName = mechaParam.IccProfile != null ? Encoding.UTF8.Decode(mechaParam.IccProfile) : null;
            // A missing or empty ICC profile name marks the media as not supporting the PS unit.
            IsSupportPSUnit = !string.IsNullOrEmpty(iccProfileName);
            // Only cloned media can be edited, while every type except Other can be removed.
            CanEdit = MediaType == MediaType.Cloned;
            CanRemove = MediaType != MediaType.Other;
            HasEmxInformation = emxInfo?.HasInformation ?? false;
            EmxPath = emxInfo?.FilePath;
            EmxFileName = emxInfo?.FileName;
            MediaCategoryName = GetMediaCategoryName(mechaParam.MediaCategory);
            EMXType = GetEMXType(mechaParam.MediaID);
            MediaCategorySortingValue = ConvertMediaCategoryToSortValue(mechaParam.MediaCategory, mechaParam.Model);
        }

        /// <summary>
        /// Picks the table by exact, case-sensitive model string: the first five names use the G
        /// table, and any other string, null included, falls to default and uses the R table. A
        /// category missing from the chosen table leaves value at 0, so it sorts ahead of every
        /// listed category. For example, category 3 gives 3 for the first group and 2 otherwise,
        /// and category 7 gives 0 either way.
        /// </summary>
        public int ConvertMediaCategoryToSortValue(int MediaCategoryNum, string modelName)
        {
            int value;
            switch (modelName)
            {
                case "SC-P8500D Series":
                case "SC-P6500 Series":
                case "SC-P6500D Series":
                case "SC-P8500DL Series":
                case "SC-P8500DM Series":
                       MediaCategorySortingValueP85G.TryGetValue(MediaCategoryNum, out value);
                    break;
                case "SC-T7700D Series":
                case "SC-T3700 Series":
                case "SC-T3700D Series":
                case "SC-T5700D Series":
                case "SC-T7700DL Series":
                case "SC-T5700DM Series":
                case "SC-T7700DM Series":
                default:
                        MediaCategorySortingValueP85R.TryGetValue(MediaCategoryNum, out value);
                    break;
            }
            return value;
        }

        public string GetMediaCategoryName(int MediaCategoryNum)
        {
            string value;
            MediaTypesP85.TryGetValue(MediaCategoryNum, out value);
            return value;
        }

        /// <summary>
        /// Passes the table name "MediaTypesP85" with the ID to the SDK and folds the result into
        /// the core enum; both EPML variants become EPML, and any other value becomes NONE.
        /// </summary>
        public EMXType GetEMXType(uint emxId)
        {
            var emxType = MediaAssistant.Printers.SDK.EmxSdk.GetEMXType("MediaTypesP85", emxId);
            if (emxType == MediaAssistant.Printers.SDK.EMX_TYPE.Genuine) return EMXType.Genuine;
            if (emxType == MediaAssistant.Printers.SDK.EMX_TYPE.EMYv2) return EMXType.EMYv2;
            if (emxType == MediaAssistant.Printers.SDK.EMX_TYPE.EMY) return EMXType.EMY;
            if (emxType == MediaAssistant.Printers.SDK.EMX_TYPE.EPML || emxType == MediaAssistant.Printers.SDK.EMX_TYPE.EPML_Kadenz) return EMXType.EPML;
            return EMXType.NONE;
        }
    }
}
