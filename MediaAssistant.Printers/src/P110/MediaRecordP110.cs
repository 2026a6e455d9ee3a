using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MediaAssistant.Core.Entities;
using MediaAssistant.Core.UseCases.MediaManagement;
using MediaAssistant.Printers.SDK;

namespace MediaAssistant.Printers.P110
{
    /// <summary>
    /// <para>This class defines a media information for newer printers.</para>
    /// </summary>
    public class MediaRecordP110 : MediaRecord
    {
        #region Constructors
        /// <summary>
        /// <para>Initialize an instance of the <see cref="MediaRecordP110"/> class with specified ID number and media name.</para>
        /// </summary>
        /// <param name="id">Specify the ID number of media.</param>
        /// <param name="group">Specify the group value.</param>
        /// <param name="mediaName">Specify the name of media.</param>
        /// <param name="vendor"><inheritdoc/></param>
        /// <param name="recordStatus"><inheritdoc/></param>
        /// <param name="type">Specify the media type. See <see cref="MediaType"/>.</param>
        /// <param name="isSupportPSUnit"><inheritdoc/></param>
        /// <param name="canEdit"><inheritdoc/></param>
        /// <param name="canRemove"><inheritdoc/></param>
        /// <param name="hasEmxInfo"><inheritdoc/></param>
        /// <param name="emxPath"><inheritdoc/></param>
        /// <param name="emxFileName"><inheritdoc/></param>
        /// <param name="mediaCategoryName">Specify the media category name.</param>
        /// <param name="emxType"><inheritdoc/></param>
        /// <param name="mediaCategorySortingValue">Specify the media category sorting value.</param>
        public MediaRecordP110(uint id, int group, string mediaName, string vendor, RecordStatusType recordStatus, MediaType type, bool isSupportPSUnit, bool canEdit, bool canRemove, bool hasEmxInfo, string? emxPath, string? emxFileName, string? mediaCategoryName, EMXType emxType, int mediaCategorySortingValue)
            : base(id, group, mediaName, vendor, recordStatus, type, isSupportPSUnit, canEdit, canRemove, hasEmxInfo, emxPath, emxFileName, mediaCategoryName, emxType, mediaCategorySortingValue)
        {
        }
        /// <summary>
        /// <para>Initialize an instance of the <see cref="MediaRecordP110"/> class with specified EMX information and P110 media mechanical parameters.</para>
        /// </summary>
        /// <param name="emxInfo">Specify an EMX information object.</param>
        /// <param name="mechaParam">Specify a P110 media mechanical parameters object.</param>
        /// <param name="mediaType">Specify a media type. See <see cref="MediaType"/>.</param>
        public MediaRecordP110(EmxInfo? emxInfo, MechaParamP110 mechaParam, MediaType mediaType)
        {
            this.ID = mechaParam.MediaID;
            this.Group = mechaParam.MediaCategory;
            // The media name is stored encoded and is decoded as UTF-8 for display.
            this.MediaName = EncodingExtensions.Decode(Encoding.UTF8, mechaParam.MediaName);
            this.Vendor = mechaParam.Vendor;
            this.RecordStatus = emxInfo is null ? RecordStatusType.NotAcquired : RecordStatusType.Applied;
            this.MediaType = mediaType;
            this.IsSupportPSUnit = false;
            // Only user media can be edited, and genuine media can never be removed.
            this.CanEdit = this.MediaType == MediaType.Cloned;
            this.CanRemove = this.MediaType != MediaType.Standard;
            // Without EMX information the record has no EMX path or file name, and
            // HasEmxInformation is false.
            this.HasEmxInformation = emxInfo?.HasInformation ?? false;
            this.EmxPath = emxInfo?.FilePath;
            this.EmxFileName = emxInfo?.FileName;
            this.MediaCategoryName = GetMediaCategoryName(mechaParam.MediaCategory);
            this.EMXType = GetEMXType(mechaParam.MediaID);
            this.MediaCategorySortingValue = ConvertMediaCategoryToSortValue(mechaParam.MediaCategory);
        }
        #endregion // Constructors

        #region Dictionaries
        /// <summary>
        /// Display names by category code. 0xFF is the user custom category, which has no entry in
        /// the editor's choice lists.
        /// </summary>
        public static readonly Dictionary<int, string> MediaTypesP110 = new()
        {
            { 0x01,Properties.Resources.Str_MediaType_Common_PhotoPaper_Nihonbashi },
            { 0x03,Properties.Resources.Str_MediaType_Common_MattePaper_Nihonbashi },
            { 0x05,Properties.Resources.Str_MediaType_Common_Canvas_Nihonbashi },
            { 0x06,Properties.Resources.Str_MediaType_Common_PlanePaper_Nihonbashi },
            { 0x09,Properties.Resources.Str_MediaType_Common_CAD_Nihonbashi },
            { 0xFE,Properties.Resources.Str_MediaType_Common_Others_Nihonbashi },
            { 0xFF,Properties.Resources.Str_MediaType_Common_UserCustomPaper },
        };
        /// <summary>
        /// Sort order by category code: photo, matte, CAD, canvas, plain, others, then user custom
        /// last at 99.
        /// </summary>
        public static readonly Dictionary<int, int> MediaCategorySortingValueP110 = new()
        {
            { 0x01,1 },
            { 0x03,2 },
            { 0x05,4 },
            { 0x06,5 },
            { 0x09,3 },
            { 0xFE,6 },
            { 0xFF,99 },
        };
        #endregion // Dictionaries

        #region Public Methods Select
        /// <summary>
        /// <para>Convert media category num into sorting value.</para>
        /// </summary>
        /// <returns>Sorting value</returns>
        public int ConvertMediaCategoryToSortValue(int MediaCategoryNum)
        {
            // An unknown category code leaves value at 0, so unknown categories sort before all
            // known ones.
            MediaCategorySortingValueP110.TryGetValue(MediaCategoryNum, out int value);
            return value;
        }
        /// <summary>
        /// <para>Get media category name from media category num.</para>
        /// </summary>
        /// <returns>Media category name</returns>
        public string GetMediaCategoryName(int MediaCategoryNum)
        {
            // An unknown category code returns null, not an empty name.
            MediaTypesP110.TryGetValue(MediaCategoryNum, out string value);
            return value;
        }
        /// <summary>
        /// <para>Get EMX type.</para>
        /// </summary>
        /// <returns>EMX Type</returns>
        public EMXType GetEMXType(uint emxId)
        {
            // The SDK type maps onto the app's EMX types; EPML and its Kadenz variant both become
            // EPML, and any other type becomes None.
            var type = EmxSdk.GetEMXType(nameof(MediaTypesP110), emxId);
            if (type is EMX_TYPE.Genuine)
            {
                return EMXType.Genuine;
            }
            else if (type is EMX_TYPE.EMYv2)
            {
                return EMXType.EMYv2;
            }
            else if (type is EMX_TYPE.EMY)
            {
                return EMXType.EMY;
            }
            else if (type is EMX_TYPE.EPML || type is EMX_TYPE.EPML_Kadenz)
            {
                return EMXType.EPML;
            }
            return EMXType.NONE;
        }
        #endregion
    }
}
