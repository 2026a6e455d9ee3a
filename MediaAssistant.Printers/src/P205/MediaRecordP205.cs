/*
 * Builds a list record for one P205 medium from its mechanical parameters and optional EMX
 * information, filling every display field in the constructor. Category codes become a display
 * name and a sort value through two static tables. The media ID is classified into an EMXType by
 * way of EmxSdk.
 */
using MediaAssistant.Printers.SDK;
using MediaAssistant.Core.UseCases.MediaManagement;
using MediaAssistant.Core.Entities;
using System.Collections.Generic;

namespace MediaAssistant.Printers.P205
{
    public class MediaRecordP205 : MediaRecord
    {
        /// <summary>
        /// A code missing from this table makes GetMediaCategoryName return null.
        /// </summary>
        public static readonly Dictionary<int, string> MediaTypesP205 = new Dictionary<int, string>
        {
            { 1, "Photo paper"},
            { 2, "Proofing paper"},
            { 3, "Matte paper"},
            { 4, "Fine art paper"},
            { 5, "Canvas"},
            { 6, "Plain paper"},
            { 254, "Others"},
            { 255, "User Custom paper"}
        };

        // Sorting value converter
        public static readonly Dictionary<int, int> MediaCategorySortingValueP205 = new Dictionary<int, int>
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
        /// A null emxInfo gives NoInformation status and null EMX path and file name. Only
        /// user-custom media can be edited, and any medium except built-in media can be removed.
        /// Group and the category name and sort value all derive from the same MediaCategory code.
        /// </summary>
        public MediaRecordP205(EmxInfo emxInfo, MechaParamP205 mechaParam, MediaType mediaType)
        {
            ID = mechaParam.MediaID;
            Group = mechaParam.MediaCategory;
            MediaName = mechaParam.MediaName.Decode();
            Vendor = mechaParam.Vendor;
            RecordStatus = emxInfo != null ? RecordStatusType.HasInformation : RecordStatusType.NoInformation;
            MediaType = mediaType;
            IsSupportPSUnit = false;
            CanEdit = MediaType == MediaType.UserCustom;
            CanRemove = MediaType != MediaType.Built_In;
            HasEmxInformation = emxInfo?.HasInformation == true;
            EmxPath = emxInfo?.FilePath;
            EmxFileName = emxInfo?.FileName;
            MediaCategoryName = GetMediaCategoryName(mechaParam.MediaCategory);
            EMXType = GetEMXType(mechaParam.MediaID);
            MediaCategorySortingValue = ConvertMediaCategoryToSortValue(mechaParam.MediaCategory);
        }

        public int ConvertMediaCategoryToSortValue(int MediaCategoryNum)
        {
            // TryGetValue leaves Value at 0 for an unlisted category, so such media get sort value
            // 0. Listed codes map as in the table: 3 gives 4, 4 gives 3, and 254 gives 7.
            MediaCategorySortingValueP205.TryGetValue(MediaCategoryNum, out int Value);
            return Value;
        }
        
        public string GetMediaCategoryName(int MediaCategoryNum)
        {
            MediaTypesP205.TryGetValue(MediaCategoryNum, out string sValue);
            return sValue;
        }

        /// <summary>
        /// EPML and EPML_Kadenz both map to EPMLX. Any SDK result not tested here falls through to
        /// No_emx.
        /// </summary>
        public EMXType GetEMXType(uint emxId)
        {
            var eEmxType = EmxSdk.GetEMXType(nameof(Enums.EMX_TYPE), emxId);

            if (eEmxType == EMX_TYPE.Genuine) return EMXType.Genuine;
            if (eEmxType == EMX_TYPE.EMYv2) return EMXType.EMYv2;
            if (eEmxType == EMX_TYPE.EMY) return EMXType.EMY;
            if (eEmxType == EMX_TYPE.EPML || eEmxType == EMX_TYPE.EPML_Kadenz) return EMXType.EPMLX;
            return EMXType.No_emx;
        }
    }
}
