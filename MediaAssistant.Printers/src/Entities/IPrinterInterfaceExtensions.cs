/*
 * Gives any IPrinterInterface implementation awaitable versions of its blocking media, status and
 * device calls by running each synchronous call on a thread-pool thread through Task.Run. Calls
 * that report through out parameters are rewrapped: the out variable lives inside the lambda, and
 * its value is paired with the returned EP_Error in a Result, so callers get both the code and the
 * data from one awaited value. Exceptions thrown by the underlying call are not caught here and
 * surface when the task is awaited.
 */
using System;
using System.Threading.Tasks;
using MediaAssistant.Core.Entities;
using MediaAssistant.Printers.SDK;

namespace MediaAssistant.Printers.Entities
{
    /// <summary>
    /// Extension methods on the interface rather than members of it, so every implementation gains
    /// the async forms without implementing them itself.
    /// </summary>
    public static class IPrinterInterfaceExtensions
    {
        /// <summary>
        /// Awaits the error code unchanged; the caller must inspect the EP_Error because failure is
        /// reported through it rather than by throwing.
        /// </summary>
        public static async Task<EP_Error> EP_EditMediaInfoIDAsync(this IPrinterInterface self, int in_handle, uint in_sourceID, CPBCommon in_media)
        {
            return await Task.Run(() => self.EP_EditMediaInfoID(in_handle, in_sourceID, in_media));
        }

        public static async Task<EP_Error> EP_UpdateMediaInfoIDAsync(this IPrinterInterface self, int in_handle, uint in_sourceID, CPBCommon in_media)
        {
            return await Task.Run(() => self.EP_UpdateMediaInfoID(in_handle, in_sourceID, in_media));
        }

        public static async Task<EP_Error> EP_EditMediaInfoToDriverOnlyAsync(this IPrinterInterface self, string in_printerName, int in_dummyBankNo, uint in_sourceID, CPBCommon in_media)
        {
            return await Task.Run(() => self.EP_EditMediaInfoToDriverOnly(in_printerName, in_dummyBankNo, in_sourceID, in_media));
        }

        public static async Task<EP_Error> EP_RemoveMediaInfoIDAsync(this IPrinterInterface self, int in_handle, uint in_id)
        {
            return await Task.Run(() => self.EP_RemoveMediaInfoID(in_handle, in_id));
        }

        public static async Task<EP_Error> EP_RemoveMediaInfoBankAsync(this IPrinterInterface self, int in_handle, int in_bank)
        {
            return await Task.Run(() => self.EP_RemoveMediaInfoBank(in_handle, in_bank));
        }

        /// <summary>
        /// Carries the same CPBCommon and new() constraint as the interface method so that T can be
        /// passed straight through to it.
        /// </summary>
        public static async Task<Result<EP_Error, T[]>> EP_GetMediaInfoIDAsync<T>(this IPrinterInterface self, int in_handle, uint emxId, EP_MediaType type)
            where T : CPBCommon, new()
        {
            return await Task.Run(() =>
                {
                    // Out parameters cannot be captured across an async boundary, so the array is
                    // declared inside the lambda and returned in the Result together with the
                    // error code; it is whatever the call assigned, even when the code signals
                    // failure.
                    T[] outMedias;

                    return Result.New(self.EP_GetMediaInfoID(in_handle, emxId, type, out outMedias), outMedias);
                }
            );
        }

        public static async Task<Result<EP_Error, uint[]>> EP_GetStandardMediaSummaryAsync(this IPrinterInterface self, int in_handle)
        {
            return await Task.Run(() =>
                {
                    uint[] o;

                    return Result.New(self.EP_GetStandardMediaSummary(in_handle, out o), o);
                }
            );
        }

        public static async Task<Result<EP_Error, uint[]>> EP_GetUserMediaSummaryAsync(this IPrinterInterface self, int in_handle)
        {
            return await Task.Run(() =>
                {
                    uint[] o;

                    return Result.New(self.EP_GetUserMediaSummary(in_handle, out o), o);
                }
            );
        }

        public static async Task<Result<EP_Error, uint[]>> EP_GetRegisteredMediaSummaryAsync(this IPrinterInterface self, int in_handle)
        {
            return await Task.Run(() =>
                {
                    uint[] o;

                    return Result.New(self.EP_GetRegisteredMediaSummary(in_handle, out o), o);
                }
            );
        }

        public static async Task<Result<EP_Error, uint[]>> EP_GetMediaSummaryAsync(this IPrinterInterface self, int in_handle)
        {
            return await Task.Run(() =>
                {
                    uint[] o;

                    return Result.New(self.EP_GetMediaSummary(in_handle, out o), o);
                }
            );
        }

        public static async Task<Result<EP_Error, STATUS_INFO_1[]>> EP_GetStatusAsync(this IPrinterInterface self, int in_handle)
        {
            return await Task.Run(() =>
                {
                    STATUS_INFO_1[] o;

                    return Result.New(self.EP_GetStatus(in_handle, out o), o);
                }
            );
        }

        /// <summary>
        /// Calls the EP_GetStatus overload whose out parameter is OPTION_INFO_1[], chosen by the
        /// type of o, not the STATUS_INFO_1 overload used above.
        /// </summary>
        public static async Task<Result<EP_Error, OPTION_INFO_1[]>> EP_GetStatusOptionAsync(this IPrinterInterface self, int in_handle)
        {
            return await Task.Run(() =>
                {
                    OPTION_INFO_1[] o;

                    return Result.New(self.EP_GetStatus(in_handle, out o), o);
                }
            );
        }

        /// <summary>
        /// Needs no handle, so it can run before any printer is opened.
        /// </summary>
        public static async Task<Result<EP_Error, DEVICE_INFO_1[]>> EP_GetDeviceListAsync(this IPrinterInterface self)
        {
            return await Task.Run(() =>
            {
                DEVICE_INFO_1[] o;

                return Result.New(self.EP_GetDeviceList(out o), o);
            });
        }

        public static async Task<Result<EP_Error, DEVICE_INFO_1[]>> EP_GetDeviceListToDriverOnlyAsync(this IPrinterInterface self)
        {
            return await Task.Run(() =>
            {
                DEVICE_INFO_1[] o;

                return Result.New(self.EP_GetDeviceListToDriverOnly(out o), o);
            });
        }

        public static async Task<Result<EP_Error, SERIAL_LIST[]>> EP_GetSerialNoListAsync(this IPrinterInterface self)
        {
            return await Task.Run(() =>
            {
                SERIAL_LIST[] o;

                return Result.New(self.EP_GetSerialNoList(out o), o);
            });
        }

        public static async Task<bool> EP_IsMechaParamInfoRegisteredAsync(this IPrinterInterface self, int in_handle)
        {
            return await Task.Run(() => self.EP_IsMechaParamInfoRegistered(in_handle));
        }

        /// <summary>
        /// Collapses the bool and the out string into one value: the changed-date string when the
        /// call returns true, string.Empty when it returns false.
        /// </summary>
        public static async Task<string> EP_IsMediaChangedAsync(this IPrinterInterface self, int in_handle)
        {
            return await Task.Run(() =>
                {
                    string o;

                    // A true result that yields an empty string cannot be told apart from false by
                    // the caller.
                    return self.EP_IsMediaChanged(in_handle, out o) ? o : string.Empty;
                }
            );
        }

        public static async Task<EP_Error> EP_UpdateMediaChangedInfoAsync(this IPrinterInterface self, int in_handle, string in_changed_dt)
        {
            return await Task.Run(() => self.EP_UpdateMediaChangedInfo(in_handle, in_changed_dt));
        }

        /// <summary>
        /// Returns the raw EP_Error rather than a bool, so online status has to be read from the
        /// error code.
        /// </summary>
        public static async Task<EP_Error> EP_IsOnlineAsync(this IPrinterInterface self, int in_handle)
        {
            return await Task.Run(() => self.EP_IsOnline(in_handle));
        }
    }
}
