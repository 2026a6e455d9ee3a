/*
 * Exposes the native EMXSDK.dll media functions to managed code through one static class. Each
 * native entry point is declared several times, once per model parameter type, and public wrappers
 * choose among those declarations by pattern-matching the CPBCommon they are given. Array and text
 * queries use a two-call protocol: the first call passes no buffer and receives a count or length,
 * and the second call passes a buffer of that size. Paths and model names are turned into byte
 * arrays by Encoding.UTF8.Encode before crossing into native code, and text comes back as bytes
 * that Encoding.UTF8.Decode turns into strings. No state is kept between calls, so every wrapper
 * stands alone.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace MediaAssistant.Printers.SDK;

/// <summary>
/// All members are static and the class holds no fields, so callers can use any wrapper in any
/// order without setup; each one maps to a single native call or to a size-then-fill pair of calls.
/// </summary>
public static class EmxSdk
{
    /// <summary>
    /// The path arrives as a byte array rather than an LPStr string, so the bytes built by the
    /// string wrapper reach native code unchanged. The CharSet.Ansi conversion applies only to
    /// string parameters.
    /// </summary>
    [DllImport("EMXSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EMXResult SetEMXFile([In] byte[] in_path, out EMX_INFO_1 out_info);

    /// <summary>
    /// Raw-pointer form of the create entry point: the mecha info, the profile list and the option
    /// block are all IntPtr, so whoever calls it must lay out and free that memory.
    /// </summary>
    [DllImport("EMXSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EMXResult CreateEMXFile([MarshalAs(UnmanagedType.LPStr)] string in_series, uint in_sourceID,
        EMX_CREATE_TYPE in_infoType, IntPtr in_mechaInfo, IntPtr in_profile, int in_profile_count, IntPtr in_option,
        out EMX_INFO_1 out_info);

    /// <summary>
    /// This is the declaration the P75 case of the public CreateEMXFile wrapper resolves to: a
    /// typed MechaParamP75, a profile array marshalled in only, and IntPtr.Zero for the option
    /// block.
    /// </summary>
    [DllImport("EMXSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EMXResult CreateEMXFile([MarshalAs(UnmanagedType.LPStr)] string in_series, uint in_sourceID,
        EMX_CREATE_TYPE in_infoType, MechaParamP75 in_mechaInfo, [In] EMX_PROFILE_INFO_1[] in_profile,
        int in_profile_count, IntPtr in_option, out EMX_INFO_1 out_info);

    /// <summary>
    /// Public P75 overload that also sends an OptionInfoP75. The CPBCommon-based wrapper never
    /// reaches it, so callers who need option data call this overload directly.
    /// </summary>
    [DllImport("EMXSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    public static extern EMXResult CreateEMXFile([MarshalAs(UnmanagedType.LPStr)] string in_series, uint in_sourceID,
        EMX_CREATE_TYPE in_infoType, MechaParamP75 in_mechaInfo, [In] EMX_PROFILE_INFO_1[] in_profile,
        int in_profile_count, OptionInfoP75 in_option, out EMX_INFO_1 out_info);

    [DllImport("EMXSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EMXResult CreateEMXFile([MarshalAs(UnmanagedType.LPStr)] string in_series, uint in_sourceID,
        EMX_CREATE_TYPE in_infoType, MechaParamP900 in_mechaInfo, [In] EMX_PROFILE_INFO_1[] in_profile,
        int in_profile_count, IntPtr in_option, out EMX_INFO_1 out_info);

    [DllImport("EMXSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EMXResult CreateEMXFile([MarshalAs(UnmanagedType.LPStr)] string in_series, uint in_sourceID,
        EMX_CREATE_TYPE in_infoType, MechaParamP85 in_mechaInfo, [In] EMX_PROFILE_INFO_1[] in_profile,
        int in_profile_count, IntPtr in_option, out EMX_INFO_1 out_info);

    /// <summary>
    /// Public P85 overload with an OptionInfoP85 block. Like the P75 and P205 overloads, it is the
    /// only create path here that sends option data for its model.
    /// </summary>
    [DllImport("EMXSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    public static extern EMXResult CreateEMXFile([MarshalAs(UnmanagedType.LPStr)] string in_series, uint in_sourceID,
        EMX_CREATE_TYPE in_infoType, MechaParamP85 in_mechaInfo, [In] EMX_PROFILE_INFO_1[] in_profile,
        int in_profile_count, OptionInfoP85 in_option, out EMX_INFO_1 out_info);

    [DllImport("EMXSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EMXResult CreateEMXFile([MarshalAs(UnmanagedType.LPStr)] string in_series, uint in_sourceID,
        EMX_CREATE_TYPE in_infoType, MechaParamP110 in_mechaInfo, [In] EMX_PROFILE_INFO_1[] in_profile,
        int in_profile_count, IntPtr in_option, out EMX_INFO_1 out_info);

    [DllImport("EMXSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EMXResult CreateEMXFile([MarshalAs(UnmanagedType.LPStr)] string in_series, uint in_sourceID,
        EMX_CREATE_TYPE in_infoType, MechaParamP53 in_mechaInfo, [In] EMX_PROFILE_INFO_1[] in_profile,
        int in_profile_count, IntPtr in_option, out EMX_INFO_1 out_info);

    [DllImport("EMXSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EMXResult CreateEMXFile([MarshalAs(UnmanagedType.LPStr)] string in_series, uint in_sourceID,
        EMX_CREATE_TYPE in_infoType, MechaParamP205 in_mechaInfo, [In] EMX_PROFILE_INFO_1[] in_profile,
        int in_profile_count, IntPtr in_option, out EMX_INFO_1 out_info);

    /// <summary>
    /// Public P205 overload with an OptionInfoP205 block. Only P75, P85 and P205 have public
    /// option-carrying create overloads; the other models can be created here only without options.
    /// </summary>
    [DllImport("EMXSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    public static extern EMXResult CreateEMXFile([MarshalAs(UnmanagedType.LPStr)] string in_series, uint in_sourceID,
        EMX_CREATE_TYPE in_infoType, MechaParamP205 in_mechaInfo, [In] EMX_PROFILE_INFO_1[] in_profile,
        int in_profile_count, OptionInfoP205 in_option, out EMX_INFO_1 out_info);

    [DllImport("EMXSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EMXResult CreateEMXFile([MarshalAs(UnmanagedType.LPStr)] string in_series, uint in_sourceID,
        EMX_CREATE_TYPE in_infoType, MechaParamP73 in_mechaInfo, [In] EMX_PROFILE_INFO_1[] in_profile,
        int in_profile_count, IntPtr in_option, out EMX_INFO_1 out_info);

    /// <summary>
    /// The edit declarations match the create ones but add an EMX_INK_DENSITY_INFO_1 argument and
    /// have no option-carrying variant. Every edit therefore sends a null option pointer.
    /// </summary>
    [DllImport("EMXSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EMXResult EditEMXFile([MarshalAs(UnmanagedType.LPStr)] string in_series, uint in_sourceID,
        EMX_CREATE_TYPE in_infoType, MechaParamP75 in_mechaInfo, EMX_INK_DENSITY_INFO_1 in_inkDensityInfo,
        [In] EMX_PROFILE_INFO_1[] in_profile, int in_profile_count, IntPtr in_option, out EMX_INFO_1 out_info);

    [DllImport("EMXSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EMXResult EditEMXFile([MarshalAs(UnmanagedType.LPStr)] string in_series, uint in_sourceID,
        EMX_CREATE_TYPE in_infoType, MechaParamP900 in_mechaInfo, EMX_INK_DENSITY_INFO_1 in_inkDensityInfo,
        [In] EMX_PROFILE_INFO_1[] in_profile, int in_profile_count, IntPtr in_option, out EMX_INFO_1 out_info);

    [DllImport("EMXSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EMXResult EditEMXFile([MarshalAs(UnmanagedType.LPStr)] string in_series, uint in_sourceID,
        EMX_CREATE_TYPE in_infoType, MechaParamP85 in_mechaInfo, EMX_INK_DENSITY_INFO_1 in_inkDensityInfo,
        [In] EMX_PROFILE_INFO_1[] in_profile, int in_profile_count, IntPtr in_option, out EMX_INFO_1 out_info);

    [DllImport("EMXSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EMXResult EditEMXFile([MarshalAs(UnmanagedType.LPStr)] string in_series, uint in_sourceID,
        EMX_CREATE_TYPE in_infoType, MechaParamP110 in_mechaInfo, EMX_INK_DENSITY_INFO_1 in_inkDensityInfo,
        [In] EMX_PROFILE_INFO_1[] in_profile, int in_profile_count, IntPtr in_option, out EMX_INFO_1 out_info);

    [DllImport("EMXSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EMXResult EditEMXFile([MarshalAs(UnmanagedType.LPStr)] string in_series, uint in_sourceID,
        EMX_CREATE_TYPE in_infoType, MechaParamP53 in_mechaInfo, EMX_INK_DENSITY_INFO_1 in_inkDensityInfo,
        [In] EMX_PROFILE_INFO_1[] in_profile, int in_profile_count, IntPtr in_option, out EMX_INFO_1 out_info);

    [DllImport("EMXSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EMXResult EditEMXFile([MarshalAs(UnmanagedType.LPStr)] string in_series, uint in_sourceID,
        EMX_CREATE_TYPE in_infoType, MechaParamP205 in_mechaInfo, EMX_INK_DENSITY_INFO_1 in_inkDensityInfo,
        [In] EMX_PROFILE_INFO_1[] in_profile, int in_profile_count, IntPtr in_option, out EMX_INFO_1 out_info);

    [DllImport("EMXSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EMXResult EditEMXFile([MarshalAs(UnmanagedType.LPStr)] string in_series, uint in_sourceID,
        EMX_CREATE_TYPE in_infoType, MechaParamP73 in_mechaInfo, EMX_INK_DENSITY_INFO_1 in_inkDensityInfo,
        [In] EMX_PROFILE_INFO_1[] in_profile, int in_profile_count, IntPtr in_option, out EMX_INFO_1 out_info);

    /// <summary>
    /// The IntPtr overload serves only as the sizing call. The wrappers pass IntPtr.Zero with
    /// io_count set to 0 and read back the number of entries the library reports.
    /// </summary>
    [DllImport("EMXSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EMXResult GetEMXInfo([In] [MarshalAs(UnmanagedType.LPStr)] string in_series, uint in_emxID,
        EMX_INFO_TYPE in_infoType, IntPtr out_info, ref int io_count);

    /// <summary>
    /// In the fill call, [In, Out] makes the marshaller copy the EMX_INFO_1 array back after the
    /// native call, so the entries the library writes appear in the managed array. io_count passes
    /// the array length in and comes back updated.
    /// </summary>
    [DllImport("EMXSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EMXResult GetEMXInfo([In] [MarshalAs(UnmanagedType.LPStr)] string in_series, uint in_emxID,
        EMX_INFO_TYPE in_infoType, [Out] [In] EMX_INFO_1[] out_info, ref int io_count);

    [DllImport("EMXSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EMXResult GetEMXInfo([In] [MarshalAs(UnmanagedType.LPStr)] string in_series, uint in_emxID,
        EMX_INFO_TYPE in_infoType, [Out] [In] EMX_PROFILE_INFO_1[] out_info, ref int io_count);

    /// <summary>
    /// Single-object query. Because the argument is not passed by ref, the library's output reaches
    /// the caller only through the [In, Out] copy-back into the object the wrapper created
    /// beforehand.
    /// </summary>
    [DllImport("EMXSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EMXResult GetEMXInfo([In] [MarshalAs(UnmanagedType.LPStr)] string in_series, uint in_emxID,
        EMX_INFO_TYPE in_infoType, [Out] [In] EMX_INK_DENSITY_INFO_1 out_info, ref int io_count);

    [DllImport("EMXSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EMXResult GetEMXInfo([In] [MarshalAs(UnmanagedType.LPStr)] string in_series, uint in_emxID,
        EMX_INFO_TYPE in_infoType, [Out] [In] MechaParamP75 out_info, ref int io_count);

    [DllImport("EMXSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EMXResult GetEMXInfo([In] [MarshalAs(UnmanagedType.LPStr)] string in_series, uint in_emxID,
        EMX_INFO_TYPE in_infoType, [Out] [In] MechaParamP900 out_info, ref int io_count);

    [DllImport("EMXSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EMXResult GetEMXInfo([In] [MarshalAs(UnmanagedType.LPStr)] string in_series, uint in_emxID,
        EMX_INFO_TYPE in_infoType, [Out] [In] MechaParamP85 out_info, ref int io_count);

    [DllImport("EMXSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EMXResult GetEMXInfo([In] [MarshalAs(UnmanagedType.LPStr)] string in_series, uint in_emxID,
        EMX_INFO_TYPE in_infoType, [Out] [In] MechaParamP110 out_info, ref int io_count);

    [DllImport("EMXSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EMXResult GetEMXInfo([In] [MarshalAs(UnmanagedType.LPStr)] string in_series, uint in_emxID,
        EMX_INFO_TYPE in_infoType, [Out] [In] MechaParamP53 out_info, ref int io_count);

    [DllImport("EMXSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EMXResult GetEMXInfo([In] [MarshalAs(UnmanagedType.LPStr)] string in_series, uint in_emxID,
        EMX_INFO_TYPE in_infoType, [Out] [In] MechaParamP205 out_info, ref int io_count);

    [DllImport("EMXSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EMXResult GetEMXInfo([In] [MarshalAs(UnmanagedType.LPStr)] string in_series, uint in_emxID,
        EMX_INFO_TYPE in_infoType, [Out] [In] MechaParamP73 out_info, ref int io_count);

    [DllImport("EMXSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EMXResult GetEMXInfo([In] [MarshalAs(UnmanagedType.LPStr)] string in_series, uint in_emxID,
        EMX_INFO_TYPE in_infoType, [Out] [In] OptionInfoP75 out_info, ref int io_count);

    [DllImport("EMXSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EMXResult GetEMXInfo([In] [MarshalAs(UnmanagedType.LPStr)] string in_series, uint in_emxID,
        EMX_INFO_TYPE in_infoType, [Out] [In] OptionInfoP85 out_info, ref int io_count);

    [DllImport("EMXSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EMXResult GetEMXInfo([In] [MarshalAs(UnmanagedType.LPStr)] string in_series, uint in_emxID,
        EMX_INFO_TYPE in_infoType, [Out] [In] OptionInfoP205 out_info, ref int io_count);

    /// <summary>
    /// Text query in byte form. A null out_text with io_length 0 asks for the required length, and
    /// a byte array of that length receives the text.
    /// </summary>
    [DllImport("EMXSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EMXResult GetEMXText([In] [MarshalAs(UnmanagedType.LPStr)] string in_series, uint in_emxID,
        EMX_TEXT_TYPE in_infoType, [Out] [In] byte[] out_text, ref int io_length);

    /// <summary>
    /// Called directly with no wrapper; the series string is marshalled as an ANSI LPStr.
    /// </summary>
    [DllImport("EMXSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    public static extern EMX_TYPE GetEMXType([In] [MarshalAs(UnmanagedType.LPStr)] string in_series, uint in_emxID);

    /// <summary>
    /// Public raw form that takes the path as bytes. The string overload further down creates the
    /// CPBCommon object itself and passes it here to be filled.
    /// </summary>
    [DllImport("EMXSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    public static extern EMXResult GetCPBCommon([In] byte[] in_path, [Out] [In] CPBCommon out_info);

    /// <summary>
    /// The first argument is named in_app, whereas the other calls take a series, yet it is
    /// marshalled the same way as an LPStr string.
    /// </summary>
    [DllImport("EMXSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    public static extern EMXResult RemoveEMX([In] [MarshalAs(UnmanagedType.LPStr)] string in_app, uint in_emxID);

    /// <summary>
    /// isForce is passed with default bool marshalling, as a four-byte value, unlike the one-byte
    /// returns of the Chk functions below.
    /// </summary>
    [DllImport("EMXSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    public static extern EMXResult SetEMYv2File([In] byte[] in_path, out EMX_INFO_1 out_info, bool isForce);

    /// <summary>
    /// MarshalAs U1 on the return tells the marshaller the native side returns a one-byte boolean
    /// rather than the default four-byte Win32 BOOL. Removing it would read three extra bytes into
    /// the result.
    /// </summary>
    [DllImport("EMXSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern bool ChkOrgType([In] byte[] in_path);

    /// <summary>
    /// Returns the ID directly, so unlike the EMXResult calls it gives no separate status to check.
    /// </summary>
    [DllImport("EMXSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    public static extern uint GetBaseID([In] byte[] in_path);

    /// <summary>
    /// Same one-byte boolean return as ChkOrgType; the string wrapper below converts the path to
    /// bytes first.
    /// </summary>
    [DllImport("EMXSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern bool ChkDistributableICC([In] byte[] in_path);

    [DllImport("EMXSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern bool ChkDuplicateMedia([In] byte[] in_path);

    /// <summary>
    /// Takes no input and uses the same null-buffer sizing call as the other text queries;
    /// GetWorkingPath wraps it.
    /// </summary>
    [DllImport("EMXSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EMXResult GetMMSWorkingPath([In] [Out] byte[] out_text, ref int io_length);

    /// <summary>
    /// in_text carries the encoded model name and is sent on both the sizing call and the fill
    /// call.
    /// </summary>
    [DllImport("EMXSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EMXResult GetEMXSeriesName([In] byte[] in_text, [Out] [In] byte[] out_text, ref int io_length);

    /// <summary>
    /// Export takes the option block as a typed struct rather than an IntPtr, so every model gets
    /// its own OptionInfo type here, including P900, P110, P53 and P73. out_path is a byte array
    /// marshalled in only; it names the target and receives no output.
    /// </summary>
    [DllImport("EMXSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EMXResult ExportEMXFile([MarshalAs(UnmanagedType.LPStr)] string in_series, uint in_sourceID,
        EMX_CREATE_TYPE in_infoType, MechaParamP75 in_mechaInfo, [In] EMX_PROFILE_INFO_1[] in_profile,
        int in_profile_count, OptionInfoP75 in_option, [In] byte[] out_path);

    /// <summary>
    /// P900 export is the only place in this class where an OptionInfoP900 is sent, because the
    /// create and edit paths for P900 always pass a null option pointer.
    /// </summary>
    [DllImport("EMXSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EMXResult ExportEMXFile([MarshalAs(UnmanagedType.LPStr)] string in_series, uint in_sourceID,
        EMX_CREATE_TYPE in_infoType, MechaParamP900 in_mechaInfo, [In] EMX_PROFILE_INFO_1[] in_profile,
        int in_profile_count, OptionInfoP900 in_option, [In] byte[] out_path);

    [DllImport("EMXSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EMXResult ExportEMXFile([MarshalAs(UnmanagedType.LPStr)] string in_series, uint in_sourceID,
        EMX_CREATE_TYPE in_infoType, MechaParamP85 in_mechaInfo, [In] EMX_PROFILE_INFO_1[] in_profile,
        int in_profile_count, OptionInfoP85 in_option, [In] byte[] out_path);

    [DllImport("EMXSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EMXResult ExportEMXFile([MarshalAs(UnmanagedType.LPStr)] string in_series, uint in_sourceID,
        EMX_CREATE_TYPE in_infoType, MechaParamP110 in_mechaInfo, [In] EMX_PROFILE_INFO_1[] in_profile,
        int in_profile_count, OptionInfoP110 in_option, [In] byte[] out_path);

    [DllImport("EMXSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EMXResult ExportEMXFile([MarshalAs(UnmanagedType.LPStr)] string in_series, uint in_sourceID,
        EMX_CREATE_TYPE in_infoType, MechaParamP53 in_mechaInfo, [In] EMX_PROFILE_INFO_1[] in_profile,
        int in_profile_count, OptionInfoP53 in_option, [In] byte[] out_path);

    [DllImport("EMXSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EMXResult ExportEMXFile([MarshalAs(UnmanagedType.LPStr)] string in_series, uint in_sourceID,
        EMX_CREATE_TYPE in_infoType, MechaParamP205 in_mechaInfo, [In] EMX_PROFILE_INFO_1[] in_profile,
        int in_profile_count, OptionInfoP205 in_option, [In] byte[] out_path);

    [DllImport("EMXSDK.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    private static extern EMXResult ExportEMXFile([MarshalAs(UnmanagedType.LPStr)] string in_series, uint in_sourceID,
        EMX_CREATE_TYPE in_infoType, MechaParamP73 in_mechaInfo, [In] EMX_PROFILE_INFO_1[] in_profile,
        int in_profile_count, OptionInfoP73 in_option, [In] byte[] out_path);


    /// <summary>
    /// String front end for loading a media file. It converts the path and forwards it to the
    /// byte-array extern of the same name, which fills out_info directly.
    /// </summary>
    public static EMXResult SetEMXFile(string in_path, out EMX_INFO_1 out_info)
    {
        return SetEMXFile(Encoding.UTF8.Encode(in_path), out out_info);
    }

    /// <summary>
    /// Dispatches on the runtime type of in_mechaInfo. Each case pairs the model's parameter type
    /// with its matching EMX_CREATE_TYPE value and sends no option block, so adding a model means
    /// adding a declaration and a case with the pair kept together.
    /// </summary>
    public static EMXResult CreateEMXFile(string in_series, uint in_sourceID, CPBCommon in_mechaInfo,
        EMX_PROFILE_INFO_1[] in_profile, out EMX_INFO_1 out_info)
    {
        // A null in_mechaInfo matches no type pattern and falls to the default case, so it throws
        // NotSupportedException rather than reaching native code. The first matching case wins.
        switch (in_mechaInfo)
        {
            case MechaParamP75 param:
                // in_profile.Length supplies the count, so a null array throws before the native
                // call and an empty array sends a count of 0.
                return CreateEMXFile(in_series, in_sourceID, EMX_CREATE_TYPE.P75, param, in_profile, in_profile.Length,
                    IntPtr.Zero, out out_info);
            case MechaParamP900 param:
                return CreateEMXFile(in_series, in_sourceID, EMX_CREATE_TYPE.P900, param, in_profile, in_profile.Length,
                    IntPtr.Zero, out out_info);
            case MechaParamP85 param:
                return CreateEMXFile(in_series, in_sourceID, EMX_CREATE_TYPE.P85, param, in_profile, in_profile.Length,
                    IntPtr.Zero, out out_info);
            case MechaParamP110 param:
                return CreateEMXFile(in_series, in_sourceID, EMX_CREATE_TYPE.P110, param, in_profile,
                    in_profile.Length, IntPtr.Zero, out out_info);
            case MechaParamP53 param:
                return CreateEMXFile(in_series, in_sourceID, EMX_CREATE_TYPE.P53, param, in_profile, in_profile.Length,
                    IntPtr.Zero, out out_info);
            case MechaParamP205 param:
                return CreateEMXFile(in_series, in_sourceID, EMX_CREATE_TYPE.P205, param, in_profile,
                    in_profile.Length, IntPtr.Zero, out out_info);
            case MechaParamP73 param:
                return CreateEMXFile(in_series, in_sourceID, EMX_CREATE_TYPE.P73, param, in_profile, in_profile.Length,
                    IntPtr.Zero, out out_info);
            // Any CPBCommon that is none of the seven listed model types is rejected here, so
            // nothing is sent to native code without a known create type.
            default:
                throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Works the same way as CreateEMXFile but also forwards in_inkDensityInfo unchanged. The
    /// create type and the struct type chosen in each case must match, as they do for create.
    /// </summary>
    public static EMXResult EditEMXFile(string in_series, uint in_sourceID, CPBCommon in_mechaInfo,
        EMX_INK_DENSITY_INFO_1 in_inkDensityInfo, EMX_PROFILE_INFO_1[] in_profile, out EMX_INFO_1 out_info)
    {
        switch (in_mechaInfo)
        {
            case MechaParamP75 param:
                return EditEMXFile(in_series, in_sourceID, EMX_CREATE_TYPE.P75, param, in_inkDensityInfo, in_profile,
                    in_profile.Length, IntPtr.Zero, out out_info);
            case MechaParamP900 param:
                return EditEMXFile(in_series, in_sourceID, EMX_CREATE_TYPE.P900, param, in_inkDensityInfo, in_profile,
                    in_profile.Length, IntPtr.Zero, out out_info);
            case MechaParamP85 param:
                return EditEMXFile(in_series, in_sourceID, EMX_CREATE_TYPE.P85, param, in_inkDensityInfo, in_profile,
                    in_profile.Length, IntPtr.Zero, out out_info);
            case MechaParamP110 param:
                return EditEMXFile(in_series, in_sourceID, EMX_CREATE_TYPE.P110, param, in_inkDensityInfo, in_profile,
                    in_profile.Length, IntPtr.Zero, out out_info);
            case MechaParamP53 param:
                return EditEMXFile(in_series, in_sourceID, EMX_CREATE_TYPE.P53, param, in_inkDensityInfo, in_profile,
                    in_profile.Length, IntPtr.Zero, out out_info);
            case MechaParamP205 param:
                return EditEMXFile(in_series, in_sourceID, EMX_CREATE_TYPE.P205, param, in_inkDensityInfo, in_profile,
                    in_profile.Length, IntPtr.Zero, out out_info);
            case MechaParamP73 param:
                return EditEMXFile(in_series, in_sourceID, EMX_CREATE_TYPE.P73, param, in_inkDensityInfo, in_profile,
                    in_profile.Length, IntPtr.Zero, out out_info);
            // Null or unknown parameter types throw before native code runs, just as CreateEMXFile
            // does.
            default:
                throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Fetches every entry of a series with a size-then-fill pair. For example, if the first call
    /// sets count to 3, a three-element array is allocated and the second call fills it. The ID is
    /// fixed at 0 with EMXInfo1All, so it is not treated as a specific entry.
    /// </summary>
    public static EMXResult GetEMXInfo(string in_series, out EMX_INFO_1[] out_emxInfo)
    {
        var nullPtr = IntPtr.Zero;
        var count = 0;
        var result = EMXResult.OK;

        // The out value stays null when the sizing call fails, so callers must check the result
        // before using the array.
        out_emxInfo = null;

        // The zero pointer and count of 0 ask only for the number of entries; nothing is written
        // into managed memory on this call.
        result = GetEMXInfo(in_series, 0, EMX_INFO_TYPE.EMXInfo1All, nullPtr, ref count);

        if (result != EMXResult.OK)
            return result;

        // The array is sized from the count the library reported, so a reported 0 yields an empty
        // array rather than null.
        out_emxInfo = new EMX_INFO_1[count];

        // The fill call passes the same count back in. Its result is returned as is, and the array
        // is handed out even if this call fails.
        result = GetEMXInfo(in_series, 0, EMX_INFO_TYPE.EMXInfo1All, out_emxInfo, ref count);

        return result;
    }

    /// <summary>
    /// Same two-call sequence as the all-entries overload, but it passes in_emxID with EMXInfo1 so
    /// the query is limited to one entry.
    /// </summary>
    public static EMXResult GetEMXInfo(string in_series, uint in_emxID, out EMX_INFO_1[] out_emxInfo)
    {
        var nullPtr = IntPtr.Zero;
        var count = 0;
        var result = EMXResult.OK;

        out_emxInfo = null;

        // The sizing result gates the allocation; if it is not OK, out_emxInfo stays null.
        result = GetEMXInfo(in_series, in_emxID, EMX_INFO_TYPE.EMXInfo1, nullPtr, ref count);

        if (result != EMXResult.OK)
            return result;

        out_emxInfo = new EMX_INFO_1[count];

        result = GetEMXInfo(in_series, in_emxID, EMX_INFO_TYPE.EMXInfo1, out_emxInfo, ref count);

        return result;
    }

    /// <summary>
    /// Profile counterpart of the EMX_INFO_1 lookups. The first call reports how many profiles the
    /// entry has, and the second fills an array of exactly that size.
    /// </summary>
    public static EMXResult GetEMXInfo(string in_series, uint in_emxID, out EMX_PROFILE_INFO_1[] out_profileInfo)
    {
        var nullPtr = IntPtr.Zero;
        var count = 0;
        var result = EMXResult.OK;

        out_profileInfo = null;

        result = GetEMXInfo(in_series, in_emxID, EMX_INFO_TYPE.EMXProfileInfo1, nullPtr, ref count);

        if (result != EMXResult.OK)
            return result;

        // With a count of 0, the fill call still runs with an empty array.
        out_profileInfo = new EMX_PROFILE_INFO_1[count];

        result = GetEMXInfo(in_series, in_emxID, EMX_INFO_TYPE.EMXProfileInfo1, out_profileInfo, ref count);

        return result;
    }

    /// <summary>
    /// Single-object queries skip the sizing step. The wrapper creates the object, hands it to
    /// native code and returns that same instance, relying on the [In, Out] copy-back for its
    /// contents.
    /// </summary>
    public static EMXResult GetEMXInfo(string in_series, uint in_emxID, out EMX_INK_DENSITY_INFO_1 out_inkDensityInfo)
    {
        // count is only a placeholder for the ref parameter and is discarded after the call.
        var count = 0;

        out_inkDensityInfo = new EMX_INK_DENSITY_INFO_1();

        // The out parameter has already been assigned, so the caller always gets an object, even
        // when the result is not OK.
        return GetEMXInfo(in_series, in_emxID, EMX_INFO_TYPE.EMXInkDensityInfo1, out_inkDensityInfo, ref count);
    }

    /// <summary>
    /// Each mecha-parameter overload picks the EMX_INFO_TYPE that names its struct type. Calling
    /// the wrong overload for an entry asks the library for a layout that does not match the entry.
    /// </summary>
    public static EMXResult GetEMXInfo(string in_series, uint in_emxID, out MechaParamP75 out_mechaParam)
    {
        var count = 0;

        // A fresh object is created first because the native call fills an existing instance and
        // does not return a new one.
        out_mechaParam = new MechaParamP75();

        return GetEMXInfo(in_series, in_emxID, EMX_INFO_TYPE.EMXMechaParamP75, out_mechaParam, ref count);
    }

    public static EMXResult GetEMXInfo(string in_series, uint in_emxID, out MechaParamP900 out_mechaParam)
    {
        var count = 0;

        out_mechaParam = new MechaParamP900();

        return GetEMXInfo(in_series, in_emxID, EMX_INFO_TYPE.EMXMechaParamP900, out_mechaParam, ref count);
    }

    public static EMXResult GetEMXInfo(string in_series, uint in_emxID, out MechaParamP85 out_mechaParam)
    {
        var count = 0;

        out_mechaParam = new MechaParamP85();

        return GetEMXInfo(in_series, in_emxID, EMX_INFO_TYPE.EMXMechaParamP85, out_mechaParam, ref count);
    }


    public static EMXResult GetEMXInfo(string in_series, uint in_emxID, out MechaParamP110 out_mechaParam)
    {
        var count = 0;

        out_mechaParam = new MechaParamP110();

        return GetEMXInfo(in_series, in_emxID, EMX_INFO_TYPE.EMXMechaParamP110, out_mechaParam, ref count);
    }

    public static EMXResult GetEMXInfo(string in_series, uint in_emxID, out MechaParamP53 out_mechaParam)
    {
        var count = 0;

        out_mechaParam = new MechaParamP53();

        return GetEMXInfo(in_series, in_emxID, EMX_INFO_TYPE.EMXMechaParamP53, out_mechaParam, ref count);
    }

    public static EMXResult GetEMXInfo(string in_series, uint in_emxID, out MechaParamP205 out_mechaParam)
    {
        var count = 0;

        out_mechaParam = new MechaParamP205();

        return GetEMXInfo(in_series, in_emxID, EMX_INFO_TYPE.EMXMechaParamP205, out_mechaParam, ref count);
    }

    public static EMXResult GetEMXInfo(string in_series, uint in_emxID, out MechaParamP73 out_mechaParam)
    {
        var count = 0;

        out_mechaParam = new MechaParamP73();

        return GetEMXInfo(in_series, in_emxID, EMX_INFO_TYPE.EMXMechaParamP73, out_mechaParam, ref count);
    }

    /// <summary>
    /// Option queries exist only for P75, P85 and P205, the same three models with public
    /// option-carrying create overloads.
    /// </summary>
    public static EMXResult GetEMXInfo(string in_series, uint in_emxID, out OptionInfoP75 out_option)
    {
        var count = 0;

        out_option = new OptionInfoP75();

        return GetEMXInfo(in_series, in_emxID, EMX_INFO_TYPE.EMXOptionInfoP75, out_option, ref count);
    }

    public static EMXResult GetEMXInfo(string in_series, uint in_emxID, out OptionInfoP85 out_option)
    {
        var count = 0;

        out_option = new OptionInfoP85();

        return GetEMXInfo(in_series, in_emxID, EMX_INFO_TYPE.EMXOptionInfoP85, out_option, ref count);
    }

    public static EMXResult GetEMXInfo(string in_series, uint in_emxID, out OptionInfoP205 out_option)
    {
        var count = 0;

        out_option = new OptionInfoP205();

        return GetEMXInfo(in_series, in_emxID, EMX_INFO_TYPE.EMXOptionInfoP205, out_option, ref count);
    }

    /// <summary>
    /// Reads a text field with a sizing call and then a fill call. If the sizing call reports 12, a
    /// 12-byte buffer is allocated, filled, and decoded as a whole.
    /// </summary>
    public static EMXResult GetEMXText(string in_series, uint in_emxID, EMX_TEXT_TYPE in_infoType, out string out_text)
    {
        var length = 0;
        var result = EMXResult.OK;

        out_text = null;

        // A null buffer with length 0 makes this call only report the byte length; out_text stays
        // null if it fails.
        result = GetEMXText(in_series, in_emxID, in_infoType, null, ref length);

        if (result != EMXResult.OK)
            return result;

        // The buffer is exactly the reported length, and that same length is passed back on the
        // fill call.
        var buffer = new byte[length];

        result = GetEMXText(in_series, in_emxID, in_infoType, buffer, ref length);

        // Decoding happens whatever the fill result is, so callers should check the returned
        // result before relying on the text.
        out_text = Encoding.UTF8.Decode(buffer);

        return result;
    }

    /// <summary>
    /// Creates the base CPBCommon object and lets native code fill it. The result is always that
    /// base type, never one of the model-specific parameter types.
    /// </summary>
    public static EMXResult GetCPBCommon(string in_path, out CPBCommon out_info)
    {
        // The object must exist before the call because the extern fills it in place and does not
        // return one.
        out_info = new CPBCommon();

        return GetCPBCommon(Encoding.UTF8.Encode(in_path), out_info);
    }

    /// <summary>
    /// Converts the path to bytes and passes isForce straight through; out_info comes from the
    /// extern unchanged.
    /// </summary>
    public static EMXResult SetEMYv2File(string in_path, out EMX_INFO_1 out_info, bool isForce)
    {
        return SetEMYv2File(Encoding.UTF8.Encode(in_path), out out_info, isForce);
    }

    /// <summary>
    /// The Chk wrappers only convert the path, so their answers are whatever the native one-byte
    /// boolean returns.
    /// </summary>
    public static bool ChkOrgType(string in_path)
    {
        return ChkOrgType(Encoding.UTF8.Encode(in_path));
    }

    public static uint GetBaseID(string in_path)
    {
        return GetBaseID(Encoding.UTF8.Encode(in_path));
    }

    public static bool ChkDistributableICC(string in_path)
    {
        return ChkDistributableICC(Encoding.UTF8.Encode(in_path));
    }

    public static bool ChkDuplicateMedia(string in_path)
    {
        return ChkDuplicateMedia(Encoding.UTF8.Encode(in_path));
    }

    /// <summary>
    /// Asks for the working folder with a sizing call and then reads it into a byte buffer decoded
    /// as text. out_path stays null if the sizing call fails.
    /// </summary>
    public static EMXResult GetWorkingPath(out string out_path)
    {
        var length = 0;
        var result = EMXResult.OK;

        out_path = null;

        // A null buffer with length 0 makes the library report only the required length.
        result = GetMMSWorkingPath(null, ref length);

        if (result != EMXResult.OK)
            return result;

        var buffer = new byte[length];

        result = GetMMSWorkingPath(buffer, ref length);

        out_path = Encoding.UTF8.Decode(buffer);

        return result;
    }

    /// <summary>
    /// Maps a model name to a series name with the same sizing and fill pair used by GetEMXText.
    /// </summary>
    public static EMXResult GetEMXSeriesName(string in_modelName, out string seriesName)
    {
        // The model name is encoded once and the same byte array is sent on both calls, so both
        // calls look up the same input.
        var encodedModelName = Encoding.UTF8.Encode(in_modelName);
        var length = 0;

        seriesName = null;

        var result = EMXResult.OK;

        // The sizing call already takes the model name, so an unknown model fails here and
        // seriesName stays null.
        result = GetEMXSeriesName(encodedModelName, null, ref length);

        if (result != EMXResult.OK)
            return result;

        var buffer = new byte[length];

        result = GetEMXSeriesName(encodedModelName, buffer, ref length);

        seriesName = Encoding.UTF8.Decode(buffer);

        return result;
    }

    /// <summary>
    /// Builds a model-specific option block holding only the vendor name, then exports to out_path.
    /// Unlike create and edit, every model here gets an option struct, and null or unknown
    /// parameter types throw NotSupportedException.
    /// </summary>
    public static EMXResult ExportEMXFile(string in_series, uint in_sourceID, CPBCommon in_mechaInfo,
        EMX_PROFILE_INFO_1[] in_profile, string in_vendor, string out_path)
    {
        byte[] path;

        // The target path is converted once, before the switch, and shared by every case.
        path = Encoding.UTF8.Encode(out_path);

        switch (in_mechaInfo)
        {
            case MechaParamP75 param:

                OptionInfoP75 optionP75;

                optionP75 = new OptionInfoP75();
                // The vendor name is encoded with a length argument of 128, the same value in
                // every case, before being placed in the option block. The other option fields
                // keep their constructor defaults.
                optionP75.VendorName = Encoding.UTF8.Encode(in_vendor, 128);

                // The P75 case resolves to the export declaration that takes OptionInfoP75, so the
                // create type, the mecha struct and the option struct must all be for the same
                // model.
                return ExportEMXFile(in_series, in_sourceID, EMX_CREATE_TYPE.P75, param, in_profile, in_profile.Length,
                    optionP75, path);

            case MechaParamP900 param:

                OptionInfoP900 optionP900;

                optionP900 = new OptionInfoP900();
                optionP900.VendorName = Encoding.UTF8.Encode(in_vendor, 128);

                return ExportEMXFile(in_series, in_sourceID, EMX_CREATE_TYPE.P900, param, in_profile, in_profile.Length,
                    optionP900, path);

            case MechaParamP85 param:

                OptionInfoP85 optionP85;

                optionP85 = new OptionInfoP85();
                optionP85.VendorName = Encoding.UTF8.Encode(in_vendor, 128);

                return ExportEMXFile(in_series, in_sourceID, EMX_CREATE_TYPE.P85, param, in_profile, in_profile.Length,
                    optionP85, path);

            case MechaParamP110 param:

                OptionInfoP110 optionP110;

                optionP110 = new OptionInfoP110();
                optionP110.VendorName = Encoding.UTF8.Encode(in_vendor, 128);

                return ExportEMXFile(in_series, in_sourceID, EMX_CREATE_TYPE.P110, param, in_profile, in_profile.Length,
                    optionP110, path);

            case MechaParamP53 param:

                OptionInfoP53 optionP53;

                optionP53 = new OptionInfoP53();
                optionP53.VendorName = Encoding.UTF8.Encode(in_vendor, 128);

                return ExportEMXFile(in_series, in_sourceID, EMX_CREATE_TYPE.P53, param, in_profile, in_profile.Length,
                    optionP53, path);

            case MechaParamP205 param:

                OptionInfoP205 optionP205;

                optionP205 = new OptionInfoP205();
                optionP205.VendorName = Encoding.UTF8.Encode(in_vendor, 128);

                return ExportEMXFile(in_series, in_sourceID, EMX_CREATE_TYPE.P205, param, in_profile, in_profile.Length,
                    optionP205, path);

            case MechaParamP73 param:

                OptionInfoP73 optionP73;

                optionP73 = new OptionInfoP73();
                optionP73.VendorName = Encoding.UTF8.Encode(in_vendor, 128);

                return ExportEMXFile(in_series, in_sourceID, EMX_CREATE_TYPE.P73, param, in_profile, in_profile.Length,
                    optionP73, path);

            // Reached for null or any unlisted parameter type. The path has already been encoded
            // at this point, but no native call is made.
            default:

                throw new NotSupportedException();
        }
    }
}
