/*
 * Implements IPrinterInterface by forwarding every call to the static PrinterSdk class, passing
 * arguments through and returning its result unchanged. The class holds no fields, so one instance
 * can serve all callers. Callers that hold only the interface, such as the Task-based extension
 * methods, reach the SDK through these members.
 */
using MediaAssistant.Printers.SDK;

namespace MediaAssistant.Printers.Entities
{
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

        /// <summary>
        /// Unlike the edit methods above, this one addresses the printer by name and a bank number
        /// instead of an int handle.
        /// </summary>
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
        /// The compiler infers PrinterSdk's type argument from out_medias, so the caller's T flows
        /// straight through to the SDK.
        /// </summary>
        public EP_Error EP_GetMediaInfoID<T>(int in_handle,uint emxId, EP_MediaType type, out T[] out_medias) where T : CPBCommon, new()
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

        /// <summary>
        /// The two EP_GetStatus overloads differ only in the element type of the out array. The
        /// declared type of the caller's variable therefore decides which PrinterSdk overload runs.
        /// </summary>
        public EP_Error EP_GetStatus(int in_handle, out STATUS_INFO_1[] out_status)
        {

            return PrinterSdk.EP_GetStatus(in_handle, out out_status);
        }

        public EP_Error EP_GetStatus(int in_handle, out OPTION_INFO_1[] out_option)
        {

            return PrinterSdk.EP_GetStatus(in_handle, out out_option);
        }

        /// <summary>
        /// Returns PrinterSdk's int result as-is. EP_ClosePrinter and the handle-taking methods
        /// accept an int handle of the same type.
        /// </summary>
        public int EP_OpenPrinter(string in_printerName)
        {

            return PrinterSdk.EP_OpenPrinter(in_printerName);
        }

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



        public EP_Error EP_ClearMediaInfoCache(int in_handle, uint in_emxID)
        {

            return PrinterSdk.EP_ClearMediaInfoCache(in_handle, in_emxID);
        }





        public bool EP_IsMechaParamInfoRegistered(int in_handle)
        {

            return PrinterSdk.EP_IsMechaParamInfoRegistered(in_handle);
        }


        /// <summary>
        /// The out string comes straight from PrinterSdk. The Boolean return is what the async
        /// wrapper uses to decide whether to keep that string.
        /// </summary>
        public bool EP_IsMediaChanged(int in_handle, out string out_changed_dt)
        {

            return PrinterSdk.EP_IsMediaChanged(in_handle, out out_changed_dt);
        }

        public EP_Error EP_UpdateMediaChangedInfo(int in_handle, string in_changed_dt)
        {
            return PrinterSdk.EP_UpdateMediaChangedInfo(in_handle, in_changed_dt);
        }
    }
}
