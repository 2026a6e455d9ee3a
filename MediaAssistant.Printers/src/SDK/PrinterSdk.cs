/*
 * Wraps a native printer library with P/Invoke and gives callers managed arrays, strings and typed
 * parameter objects. Private extern overloads bind one native entry point to each parameter class,
 * and public wrappers choose among them by the object's runtime type, pairing each class with its
 * EP_MediaType. Most list readers use two calls: a size query with a null pointer and zero count,
 * which is expected to return EP_Error.BufferSize with the needed count, then a second call into a
 * buffer of that size. Media-change tracking pairs EP_IsMediaChanged, which returns a fixed-length
 * ASCII string, with EP_UpdateMediaChangedInfo, which sends such a string back. The class holds no
 * state of its own, so every call depends only on its arguments and the native side.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace MediaAssistant.Printers.SDK;

/// <summary>
/// Externs whose signatures already suit managed callers are public; the others are private and
/// reached only through the typed wrappers further down.
/// </summary>
public static class PrinterSdk
{
    public const Int32 EP_ALL = -1;
    /// <summary>
    /// Byte length of the buffer the EP_IsMediaChanged wrapper allocates. All of these bytes are
    /// decoded, so any bytes the native side leaves unwritten stay zero and come through as NUL
    /// characters.
    /// </summary>
    public const Int32 EP_MEDIA_CHANGED_DT_LEN = 24;

    #region メカ値
    /// <summary>
    /// Seven overloads share one native entry point and differ only in the parameter class
    /// marshaled as the last argument. The EP_MediaType passed with each must name the same media
    /// family, which the wrapper at 274 ensures.
    /// </summary>
    [DllImport("EP_PrinterSDK32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EP_Error EP_EditMediaInfoID(
        Int32 in_handle,
        UInt32 in_sourceID,
        EP_MediaType in_type,
        MechaParamP75 in_media);
    [DllImport("EP_PrinterSDK32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EP_Error EP_EditMediaInfoID(
        Int32 in_handle,
        UInt32 in_sourceID,
        EP_MediaType in_type,
        MechaParamP900 in_media);
    [DllImport("EP_PrinterSDK32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EP_Error EP_EditMediaInfoID(
        Int32 in_handle,
        UInt32 in_sourceID,
        EP_MediaType in_type,
        MechaParamP85 in_media);
    [DllImport("EP_PrinterSDK32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EP_Error EP_EditMediaInfoID(
        Int32 in_handle,
        UInt32 in_sourceID,
        EP_MediaType in_type,
        MechaParamP110 in_media);
    [DllImport("EP_PrinterSDK32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EP_Error EP_EditMediaInfoID(
        Int32 in_handle,
        UInt32 in_sourceID,
        EP_MediaType in_type,
        MechaParamP53 in_media);
    [DllImport("EP_PrinterSDK32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EP_Error EP_EditMediaInfoID(
        Int32 in_handle,
        UInt32 in_sourceID,
        EP_MediaType in_type,
        MechaParamP205 in_media);
    [DllImport("EP_PrinterSDK32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EP_Error EP_EditMediaInfoID(
        Int32 in_handle,
        UInt32 in_sourceID,
        EP_MediaType in_type,
        MechaParamP73 in_media);

    /// <summary>
    /// Update counterparts of the edit overloads, with the same parameter class and media-type
    /// pairing, reached through the wrapper at 300.
    /// </summary>
    [DllImport("EP_PrinterSDK32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EP_Error EP_UpdateMediaInfoID(
        Int32 in_handle,
        UInt32 in_sourceID,
        EP_MediaType in_type,
        MechaParamP75 in_media);
    [DllImport("EP_PrinterSDK32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EP_Error EP_UpdateMediaInfoID(
        Int32 in_handle,
        UInt32 in_sourceID,
        EP_MediaType in_type,
        MechaParamP900 in_media);
    [DllImport("EP_PrinterSDK32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EP_Error EP_UpdateMediaInfoID(
        Int32 in_handle,
        UInt32 in_sourceID,
        EP_MediaType in_type,
        MechaParamP85 in_media);
    [DllImport("EP_PrinterSDK32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EP_Error EP_UpdateMediaInfoID(
        Int32 in_handle,
        UInt32 in_sourceID,
        EP_MediaType in_type,
        MechaParamP110 in_media);
    [DllImport("EP_PrinterSDK32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EP_Error EP_UpdateMediaInfoID(
        Int32 in_handle,
        UInt32 in_sourceID,
        EP_MediaType in_type,
        MechaParamP53 in_media);
    [DllImport("EP_PrinterSDK32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EP_Error EP_UpdateMediaInfoID(
        Int32 in_handle,
        UInt32 in_sourceID,
        EP_MediaType in_type,
        MechaParamP205 in_media);
    [DllImport("EP_PrinterSDK32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EP_Error EP_UpdateMediaInfoID(
        Int32 in_handle,
        UInt32 in_sourceID,
        EP_MediaType in_type,
        MechaParamP73 in_media);

    /// <summary>
    /// These driver-only variants identify the printer by its encoded name bytes rather than by an
    /// open handle, so no EP_OpenPrinter call is needed first. They are reached through the wrapper
    /// at 326.
    /// </summary>
    [DllImport("EP_PrinterSDK32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EP_Error EP_EditMediaInfoToDriverOnly(
        [In]byte[] in_printerName,
        Int32 in_dummyBankNo,
        UInt32 in_sourceID,
        EP_MediaType in_type,
        MechaParamP75 in_media);
    [DllImport("EP_PrinterSDK32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EP_Error EP_EditMediaInfoToDriverOnly(
        [In]byte[] in_printerName,
        Int32 in_dummyBankNo,
        UInt32 in_sourceID,
        EP_MediaType in_type,
        MechaParamP900 in_media);
    [DllImport("EP_PrinterSDK32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EP_Error EP_EditMediaInfoToDriverOnly(
        [In]byte[] in_printerName,
        Int32 in_dummyBankNo,
        UInt32 in_sourceID,
        EP_MediaType in_type,
        MechaParamP85 in_media);
    [DllImport("EP_PrinterSDK32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EP_Error EP_EditMediaInfoToDriverOnly(
        [In]byte[] in_printerName,
        Int32 in_dummyBankNo,
        UInt32 in_sourceID,
        EP_MediaType in_type,
        MechaParamP110 in_media);
    [DllImport("EP_PrinterSDK32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EP_Error EP_EditMediaInfoToDriverOnly(
        [In]byte[] in_printerName,
        Int32 in_dummyBankNo,
        UInt32 in_sourceID,
        EP_MediaType in_type,
        MechaParamP53 in_media);
    [DllImport("EP_PrinterSDK32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EP_Error EP_EditMediaInfoToDriverOnly(
        [In]byte[] in_printerName,
        Int32 in_dummyBankNo,
        UInt32 in_sourceID,
        EP_MediaType in_type,
        MechaParamP205 in_media);
    [DllImport("EP_PrinterSDK32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EP_Error EP_EditMediaInfoToDriverOnly(
        [In]byte[] in_printerName,
        Int32 in_dummyBankNo,
        UInt32 in_sourceID,
        EP_MediaType in_type,
        MechaParamP73 in_media);

    /// <summary>
    /// Public with no wrapper: the caller passes the handle and a single ID and reads the EP_Error
    /// directly.
    /// </summary>
    [DllImport("EP_PrinterSDK32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    public static extern EP_Error EP_RemoveMediaInfoID(
        Int32 in_handle,
        UInt32 in_id);

    /// <summary>
    /// Removes by bank number rather than by ID, taking an Int32 bank where the ID form takes a
    /// UInt32.
    /// </summary>
    [DllImport("EP_PrinterSDK32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    public static extern EP_Error EP_RemoveMediaInfoBank(
        Int32 in_handle,
        Int32 in_bank);

    #endregion

    #region メカ値取得
    /// <summary>
    /// Pointer form, used only with IntPtr.Zero for the size query. The native side writes the
    /// needed count into io_count.
    /// </summary>
    [DllImport("EP_PrinterSDK32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EP_Error EP_GetMediaSummary(
        Int32 in_handle,
        EP_MediaSummaryType in_type,
        IntPtr io_media,
        ref Int32 io_count);
    /// <summary>
    /// Array form for the data call: the native side fills 64-bit entries, which the summary
    /// wrappers narrow to UInt32.
    /// </summary>
    [DllImport("EP_PrinterSDK32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EP_Error EP_GetMediaSummary(
        Int32 in_handle,
        EP_MediaSummaryType in_type,
        [In, Out]Int64[] io_mediaIdList,
        ref Int32 io_count);

    /// <summary>
    /// Both the size query and the data call go through this pointer form. The data call receives
    /// an unmanaged block that the generic wrapper sizes from the marshaled size of T.
    /// </summary>
    [DllImport("EP_PrinterSDK32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EP_Error EP_GetMediaInfoID(
        Int32 in_handle,
        UInt32 in_emxID,
        EP_MediaType in_type,
        IntPtr out_medias,
        ref Int32 io_count);

    [DllImport("EP_PrinterSDK32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EP_Error EP_GetStatus(
        Int32 in_handle,
        EP_StatusType in_type,
        IntPtr io_status,
        ref Int32 io_count);

    /// <summary>
    /// Typed array overloads that the status and option wrappers call, each with a one-element
    /// array.
    /// </summary>
    [DllImport("EP_PrinterSDK32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EP_Error EP_GetStatus(
        Int32 in_handle,
        EP_StatusType in_type,
        [In, Out]STATUS_INFO_1[] io_status,
        ref Int32 io_count);

    [DllImport("EP_PrinterSDK32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EP_Error EP_GetStatus(
        Int32 in_handle,
        EP_StatusType in_type,
        [In, Out]OPTION_INFO_1[] io_status,
        ref Int32 io_count);
    #endregion

    /// <summary>
    /// Takes the name already encoded. The public wrapper at 596 supplies UTF-8 bytes and always
    /// opens by EP_OpenType.PrinterName.
    /// </summary>
    [DllImport("EP_PrinterSDK32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern Int32 EP_OpenPrinter(
        [In]byte[] in_printerName,
        EP_OpenType in_openType);
    [DllImport("EP_PrinterSDK32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    public static extern Int32 EP_ClosePrinter(
        Int32 in_handle);

    /// <summary>
    /// The pointer form answers the size query and the array form receives the DEVICE_INFO_1
    /// entries. The driver-only pair below follows the same split.
    /// </summary>
    [DllImport("EP_PrinterSDK32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EP_Error EP_GetDeviceList(
        EP_DeviceInfoType in_type,
        IntPtr out_devices,
        ref Int32 io_count);
    [DllImport("EP_PrinterSDK32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EP_Error EP_GetDeviceList(
        EP_DeviceInfoType in_type,
        [In, Out]DEVICE_INFO_1[] out_devices,
        ref Int32 io_count);

    [DllImport("EP_PrinterSDK32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EP_Error EP_GetDeviceListToDriverOnly(
        EP_DeviceInfoType in_type,
        IntPtr out_devices,
        ref Int32 io_count);
    [DllImport("EP_PrinterSDK32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EP_Error EP_GetDeviceListToDriverOnly(
        EP_DeviceInfoType in_type,
        [In, Out]DEVICE_INFO_1[] out_devices,
        ref Int32 io_count);

    /// <summary>
    /// Serial numbers use the same two-form split but take no info-type argument.
    /// </summary>
    [DllImport("EP_PrinterSDK32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EP_Error EP_GetSerialNoList(
        IntPtr out_serial_list,
        ref Int32 io_count);
    [DllImport("EP_PrinterSDK32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EP_Error EP_GetSerialNoList(
        [In, Out]SERIAL_LIST[] out_serial_list,
        ref Int32 io_count);

    [DllImport("EP_PrinterSDK32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    public static extern EP_Error EP_ClearMediaInfoCache(
        Int32 in_handle,
        UInt32 in_emxID);

    /// <summary>
    /// The U1 attribute reads the native result as a single byte. EP_IsMediaChanged below has no
    /// such attribute, so its Boolean uses the default four-byte marshaling.
    /// </summary>
    [DllImport("EP_PrinterSDK32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern Boolean EP_IsMechaParamInfoRegistered(
        Int32 in_handle);

    /// <summary>
    /// The native side writes the change stamp into the caller's buffer, which the wrapper sizes to
    /// EP_MEDIA_CHANGED_DT_LEN bytes.
    /// </summary>
    [DllImport("EP_PrinterSDK32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    public static extern Boolean EP_IsMediaChanged(
        Int32 in_handle,
        [In, Out]byte[] out_changed_dt);

    /// <summary>
    /// Takes raw bytes. The wrapper at 679 produces them from a string, so a string read through
    /// EP_IsMediaChanged can be passed back here.
    /// </summary>
    [DllImport("EP_PrinterSDK32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    public static extern EP_Error EP_UpdateMediaChangedInfo(
        Int32 in_handle,
        byte[] in_changed_dt);

    /// <summary>
    /// The answer comes back as an EP_Error code, not a Boolean.
    /// </summary>
    [DllImport("EP_PrinterSDK32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    public static extern EP_Error EP_IsOnline(
        Int32 in_handle);

    #region メカ値
    /// <summary>
    /// Picks the native overload from the runtime type of in_media and supplies the matching
    /// UserMedia type, so callers never choose the EP_MediaType themselves. The first matching case
    /// wins. A null argument matches no type pattern and falls to default, as does any other
    /// CPBCommon type.
    /// </summary>
    public static EP_Error EP_EditMediaInfoID(
        Int32 in_handle,
        UInt32 in_sourceID,
        CPBCommon in_media)
    {
        switch (in_media)
        {
            case MechaParamP75 media:
                return EP_EditMediaInfoID(in_handle, in_sourceID, EP_MediaType.UserMediaP75, media);
            case MechaParamP900 media:
                return EP_EditMediaInfoID(in_handle, in_sourceID, EP_MediaType.UserMediaP900, media);
            case MechaParamP85 media:
                return EP_EditMediaInfoID(in_handle, in_sourceID, EP_MediaType.UserMediaP85, media);
            case MechaParamP110 media:
                return EP_EditMediaInfoID(in_handle, in_sourceID, EP_MediaType.UserMediaP110, media);
            case MechaParamP53 media:
                return EP_EditMediaInfoID(in_handle, in_sourceID, EP_MediaType.UserMediaP53, media);
            case MechaParamP205 media:
                return EP_EditMediaInfoID(in_handle, in_sourceID, EP_MediaType.UserMediaP205, media);
            case MechaParamP73 media:
                return EP_EditMediaInfoID(in_handle, in_sourceID, EP_MediaType.UserMediaP73, media);
            default:
                break;
        }
        // Reached only from the default branch, so an unsupported or null parameter object
        // surfaces as an exception rather than as an EP_Error.
        throw new NotSupportedException();
    }
    /// <summary>
    /// Same type dispatch as the edit wrapper, but routed to the update entry point. Each class is
    /// paired with the same EP_MediaType as in the edit wrapper.
    /// </summary>
    public static EP_Error EP_UpdateMediaInfoID(
        Int32 in_handle,
        UInt32 in_sourceID,
        CPBCommon in_media)
    {
        switch (in_media)
        {
            case MechaParamP75 media:
                return EP_UpdateMediaInfoID(in_handle, in_sourceID, EP_MediaType.UserMediaP75, media);
            case MechaParamP900 media:
                return EP_UpdateMediaInfoID(in_handle, in_sourceID, EP_MediaType.UserMediaP900, media);
            case MechaParamP85 media:
                return EP_UpdateMediaInfoID(in_handle, in_sourceID, EP_MediaType.UserMediaP85, media);
            case MechaParamP110 media:
                return EP_UpdateMediaInfoID(in_handle, in_sourceID, EP_MediaType.UserMediaP110, media);
            case MechaParamP53 media:
                return EP_UpdateMediaInfoID(in_handle, in_sourceID, EP_MediaType.UserMediaP53, media);
            case MechaParamP205 media:
                return EP_UpdateMediaInfoID(in_handle, in_sourceID, EP_MediaType.UserMediaP205, media);
            case MechaParamP73 media:
                return EP_UpdateMediaInfoID(in_handle, in_sourceID, EP_MediaType.UserMediaP73, media);
            default:
                break;
        }
        throw new NotSupportedException();
    }
    /// <summary>
    /// Encodes the printer name before the type switch. A null name therefore throws
    /// ArgumentNullException from GetBytes even when in_media is also unsupported.
    /// </summary>
    public static EP_Error EP_EditMediaInfoToDriverOnly(
        String in_printerName,
        Int32 in_dummyBankNo,
        UInt32 in_sourceID,
        CPBCommon in_media)
    {
        // Only the UTF-8 bytes of the name, followed by a terminating zero, are passed. One buffer
        // is built once and shared by whichever case matches.
        byte[] printer_buf = Encoding.UTF8.GetBytes(in_printerName).Concat(new byte[] { 0 }).ToArray();
        switch (in_media)
        {
            case MechaParamP75 media:
                return EP_EditMediaInfoToDriverOnly(
                     printer_buf,
                     in_dummyBankNo,
                     in_sourceID,
                     EP_MediaType.UserMediaP75,
                     media);
            case MechaParamP900 media:
                return EP_EditMediaInfoToDriverOnly(
                     printer_buf,
                     in_dummyBankNo,
                     in_sourceID,
                     EP_MediaType.UserMediaP900,
                     media);
            case MechaParamP85 media:
                return EP_EditMediaInfoToDriverOnly(
                     printer_buf,
                     in_dummyBankNo,
                     in_sourceID,
                     EP_MediaType.UserMediaP85,
                     media);
            case MechaParamP110 media:
                return EP_EditMediaInfoToDriverOnly(
                     printer_buf,
                     in_dummyBankNo,
                     in_sourceID,
                     EP_MediaType.UserMediaP110,
                     media);
            case MechaParamP53 media:
                return EP_EditMediaInfoToDriverOnly(
                     printer_buf,
                     in_dummyBankNo,
                     in_sourceID,
                     EP_MediaType.UserMediaP53,
                     media);
            case MechaParamP205 media:
                return EP_EditMediaInfoToDriverOnly(
                     printer_buf,
                     in_dummyBankNo,
                     in_sourceID,
                     EP_MediaType.UserMediaP205,
                     media);
            case MechaParamP73 media:
                return EP_EditMediaInfoToDriverOnly(
                     printer_buf,
                     in_dummyBankNo,
                     in_sourceID,
                     EP_MediaType.UserMediaP73,
                     media);
            default:
                break;
        }
        throw new NotSupportedException();
    }
    #endregion
    #region メカ値取得
    /// <summary>
    /// Two-call read of the standard media IDs. The first call passes a null pointer and count 0;
    /// any result other than BufferSize, including success, returns an empty array with that
    /// result. Otherwise an Int64 array of the reported size is filled and each entry narrowed to
    /// UInt32. For example, if the query reports 3, the second call gets an Int64[3], and the
    /// caller receives three UInt32 values plus the second call's result.
    /// </summary>
    public static EP_Error EP_GetStandardMediaSummary(
        Int32 in_handle,
        out UInt32[] io_mediaIdList)
    {
        IntPtr mediaIdList = IntPtr.Zero;
        Int32 count = 0;
        io_mediaIdList = null;
        // 取得件数
        EP_Error result = EP_GetMediaSummary(
            in_handle,
            EP_MediaSummaryType.StandardMediaID,
            mediaIdList,
            ref count);
        // BufferSize is the only result that leads to the data call. A failure here returns the
        // native code together with an empty, non-null array.
        if (result != EP_Error.BufferSize)
        {
            io_mediaIdList = new UInt32[0];
            return result;
        }
        // A BufferSize answer with zero entries returns BufferSize itself together with an empty
        // array, not a success code.
        if (0 == count)
        {
            io_mediaIdList = new UInt32[0];
            return result;
        }
        // 実データ取得
        var io_list = new Int64[count];
        result = EP_GetMediaSummary(
            in_handle,
            EP_MediaSummaryType.StandardMediaID,
            io_list,
            ref count);
        // The cast keeps the low 32 bits of each entry, so 0x100000005 becomes 5. All slots of the
        // allocated array are converted even if the second call lowers count.
        io_mediaIdList = io_list.Select(o => (UInt32)o).ToArray();
        return result;
    }
    /// <summary>
    /// Same two-call flow as the standard summary, but it queries EP_MediaSummaryType.UserMediaID.
    /// All edge cases and the narrowing are the same.
    /// </summary>
    public static EP_Error EP_GetUserMediaSummary(
        Int32 in_handle,
        out UInt32[] io_mediaIdList)
    {
        IntPtr mediaIdList = IntPtr.Zero;
        Int32 count = 0;
        io_mediaIdList = null;
        // 取得件数
        EP_Error result = EP_GetMediaSummary(
            in_handle,
            EP_MediaSummaryType.UserMediaID,
            mediaIdList,
            ref count);
        if (result != EP_Error.BufferSize)
        {
            io_mediaIdList = new UInt32[0];
            return result;
        }
        if (0 == count)
        {
            io_mediaIdList = new UInt32[0];
            return result;
        }
        // 実データ取得
        var io_list = new Int64[count];
        result = EP_GetMediaSummary(
            in_handle,
            EP_MediaSummaryType.UserMediaID,
            io_list,
            ref count);
        io_mediaIdList = io_list.Select(o => (UInt32)o).ToArray();
        return result;
    }
    /// <summary>
    /// Same flow for EP_MediaSummaryType.Registered IDs. The empty-array returns and the UInt32
    /// narrowing follow the standard summary.
    /// </summary>
    public static EP_Error EP_GetRegisteredMediaSummary(
        Int32 in_handle,
        out UInt32[] io_mediaIdList)
    {
        IntPtr mediaIdList = IntPtr.Zero;
        Int32 count = 0;
        io_mediaIdList = null;
        // 取得件数
        EP_Error result = EP_GetMediaSummary(
            in_handle,
            EP_MediaSummaryType.Registered,
            mediaIdList,
            ref count);
        if (result != EP_Error.BufferSize)
        {
            io_mediaIdList = new UInt32[0];
            return result;
        }
        if (0 == count)
        {
            io_mediaIdList = new UInt32[0];
            return result;
        }
        // 実データ取得
        var io_list = new Int64[count];
        result = EP_GetMediaSummary(
            in_handle,
            EP_MediaSummaryType.Registered,
            io_list,
            ref count);
        io_mediaIdList = io_list.Select(o => (UInt32)o).ToArray();
        return result;
    }
    /// <summary>
    /// Same flow again with EP_MediaSummaryType.UserMediaID_All as the summary type.
    /// </summary>
    public static EP_Error EP_GetUserMeidaAllSummary(
        Int32 in_handle,
        out UInt32[] io_mediaIdList)
    {
        IntPtr mediaIdList = IntPtr.Zero;
        Int32 count = 0;
        io_mediaIdList = null;
        // 取得件数
        EP_Error result = EP_GetMediaSummary(
            in_handle,
            EP_MediaSummaryType.UserMediaID_All,
            mediaIdList,
            ref count);
        if (result != EP_Error.BufferSize)
        {
            io_mediaIdList = new UInt32[0];
            return result;
        }
        if (0 == count)
        {
            io_mediaIdList = new UInt32[0];
            return result;
        }
        // 実データ取得
        var io_list = new Int64[count];
        result = EP_GetMediaSummary(
            in_handle,
            EP_MediaSummaryType.UserMediaID_All,
            io_list,
            ref count);
        io_mediaIdList = io_list.Select(o => (UInt32)o).ToArray();
        return result;
    }

    /// <summary>
    /// Reads the parameter sets for one ID into typed objects. T must be the class whose layout
    /// matches the given type, because each record's byte size is taken from T. After a BufferSize
    /// answer with a nonzero count, an unmanaged block of count records is filled and then copied
    /// record by record into new T instances.
    /// </summary>
    public static EP_Error EP_GetMediaInfoID<T>(
        Int32 in_handle,
        UInt32 emxId,
        EP_MediaType type,
        out T[] out_medias) where T : CPBCommon, new()
    {
        IntPtr p = IntPtr.Zero;
        Int32 count = 0;
        out_medias = null;
        // 取得件数
        EP_Error result = EP_GetMediaInfoID(
            in_handle,
            emxId,
            type,
            p,
            ref count);
        if (result != EP_Error.BufferSize)
        {
            out_medias = new T[0];
            return result;
        }
        if (0 == count)
        {
            out_medias = new T[0];
            return result;
        }
        // MediaMechaValue取得
        p = Marshal.AllocCoTaskMem(Marshal.SizeOf(new T()) * count);
        try
        {
            result = EP_GetMediaInfoID(
                in_handle,
                emxId,
                type,
                p,
                ref count);
            IntPtr pp = p;
            out_medias = new T[count];
            // The loop uses the count written back by the second call, so the managed array length
            // follows what the native side reported last.
            for (int i = 0; i < count; i++)
            {
                out_medias[i] = new T();
                out_medias[i] = Marshal.PtrToStructure(pp, typeof(T)) as T;
                // Each step moves the pointer by the marshaled size of the record just read, which
                // for a single T is the same stride used in the allocation.
                pp = pp + Marshal.SizeOf(out_medias[i]);
            }
        }
        catch
        {
            // Any exception in the data call or the copy loop is swallowed and reported as
            // Unknown. out_medias may then hold a partly filled array, or stay null if the failure
            // came before it was created.
            result = EP_Error.Unknown;
        }
        // Runs after both success and a caught exception, so the block is always freed once
        // AllocCoTaskMem has returned.
        Marshal.FreeCoTaskMem(p);
        return result;
    }
    #endregion

    /// <summary>
    /// No size query here: one STATUS_INFO_1 slot is passed with size 1, and the returned array
    /// always has length 1 whatever the result.
    /// </summary>
    public static EP_Error EP_GetStatus(
        Int32 in_handle,
        out STATUS_INFO_1[] out_status)
    {
        Int32 size = 1;
        out_status = new STATUS_INFO_1[size];
        return EP_GetStatus(in_handle, EP_StatusType.EP_StatusType_1, out_status, ref size);
    }
    /// <summary>
    /// Same single-slot call with EP_OptionType_1, filling one OPTION_INFO_1 record.
    /// </summary>
    public static EP_Error EP_GetStatus(
        Int32 in_handle,
        out OPTION_INFO_1[] out_option)
    {
        Int32 size = 1;
        out_option = new OPTION_INFO_1[size];
        return EP_GetStatus(in_handle, EP_StatusType.EP_OptionType_1, out_option, ref size);
    }


    /// <summary>
    /// Encodes the name as UTF-8 and opens by printer name. The Int32 result is returned unchanged.
    /// </summary>
    public static Int32 EP_OpenPrinter(
        String in_printerName)
    {
        byte[] printer_buf = Encoding.UTF8.GetBytes(in_printerName).Concat(new byte[] { 0 }).ToArray();
        return EP_OpenPrinter(printer_buf, EP_OpenType.PrinterName);
    }

    /// <summary>
    /// Two-call device listing. Unlike the media summaries, the array is sized from the first count
    /// before the result is checked. On a non-BufferSize answer the caller gets an array of that
    /// count, normally empty, rather than null.
    /// </summary>
    public static EP_Error EP_GetDeviceList(
        out DEVICE_INFO_1[] out_devices)
    {
        IntPtr p = IntPtr.Zero;
        Int32 count = 0;
        out_devices = null;
        // バッファサイズ取得
        EP_Error result = EP_GetDeviceList(
            EP_DeviceInfoType.EP_DeviceInfoType_1,
            p,
            ref count);
        // Example: if the query answers BufferSize with count 2, this two-element array is what
        // the second call fills in place through the [In, Out] marshaling.
        out_devices = new DEVICE_INFO_1[count];
        if (EP_Error.BufferSize != result)
            return result;
        // 取得
        result = EP_GetDeviceList(
            EP_DeviceInfoType.EP_DeviceInfoType_1,
            out_devices,
            ref count);
        return result;
    }

    /// <summary>
    /// Same flow as EP_GetDeviceList, but it calls the driver-only entry point, which takes no
    /// printer handle.
    /// </summary>
    public static EP_Error EP_GetDeviceListToDriverOnly(
        out DEVICE_INFO_1[] out_devices)
    {
        IntPtr p = IntPtr.Zero;
        Int32 count = 0;
        out_devices = null;
        // バッファサイズ取得
        EP_Error result = EP_GetDeviceListToDriverOnly(
            EP_DeviceInfoType.EP_DeviceInfoType_1,
            p,
            ref count);
        out_devices = new DEVICE_INFO_1[count];
        if (EP_Error.BufferSize != result)
            return result;
        // 取得
        result = EP_GetDeviceListToDriverOnly(
            EP_DeviceInfoType.EP_DeviceInfoType_1,
            out_devices,
            ref count);
        return result;
    }

    /// <summary>
    /// Same allocate-then-check flow for serial numbers. With no printers reported, the caller gets
    /// an empty SERIAL_LIST array and the first call's result.
    /// </summary>
    public static EP_Error EP_GetSerialNoList(
        out SERIAL_LIST[] out_serial_list)
    {
        IntPtr p = IntPtr.Zero;
        Int32 count = 0;
        out_serial_list = null;
        // バッファサイズ取得
        EP_Error result = EP_GetSerialNoList(
            p,
            ref count);
        out_serial_list = new SERIAL_LIST[count];
        if (EP_Error.BufferSize != result)
            return result;
        // 取得
        result = EP_GetSerialNoList(
            out_serial_list,
            ref count);
        return result;
    }

    /// <summary>
    /// out_changed_dt stays empty unless the native call reports a change, so the string carries
    /// meaning only when this returns true.
    /// </summary>
    public static Boolean EP_IsMediaChanged(
        Int32 in_handle,
        out String out_changed_dt)
    {
        out_changed_dt = string.Empty;
        byte[] dt = new byte[EP_MEDIA_CHANGED_DT_LEN];
        Boolean ret = EP_IsMediaChanged(in_handle, dt);
        if (ret)
            out_changed_dt = Encoding.ASCII.GetString(dt);
        return ret;
    }

    /// <summary>
    /// ASCII encoding turns any non-ASCII character into '?', and a null string throws before the
    /// native call. Passing back an unchanged string from EP_IsMediaChanged reproduces the same
    /// bytes.
    /// </summary>
    public static EP_Error EP_UpdateMediaChangedInfo(
        Int32 in_handle,
        String in_changed_dt)
    {
        var changed_dt = Encoding.ASCII.GetBytes(in_changed_dt);
        return EP_UpdateMediaChangedInfo(in_handle, changed_dt);
    }
}
