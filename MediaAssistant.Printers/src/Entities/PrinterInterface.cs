/*
 * Implements IPrinterInterface by forwarding every call, one to one, to the matching static method
 * on PrinterSdk, passing handles, IDs and media objects through and returning its results and out
 * values unchanged. The class holds no state, so instances are interchangeable and all behaviour,
 * including errors, comes from PrinterSdk.
 */
using MediaAssistant.Printers.SDK;

namespace MediaAssistant.Printers.Entities
{
    /// <summary>
    /// Opening, closing and clearing the media cache have no async counterpart in
    /// IPrinterInterfaceExtensions and run only synchronously through this class.
    /// </summary>
    public class PrinterInterface : IPrinterInterface
    {
        public EP_Error EP_EditMediaInfoID(int in_handle, uint in_sourceID, CPBCommon in_media)
        {
            return PrinterSdk.EP_EditMediaInfoID(in_handle, in_sourceID, in_media);
        }

        public EP_Error EP_UpdateMediaInfoID(int in_handle, uint in_sourceID, CPBCommon in_media)
        {
            return PrinterSdk.EP_UpdateMediaInfoID(in_handle, in_sourceID, in_media);
        }

        public EP_Error EP_EditMediaInfoToDriverOnly(string in_printerName, int in_dummyBankNo, uint in_sourceID, CPBCommon in_media)
        {
            return PrinterSdk.EP_EditMediaInfoToDriverOnly(in_printerName, in_dummyBankNo, in_sourceID, in_media);
        }

        public EP_Error EP_RemoveMediaInfoID(int in_handle, uint in_id)
        {
            return PrinterSdk.EP_RemoveMediaInfoID(in_handle, in_id);
        }

        public EP_Error EP_RemoveMediaInfoBank(int in_handle, int in_bank)
        {
            return PrinterSdk.EP_RemoveMediaInfoBank(in_handle, in_bank);
        }
        
        /// <summary>
        /// T is passed through to PrinterSdk, which fills out_medias with media objects of that
        /// type.
        /// </summary>
        public EP_Error EP_GetMediaInfoID<T>(int in_handle, uint emxId, EP_MediaType type, out T[] out_medias) where T : CPBCommon, new()
        {
            return PrinterSdk.EP_GetMediaInfoID(in_handle, emxId, type, out out_medias);
        }

        public EP_Error EP_GetStandardMediaSummary(int in_handle, out uint[] io_mediaIdList)
        {
            return PrinterSdk.EP_GetStandardMediaSummary(in_handle, out io_mediaIdList);
        }

        public EP_Error EP_GetUserMediaSummary(int in_handle, out uint[] io_mediaIdList)
        {
            return PrinterSdk.EP_GetUserMediaSummary(in_handle, out io_mediaIdList);
        }

        public EP_Error EP_GetRegisteredMediaSummary(int in_handle, out uint[] io_mediaList)
        {
            return PrinterSdk.EP_GetRegisteredMediaSummary(in_handle, out io_mediaList);
        }

        /// <summary>
        /// Maps to PrinterSdk.EP_GetUserMeidaAllSummary, not a method of the same name, so the
        /// general media summary comes from that SDK call.
        /// </summary>
        public EP_Error EP_GetMediaSummary(int in_handle, out uint[] io_mediaIdList)
        {
            return PrinterSdk.EP_GetUserMeidaAllSummary(in_handle, out io_mediaIdList);
        }

        public EP_Error EP_GetStatus(int in_handle, out STATUS_INFO_1[] out_status)
        {
            return PrinterSdk.EP_GetStatus(in_handle, out out_status);
        }

        /// <summary>
        /// Overload of EP_GetStatus told apart from the one above only by its out parameter type,
        /// OPTION_INFO_1[] instead of STATUS_INFO_1[].
        /// </summary>
        public EP_Error EP_GetStatus(int in_handle, out OPTION_INFO_1[] out_option)
        {
            return PrinterSdk.EP_GetStatus(in_handle, out out_option);
        }

        /// <summary>
        /// Returns a plain int from PrinterSdk rather than an EP_Error, unlike the media and status
        /// calls.
        /// </summary>
        public int EP_OpenPrinter(string in_printerName)
        {
            return PrinterSdk.EP_OpenPrinter(in_printerName);
        }

        /// <summary>
        /// Also returns a raw int, which callers must interpret themselves.
        /// </summary>
        public int EP_ClosePrinter(int in_handle)
        {
            return PrinterSdk.EP_ClosePrinter(in_handle);
        }

        public EP_Error EP_GetDeviceList(out DEVICE_INFO_1[] out_devices)
        {
            return PrinterSdk.EP_GetDeviceList(out out_devices);
        }

        public EP_Error EP_GetDeviceListToDriverOnly(out DEVICE_INFO_1[] out_devices)
        {
            return PrinterSdk.EP_GetDeviceListToDriverOnly(out out_devices);
        }

        public EP_Error EP_GetSerialNoList(out SERIAL_LIST[] out_serial_list)
        {
            return PrinterSdk.EP_GetSerialNoList(out out_serial_list);
        }

        /// <summary>
        /// Takes a handle and an emxID and returns PrinterSdk's error code unchanged.
        /// </summary>
        public EP_Error EP_ClearMediaInfoCache(int in_handle, uint in_emxID)
        {
            return PrinterSdk.EP_ClearMediaInfoCache(in_handle, in_emxID);
        }

        public bool EP_IsMechaParamInfoRegistered(int in_handle)
        {
            return PrinterSdk.EP_IsMechaParamInfoRegistered(in_handle);
        }

        /// <summary>
        /// The string result comes only through the out parameter, and the bool decides whether the
        /// async wrapper uses it.
        /// </summary>
        public bool EP_IsMediaChanged(int in_handle, out string out_changed_dt)
        {
            return PrinterSdk.EP_IsMediaChanged(in_handle, out out_changed_dt);
        }

        public EP_Error EP_UpdateMediaChangedInfo(int in_handle, string in_changed_dt)
        {
            return PrinterSdk.EP_UpdateMediaChangedInfo(in_handle, in_changed_dt);
        }

        public EP_Error EP_IsOnline(int in_handle)
        {
            return PrinterSdk.EP_IsOnline(in_handle);
        }
    }
}
