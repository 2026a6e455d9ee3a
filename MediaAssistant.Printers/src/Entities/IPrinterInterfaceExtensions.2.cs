/*
 * Extension methods that make the blocking IPrinterInterface calls awaitable by running each one
 * inside Task.Run on a thread-pool thread. Methods that return data through an out array pair the
 * EP_Error code with that array in a Result, because async methods cannot declare out parameters.
 * No state is shared between the methods; each call is independent and forwards its arguments
 * unchanged. Any exception thrown by the underlying call surfaces when the returned task is
 * awaited.
 */
using System.Threading.Tasks;
using MediaAssistant.Core.Entities;
using MediaAssistant.Printers.SDK;

namespace MediaAssistant.Printers.Entities
{
    public static class IPrinterInterfaceExtensions
    {
        #region WrappedSdk

        /// <summary>
        /// The EP_Error code from the synchronous call is passed back unchanged, so callers must
        /// still check it after awaiting.
        /// </summary>
        public static async Task<EP_Error> EP_EditMediaInfoIDAsync(this IPrinterInterface self, int in_handle, uint in_sourceID, CPBCommon in_media)
        {
            return await Task.Run(() => self.EP_EditMediaInfoID(in_handle, in_sourceID, in_media));
        }

        public static async Task<EP_Error> EP_UpdateMediaInfoIDAsync(this IPrinterInterface self, int in_handle, uint in_sourceID, CPBCommon in_media)
        {
            return await Task.Run(() => self.EP_UpdateMediaInfoID(in_handle, in_sourceID, in_media));
        }

        public static async Task<EP_Error> EP_EditMediaInfoToDriverOnlyAsync(this IPrinterInterface self, string in_printerName, int in_dummyBankNo,
            uint in_sourceID, CPBCommon in_media)
        {
            return await Task.Run(() => self.EP_EditMediaInfoToDriverOnly(in_printerName, in_dummyBankNo, in_sourceID, in_media));
        }

        public static async Task<EP_Error> EP_RemoveMediaInfoIDAsync(this IPrinterInterface self, int in_handle, uint in_id)
        {
            return await Task.Run(() => self.EP_RemoveMediaInfoID(in_handle,in_id));
        }

        public static async Task<EP_Error> EP_RemoveMediaInfoBankAsync(this IPrinterInterface self, int in_handle, int in_bank)
        {
            return await Task.Run(() => self.EP_RemoveMediaInfoBank(in_handle, in_bank));
        }

        /// <summary>
        /// T is passed through to the interface method, which carries the same CPBCommon, new()
        /// constraint, so the wrapper must repeat it for the call to compile.
        /// </summary>
        public static async Task<Result<EP_Error, T[]>> EP_GetMediaInfoIDAsync<T>(this IPrinterInterface self, int in_handle, uint emxId, EP_MediaType type) where T : CPBCommon, new()
        {
            return await Task.Run(() =>
            {
                T[] i;
                // Arguments are evaluated left to right, so the SDK call has already assigned i by
                // the time i is read as the second argument of Result.New.
                return Result.New(self.EP_GetMediaInfoID(in_handle, emxId, type, out i), i);
            });
        }

        public static async Task<Result<EP_Error,uint[]>> EP_GetStandardMediaSummaryAsync(this IPrinterInterface self, int in_handle)
        {
            return await Task.Run(()=>
            {
                uint[] i;
                return Result.New(self.EP_GetStandardMediaSummary(in_handle,out i), i);
            });
        }
        public static async Task<Result<EP_Error, uint[]>> EP_GetUserMediaSummaryAsync(this IPrinterInterface self, int in_handle)
        {
            return await Task.Run(() =>
            {
                uint[] i;
                return Result.New(self.EP_GetUserMediaSummary(in_handle, out i), i);
            });
        }
        public static async Task<Result<EP_Error, STATUS_INFO_1[]>> EP_GetStatusAsync(this IPrinterInterface self, int in_handle)
        {
            return await Task.Run(() =>
            {
                STATUS_INFO_1[] i;
                return Result.New(self.EP_GetStatus(in_handle, out i), i);
            });
        }
        public static async Task<Result<EP_Error, OPTION_INFO_1[]>> EP_GetStatusOptionAsync(this IPrinterInterface self, int in_handle)
        {
            return await Task.Run(() =>
            {
                OPTION_INFO_1[] i;
                // The declared type OPTION_INFO_1[] of the out variable is what selects the option
                // overload of EP_GetStatus rather than the STATUS_INFO_1[] overload used by
                // EP_GetStatusAsync.
                return Result.New(self.EP_GetStatus(in_handle, out i), i);
            });
        }
        public static async Task<Result<EP_Error, DEVICE_INFO_1[]>> EP_GetDeviceListAsync(this IPrinterInterface self)
        {
            return await Task.Run(() =>
            {
                DEVICE_INFO_1[] i;
                return Result.New(self.EP_GetDeviceList(out i), i);
            });
        }
        public static async Task<Result<EP_Error, DEVICE_INFO_1[]>> EP_GetDeviceListToDriverOnlyAsync(this IPrinterInterface self)
        {
            return await Task.Run(() =>
            {
                DEVICE_INFO_1[] i;
                return Result.New(self.EP_GetDeviceListToDriverOnly(out i), i);
            });
        }
        public static async Task<Result<EP_Error, SERIAL_LIST[]>> EP_GetSerialNoListAsync(this IPrinterInterface self)
        {
            return await Task.Run(() =>
            {
                SERIAL_LIST[] i;
                return Result.New(self.EP_GetSerialNoList(out i), i);
            });
        }
        public static async Task<bool> EP_IsMechaParamInfoRegisteredAsync(this IPrinterInterface self, int in_handle)
        {
            return await Task.Run(()=>self.EP_IsMechaParamInfoRegistered(in_handle));
        }
        /// <summary>
        /// Returns the out text only when EP_IsMediaChanged reports true and string.Empty
        /// otherwise. An empty result can therefore mean either no change or a change reported with
        /// empty text.
        /// </summary>
        public static async Task<string> EP_IsMediaChangedAsync(this IPrinterInterface self, int in_handle)
        {
            return await Task.Run(()=>
            {
                string i;
                return self.EP_IsMediaChanged(in_handle, out i) ? i : string.Empty;
            });
        }
        public static async Task<EP_Error> EP_UpdateMediaChangedInfoAsync(this IPrinterInterface self, int in_handle,string in_changed_dt)
        {
            return await Task.Run(()=>self.EP_UpdateMediaChangedInfo(in_handle, in_changed_dt));
        }
        #endregion
    }
}
