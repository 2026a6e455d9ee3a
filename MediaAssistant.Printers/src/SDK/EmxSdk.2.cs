/*
 * Declares P/Invoke bindings to the native EMXSDK.dll and public wrappers that convert managed
 * strings and objects into the forms those bindings expect. Several externs share one native entry
 * point (CreateEMXFile, EditEMXFile, GetEMXInfo, ExportEMXFile) and differ only in the managed
 * type marshaled for the mechanism, profile or option argument. The create, edit and export
 * wrappers choose an overload by switching on the runtime type of a CPBCommon argument and pass
 * the matching EMX_CREATE_TYPE with it. Most variable-size query wrappers use a two-call protocol:
 * a first call with no buffer and a zero count lets the library report the needed size, then a
 * buffer of that size is allocated and passed to a second call. Input paths go through
 * Encoding.UTF8.Encode into byte arrays, and returned text buffers come back through
 * Encoding.UTF8.Decode.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace MediaAssistant.Printers.SDK
{
    /// <summary>
    /// Static and stateless apart from the DLL name constant, so calls from different threads share
    /// no managed state; any ordering or locking rules belong to the native library.
    /// </summary>
    public static class EmxSdk
    {
        /// <summary>
        /// Resolved by the normal DLL search when the first extern is invoked; if the file cannot
        /// be loaded, that first call throws DllNotFoundException rather than returning an
        /// EMXResult.
        /// </summary>
        private const string sdkdll = "EMXSDK.dll";

        /// <summary>
        /// Private byte-array form of SetEMXFile; the public string overload further down encodes
        /// the path and forwards here. [In] marshals the bytes to native code only, and the library
        /// fills out_info.
        /// </summary>
        [DllImport(sdkdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "SetEMXFile")]
        private static extern EMXResult SetEMXFile([In] byte[] in_path, out EMX_INFO_1 out_info);

        /// <summary>
        /// Raw-pointer form of CreateEMXFile, in which the mechanism, profile and option blocks are
        /// passed as IntPtr values that the caller must already have marshaled itself.
        /// </summary>
        [DllImport(sdkdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "CreateEMXFile")]
        private static extern EMXResult CreateEMXFile(
            [In, MarshalAs(UnmanagedType.LPStr)] string in_series,
            uint in_sourceID,
            EMX_CREATE_TYPE in_infoType,
            IntPtr in_mechaInfo,
            IntPtr in_profile,
            int in_profile_count,
            IntPtr in_option,
            out EMX_INFO_1 out_info);

        /// <summary>
        /// Typed P75 form whose option argument stays an IntPtr, so the CreateEMXFile wrapper can
        /// pass IntPtr.Zero to mean no option block. C# overload resolution picks this one over the
        /// next declaration because IntPtr.Zero is an IntPtr, not an OptionInfoP75.
        /// </summary>
        [DllImport(sdkdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "CreateEMXFile")]
        private static extern EMXResult CreateEMXFile(
            [In, MarshalAs(UnmanagedType.LPStr)] string in_series,
            uint in_sourceID,
            EMX_CREATE_TYPE in_infoType,
            MechaParamP75 in_mechaInfo,
            [In] EMX_PROFILE_INFO_1[] in_profile,
            int in_profile_count,
            IntPtr in_option,
            out EMX_INFO_1 out_info);

        /// <summary>
        /// Public P75 form that also marshals an OptionInfoP75, for callers who need to supply
        /// options directly; the switch-based wrapper never calls it.
        /// </summary>
        [DllImport(sdkdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "CreateEMXFile")]
        public static extern EMXResult CreateEMXFile(
            [In, MarshalAs(UnmanagedType.LPStr)] string in_series,
            uint in_sourceID,
            EMX_CREATE_TYPE in_infoType,
            MechaParamP75 in_mechaInfo,
            [In] EMX_PROFILE_INFO_1[] in_profile,
            int in_profile_count,
            OptionInfoP75 in_option,
            out EMX_INFO_1 out_info);

        /// <summary>
        /// P900 variant with the option passed as IntPtr; used by the CreateEMXFile wrapper with
        /// IntPtr.Zero.
        /// </summary>
        [DllImport(sdkdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "CreateEMXFile")]
        private static extern EMXResult CreateEMXFile(
            [In, MarshalAs(UnmanagedType.LPStr)] string in_series,
            uint in_sourceID,
            EMX_CREATE_TYPE in_infoType,
            MechaParamP900 in_mechaInfo,
            [In] EMX_PROFILE_INFO_1[] in_profile,
            int in_profile_count,
            IntPtr in_option,
            out EMX_INFO_1 out_info);

        /// <summary>
        /// P85 variant with no typed option, reached from the CreateEMXFile wrapper with
        /// IntPtr.Zero as the option.
        /// </summary>
        [DllImport(sdkdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "CreateEMXFile")]
        private static extern EMXResult CreateEMXFile(
            [In, MarshalAs(UnmanagedType.LPStr)] string in_series,
            uint in_sourceID,
            EMX_CREATE_TYPE in_infoType,
            MechaParamP85 in_mechaInfo,
            [In] EMX_PROFILE_INFO_1[] in_profile,
            int in_profile_count,
            IntPtr in_option,
            out EMX_INFO_1 out_info);

        /// <summary>
        /// Public P85 form taking a typed OptionInfoP85, for callers that pass options themselves
        /// instead of going through the wrapper.
        /// </summary>
        [DllImport(sdkdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "CreateEMXFile")]
        public static extern EMXResult CreateEMXFile(
            [In, MarshalAs(UnmanagedType.LPStr)] string in_series,
            uint in_sourceID,
            EMX_CREATE_TYPE in_infoType,
            MechaParamP85 in_mechaInfo,
            [In] EMX_PROFILE_INFO_1[] in_profile,
            int in_profile_count,
            OptionInfoP85 in_option,
            out EMX_INFO_1 out_info);

        /// <summary>
        /// P110 variant of CreateEMXFile; the option slot is an IntPtr and the wrapper fills it
        /// with IntPtr.Zero.
        /// </summary>
        [DllImport(sdkdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "CreateEMXFile")]
        private static extern EMXResult CreateEMXFile(
            [In, MarshalAs(UnmanagedType.LPStr)] string in_series,
            uint in_sourceID,
            EMX_CREATE_TYPE in_infoType,
            MechaParamP110 in_mechaInfo,
            [In] EMX_PROFILE_INFO_1[] in_profile,
            int in_profile_count,
            IntPtr in_option,
            out EMX_INFO_1 out_info);

        /// <summary>
        /// P53 variant of CreateEMXFile, called by the wrapper with no option block.
        /// </summary>
        [DllImport(sdkdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "CreateEMXFile")]
        private static extern EMXResult CreateEMXFile(
            [In, MarshalAs(UnmanagedType.LPStr)] string in_series,
            uint in_sourceID,
            EMX_CREATE_TYPE in_infoType,
            MechaParamP53 in_mechaInfo,
            [In] EMX_PROFILE_INFO_1[] in_profile,
            int in_profile_count,
            IntPtr in_option,
            out EMX_INFO_1 out_info);

        /// <summary>
        /// P205 variant with an IntPtr option, chosen by the wrapper because it passes IntPtr.Zero.
        /// </summary>
        [DllImport(sdkdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "CreateEMXFile")]
        private static extern EMXResult CreateEMXFile(
            [In, MarshalAs(UnmanagedType.LPStr)] string in_series,
            uint in_sourceID,
            EMX_CREATE_TYPE in_infoType,
            MechaParamP205 in_mechaInfo,
            [In] EMX_PROFILE_INFO_1[] in_profile,
            int in_profile_count,
            IntPtr in_option,
            out EMX_INFO_1 out_info);

        /// <summary>
        /// Public P205 form with a typed OptionInfoP205, callable directly when options must be
        /// sent to the library.
        /// </summary>
        [DllImport(sdkdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "CreateEMXFile")]
        public static extern EMXResult CreateEMXFile(
            [In, MarshalAs(UnmanagedType.LPStr)] string in_series,
            uint in_sourceID,
            EMX_CREATE_TYPE in_infoType,
            MechaParamP205 in_mechaInfo,
            [In] EMX_PROFILE_INFO_1[] in_profile,
            int in_profile_count,
            OptionInfoP205 in_option,
            out EMX_INFO_1 out_info);

        /// <summary>
        /// EditEMXFile bindings mirror the CreateEMXFile ones: same argument order, one overload
        /// per mechanism type, and an IntPtr option slot that the EditEMXFile wrapper fills with
        /// IntPtr.Zero. No typed-option edit overloads are declared.
        /// </summary>
        [DllImport(sdkdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "EditEMXFile")]
        private static extern EMXResult EditEMXFile(
            [In, MarshalAs(UnmanagedType.LPStr)] string in_series,
            uint in_sourceID,
            EMX_CREATE_TYPE in_infoType,
            MechaParamP75 in_mechaInfo,
            [In] EMX_PROFILE_INFO_1[] in_profile,
            int in_profile_count,
            IntPtr in_option,
            out EMX_INFO_1 out_info);

        /// <summary>
        /// P900 variant of EditEMXFile, selected by the wrapper's MechaParamP900 case.
        /// </summary>
        [DllImport(sdkdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "EditEMXFile")]
        private static extern EMXResult EditEMXFile(
            [In, MarshalAs(UnmanagedType.LPStr)] string in_series,
            uint in_sourceID,
            EMX_CREATE_TYPE in_infoType,
            MechaParamP900 in_mechaInfo,
            [In] EMX_PROFILE_INFO_1[] in_profile,
            int in_profile_count,
            IntPtr in_option,
            out EMX_INFO_1 out_info);

        /// <summary>
        /// P85 variant of EditEMXFile, selected by the wrapper's MechaParamP85 case.
        /// </summary>
        [DllImport(sdkdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "EditEMXFile")]
        private static extern EMXResult EditEMXFile(
            [In, MarshalAs(UnmanagedType.LPStr)] string in_series,
            uint in_sourceID,
            EMX_CREATE_TYPE in_infoType,
            MechaParamP85 in_mechaInfo,
            [In] EMX_PROFILE_INFO_1[] in_profile,
            int in_profile_count,
            IntPtr in_option,
            out EMX_INFO_1 out_info);

        /// <summary>
        /// P110 variant of EditEMXFile, selected by the wrapper's MechaParamP110 case.
        /// </summary>
        [DllImport(sdkdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "EditEMXFile")]
        private static extern EMXResult EditEMXFile(
            [In, MarshalAs(UnmanagedType.LPStr)] string in_series,
            uint in_sourceID,
            EMX_CREATE_TYPE in_infoType,
            MechaParamP110 in_mechaInfo,
            [In] EMX_PROFILE_INFO_1[] in_profile,
            int in_profile_count,
            IntPtr in_option,
            out EMX_INFO_1 out_info);

        /// <summary>
        /// P53 variant of EditEMXFile, selected by the wrapper's MechaParamP53 case.
        /// </summary>
        [DllImport(sdkdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "EditEMXFile")]
        private static extern EMXResult EditEMXFile(
            [In, MarshalAs(UnmanagedType.LPStr)] string in_series,
            uint in_sourceID,
            EMX_CREATE_TYPE in_infoType,
            MechaParamP53 in_mechaInfo,
            [In] EMX_PROFILE_INFO_1[] in_profile,
            int in_profile_count,
            IntPtr in_option,
            out EMX_INFO_1 out_info);

        /// <summary>
        /// P205 variant of EditEMXFile, selected by the wrapper's MechaParamP205 case.
        /// </summary>
        [DllImport(sdkdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "EditEMXFile")]
        private static extern EMXResult EditEMXFile(
            [In, MarshalAs(UnmanagedType.LPStr)] string in_series,
            uint in_sourceID,
            EMX_CREATE_TYPE in_infoType,
            MechaParamP205 in_mechaInfo,
            [In] EMX_PROFILE_INFO_1[] in_profile,
            int in_profile_count,
            IntPtr in_option,
            out EMX_INFO_1 out_info);

        /// <summary>
        /// Size-query form of GetEMXInfo: the wrappers pass IntPtr.Zero as out_info with io_count 0
        /// and read the required element count back from io_count.
        /// </summary>
        [DllImport(sdkdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "GetEMXInfo")]
        private static extern EMXResult GetEMXInfo(
            [In, MarshalAs(UnmanagedType.LPStr)] string in_series,
            uint in_emxID,
            EMX_INFO_TYPE in_infoType,
            IntPtr out_info,
            ref int io_count);

        /// <summary>
        /// Array form used on the second call of the two-call protocol; [In, Out] copies the
        /// elements the library writes back into the managed array.
        /// </summary>
        [DllImport(sdkdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "GetEMXInfo")]
        private static extern EMXResult GetEMXInfo(
            [In, MarshalAs(UnmanagedType.LPStr)] string in_series,
            uint in_emxID,
            EMX_INFO_TYPE in_infoType,
            [In, Out] EMX_INFO_1[] out_info,
            ref int io_count);

        /// <summary>
        /// Profile-array form of GetEMXInfo, used with EMX_INFO_TYPE.EMXProfileInfo1 after the size
        /// query.
        /// </summary>
        [DllImport(sdkdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "GetEMXInfo")]
        private static extern EMXResult GetEMXInfo(
            [In, MarshalAs(UnmanagedType.LPStr)] string in_series,
            uint in_emxID,
            EMX_INFO_TYPE in_infoType,
            [In, Out] EMX_PROFILE_INFO_1[] out_info,
            ref int io_count);

        /// <summary>
        /// Object forms of GetEMXInfo take a reference-type parameter marshaled as a pointer to its
        /// layout; [In, Out] copies the native writes back into the same managed instance, which is
        /// how the out parameters of the wrappers get filled.
        /// </summary>
        [DllImport(sdkdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "GetEMXInfo")]
        private static extern EMXResult GetEMXInfo(
            [In, MarshalAs(UnmanagedType.LPStr)] string in_series,
            uint in_emxID,
            EMX_INFO_TYPE in_infoType,
            [In, Out] MechaParamP75 out_info,
            ref int io_count);

        /// <summary>
        /// P900 mechanism block filled in place, paired with EMX_INFO_TYPE.EMXMechaParamP900.
        /// </summary>
        [DllImport(sdkdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "GetEMXInfo")]
        private static extern EMXResult GetEMXInfo(
            [In, MarshalAs(UnmanagedType.LPStr)] string in_series,
            uint in_emxID,
            EMX_INFO_TYPE in_infoType,
            [In, Out] MechaParamP900 out_info,
            ref int io_count);

        /// <summary>
        /// P85 mechanism block filled in place, paired with EMX_INFO_TYPE.EMXMechaParamP85.
        /// </summary>
        [DllImport(sdkdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "GetEMXInfo")]
        private static extern EMXResult GetEMXInfo(
            [In, MarshalAs(UnmanagedType.LPStr)] string in_series,
            uint in_emxID,
            EMX_INFO_TYPE in_infoType,
            [In, Out] MechaParamP85 out_info,
            ref int io_count);

        /// <summary>
        /// P110 mechanism block filled in place, paired with EMX_INFO_TYPE.EMXMechaParamP110.
        /// </summary>
        [DllImport(sdkdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "GetEMXInfo")]
        private static extern EMXResult GetEMXInfo(
            [In, MarshalAs(UnmanagedType.LPStr)] string in_series,
            uint in_emxID,
            EMX_INFO_TYPE in_infoType,
            [In, Out] MechaParamP110 out_info,
            ref int io_count);

        /// <summary>
        /// P53 mechanism block filled in place, paired with EMX_INFO_TYPE.EMXMechaParamP53.
        /// </summary>
        [DllImport(sdkdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "GetEMXInfo")]
        private static extern EMXResult GetEMXInfo(
            [In, MarshalAs(UnmanagedType.LPStr)] string in_series,
            uint in_emxID,
            EMX_INFO_TYPE in_infoType,
            [In, Out] MechaParamP53 out_info,
            ref int io_count);

        /// <summary>
        /// P205 mechanism block filled in place, paired with EMX_INFO_TYPE.EMXMechaParamP205.
        /// </summary>
        [DllImport(sdkdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "GetEMXInfo")]
        private static extern EMXResult GetEMXInfo(
            [In, MarshalAs(UnmanagedType.LPStr)] string in_series,
            uint in_emxID,
            EMX_INFO_TYPE in_infoType,
            [In, Out] MechaParamP205 out_info,
            ref int io_count);

        /// <summary>
        /// Option blocks are read the same way as mechanism blocks. Only P75, P85 and P205 have
        /// option readers here.
        /// </summary>
        [DllImport(sdkdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "GetEMXInfo")]
        private static extern EMXResult GetEMXInfo(
            [In, MarshalAs(UnmanagedType.LPStr)] string in_series,
            uint in_emxID,
            EMX_INFO_TYPE in_infoType,
            [In, Out] OptionInfoP75 out_info,
            ref int io_count);

        /// <summary>
        /// OptionInfoP85 reader, paired with EMX_INFO_TYPE.EMXOptionInfoP85.
        /// </summary>
        [DllImport(sdkdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "GetEMXInfo")]
        private static extern EMXResult GetEMXInfo(
            [In, MarshalAs(UnmanagedType.LPStr)] string in_series,
            uint in_emxID,
            EMX_INFO_TYPE in_infoType,
            [In, Out] OptionInfoP85 out_info,
            ref int io_count);

        /// <summary>
        /// OptionInfoP205 reader, paired with EMX_INFO_TYPE.EMXOptionInfoP205.
        /// </summary>
        [DllImport(sdkdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "GetEMXInfo")]
        private static extern EMXResult GetEMXInfo(
            [In, MarshalAs(UnmanagedType.LPStr)] string in_series,
            uint in_emxID,
            EMX_INFO_TYPE in_infoType,
            [In, Out] OptionInfoP205 out_info,
            ref int io_count);

        /// <summary>
        /// Text is exchanged as raw bytes with io_length as the byte count, so the wrapper controls
        /// decoding instead of relying on CharSet.Ansi string marshaling.
        /// </summary>
        [DllImport(sdkdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "GetEMXText")]
        private static extern EMXResult GetEMXText(
            [In, MarshalAs(UnmanagedType.LPStr)] string in_series,
            uint in_emxID,
            EMX_TEXT_TYPE in_infoType,
            [In, Out] byte[] out_text,
            ref int io_length);

        /// <summary>
        /// Returns the EMX_TYPE directly rather than an EMXResult, so a failure cannot be told
        /// apart from a type value at this level.
        /// </summary>
        [DllImport(sdkdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "GetEMXType")]
        public static extern EMX_TYPE GetEMXType(
            [In, MarshalAs(UnmanagedType.LPStr)] string in_series,
            uint in_emxID);

        /// <summary>
        /// Public byte-array form; the object is marshaled [In, Out], so the caller's CPBCommon
        /// instance receives what the library writes.
        /// </summary>
        [DllImport(sdkdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "GetCPBCommon")]
        public static extern EMXResult GetCPBCommon([In] byte[] in_path, [In, Out] CPBCommon out_info);

        /// <summary>
        /// Removes the entry identified by in_emxID; the first argument is named in_app here, but
        /// it is marshaled as an ANSI string like in_series elsewhere.
        /// </summary>
        [DllImport(sdkdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "RemoveEMX")]
        public static extern EMXResult RemoveEMX(
            [In, MarshalAs(UnmanagedType.LPStr)] string in_app,
            uint in_emxID);

        /// <summary>
        /// The bool isForce parameter carries no MarshalAs, so it is marshaled with the default
        /// four-byte Win32 BOOL layout.
        /// </summary>
        [DllImport(sdkdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "SetEMYv2File")]
        public static extern EMXResult SetEMYv2File([In] byte[] in_path, out EMX_INFO_1 out_info, bool isForce);

        /// <summary>
        /// The return value is marshaled as a one-byte bool (U1); without that attribute the
        /// marshaler would read a four-byte BOOL.
        /// </summary>
        [DllImport(sdkdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "ChkOrgType")]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool ChkOrgType([In] byte[] in_path);

        /// <summary>
        /// Returns a bare uint with no status code; the string wrapper below only encodes the path
        /// before forwarding.
        /// </summary>
        [DllImport(sdkdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "GetBaseID")]
        public static extern uint GetBaseID([In] byte[] in_path);

        /// <summary>
        /// One-byte bool return, like ChkOrgType; called through the string wrapper that encodes
        /// the path.
        /// </summary>
        [DllImport(sdkdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "ChkDistributableICC")]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool ChkDistributableICC([In] byte[] in_path);

        /// <summary>
        /// One-byte bool return taking an encoded path, exposed as a string overload further down.
        /// </summary>
        [DllImport(sdkdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "ChkDuplicateMedia")]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool ChkDuplicateMedia([In] byte[] in_path);

        /// <summary>
        /// Byte-buffer form used twice by GetWorkingPath: first with a null buffer to learn
        /// io_length, then with a buffer of that size.
        /// </summary>
        [DllImport(sdkdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "GetMMSWorkingPath")]
        private static extern EMXResult GetMMSWorkingPath([In, Out] byte[] out_text, ref int io_length);

        /// <summary>
        /// Takes the encoded model name as input and writes the series name into out_text,
        /// following the same two-call length protocol as GetEMXText.
        /// </summary>
        [DllImport(sdkdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "GetEMXSeriesName")]
        private static extern EMXResult GetEMXSeriesName(
            [In] byte[] in_text,
            [In, Out] byte[] out_text,
            ref int io_length);

        /// <summary>
        /// ExportEMXFile bindings take a typed option block for every mechanism type, including
        /// P900, P110 and P53, and pass the destination as an ANSI string in out_path instead of
        /// returning an EMX_INFO_1.
        /// </summary>
        [DllImport(sdkdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "ExportEMXFile")]
        private static extern EMXResult ExportEMXFile(
            [In, MarshalAs(UnmanagedType.LPStr)] string in_series,
            uint in_sourceID,
            EMX_CREATE_TYPE in_infoType,
            MechaParamP75 in_mechaInfo,
            [In] EMX_PROFILE_INFO_1[] in_profile,
            int in_profile_count,
            OptionInfoP75 in_option,
            [In, MarshalAs(UnmanagedType.LPStr)] string out_path);

        /// <summary>
        /// P900 export variant, reached from the ExportEMXFile wrapper with a new OptionInfoP900.
        /// </summary>
        [DllImport(sdkdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "ExportEMXFile")]
        private static extern EMXResult ExportEMXFile(
            [In, MarshalAs(UnmanagedType.LPStr)] string in_series,
            uint in_sourceID,
            EMX_CREATE_TYPE in_infoType,
            MechaParamP900 in_mechaInfo,
            [In] EMX_PROFILE_INFO_1[] in_profile,
            int in_profile_count,
            OptionInfoP900 in_option,
            [In, MarshalAs(UnmanagedType.LPStr)] string out_path);

        /// <summary>
        /// P85 export variant, reached from the ExportEMXFile wrapper with a new OptionInfoP85.
        /// </summary>
        [DllImport(sdkdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "ExportEMXFile")]
        private static extern EMXResult ExportEMXFile(
            [In, MarshalAs(UnmanagedType.LPStr)] string in_series,
            uint in_sourceID,
            EMX_CREATE_TYPE in_infoType,
            MechaParamP85 in_mechaInfo,
            [In] EMX_PROFILE_INFO_1[] in_profile,
            int in_profile_count,
            OptionInfoP85 in_option,
            [In, MarshalAs(UnmanagedType.LPStr)] string out_path);

        /// <summary>
        /// P110 export variant, reached from the ExportEMXFile wrapper with a new OptionInfoP110.
        /// </summary>
        [DllImport(sdkdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "ExportEMXFile")]
        private static extern EMXResult ExportEMXFile(
            [In, MarshalAs(UnmanagedType.LPStr)] string in_series,
            uint in_sourceID,
            EMX_CREATE_TYPE in_infoType,
            MechaParamP110 in_mechaInfo,
            [In] EMX_PROFILE_INFO_1[] in_profile,
            int in_profile_count,
            OptionInfoP110 in_option,
            [In, MarshalAs(UnmanagedType.LPStr)] string out_path);

        /// <summary>
        /// P53 export variant, reached from the ExportEMXFile wrapper with a new OptionInfoP53.
        /// </summary>
        [DllImport(sdkdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "ExportEMXFile")]
        private static extern EMXResult ExportEMXFile(
            [In, MarshalAs(UnmanagedType.LPStr)] string in_series,
            uint in_sourceID,
            EMX_CREATE_TYPE in_infoType,
            MechaParamP53 in_mechaInfo,
            [In] EMX_PROFILE_INFO_1[] in_profile,
            int in_profile_count,
            OptionInfoP53 in_option,
            [In, MarshalAs(UnmanagedType.LPStr)] string out_path);

        /// <summary>
        /// P205 export variant, reached from the ExportEMXFile wrapper with a new OptionInfoP205.
        /// </summary>
        [DllImport(sdkdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "ExportEMXFile")]
        private static extern EMXResult ExportEMXFile(
            [In, MarshalAs(UnmanagedType.LPStr)] string in_series,
            uint in_sourceID,
            EMX_CREATE_TYPE in_infoType,
            MechaParamP205 in_mechaInfo,
            [In] EMX_PROFILE_INFO_1[] in_profile,
            int in_profile_count,
            OptionInfoP205 in_option,
            [In, MarshalAs(UnmanagedType.LPStr)] string out_path);

        /// <summary>
        /// Public entry for registering a file by path; the string is converted to bytes before the
        /// private extern of the same name is called.
        /// </summary>
        public static EMXResult SetEMXFile(string in_path, out EMX_INFO_1 out_info)
        {
            // Overload resolution picks the byte[] extern because Encode yields a byte array, so
            // this does not recurse into itself.
            return SetEMXFile(Encoding.UTF8.Encode(in_path), out out_info);
        }

        /// <summary>
        /// Single entry point for creation across all mechanism types: the caller passes the base
        /// CPBCommon, and the runtime type decides both the EMX_CREATE_TYPE and the marshaled
        /// layout.
        /// </summary>
        public static EMXResult CreateEMXFile(
            string in_series,
            uint in_sourceID,
            CPBCommon in_mechaInfo,
            EMX_PROFILE_INFO_1[] in_profile,
            out EMX_INFO_1 out_info)
        {
            // Type patterns never match null, so a null in_mechaInfo falls through to default and
            // throws NotSupportedException. Cases are tested top to bottom, so if one listed type
            // derived from another listed earlier, the earlier case would take it.
            switch (in_mechaInfo)
            {
                // Example: a MechaParamP75 instance binds mechaInfo and calls the P75 extern with
                // EMX_CREATE_TYPE.P75. in_profile.Length is read before the call, so a null
                // profile array throws NullReferenceException here instead of reaching native
                // code.
                case MechaParamP75 mechaInfo:
                    // IntPtr.Zero selects the overload with the untyped option slot and sends a
                    // null option pointer.
                    return CreateEMXFile(in_series, in_sourceID, EMX_CREATE_TYPE.P75,
                        mechaInfo, in_profile, in_profile.Length, IntPtr.Zero, out out_info);
                case MechaParamP900 mechaInfo:
                    return CreateEMXFile(in_series, in_sourceID, EMX_CREATE_TYPE.P900,
                        mechaInfo, in_profile, in_profile.Length, IntPtr.Zero, out out_info);
                case MechaParamP85 mechaInfo:
                    return CreateEMXFile(in_series, in_sourceID, EMX_CREATE_TYPE.P85,
                        mechaInfo, in_profile, in_profile.Length, IntPtr.Zero, out out_info);
                case MechaParamP110 mechaInfo:
                    return CreateEMXFile(in_series, in_sourceID, EMX_CREATE_TYPE.P110,
                        mechaInfo, in_profile, in_profile.Length, IntPtr.Zero, out out_info);
                case MechaParamP53 mechaInfo:
                    return CreateEMXFile(in_series, in_sourceID, EMX_CREATE_TYPE.P53,
                        mechaInfo, in_profile, in_profile.Length, IntPtr.Zero, out out_info);
                case MechaParamP205 mechaInfo:
                    return CreateEMXFile(in_series, in_sourceID, EMX_CREATE_TYPE.P205,
                        mechaInfo, in_profile, in_profile.Length, IntPtr.Zero, out out_info);
                // Any CPBCommon subtype without a case, and null, ends here without touching the
                // native library.
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Same dispatch as CreateEMXFile, but routed to the EditEMXFile entry point; the argument
        /// list and the null and unknown-type behaviour are identical.
        /// </summary>
        public static EMXResult EditEMXFile(
            string in_series,
            uint in_sourceID,
            CPBCommon in_mechaInfo,
            EMX_PROFILE_INFO_1[] in_profile,
            out EMX_INFO_1 out_info)
        {
            // Null or an unlisted subtype reaches the default case and throws
            // NotSupportedException.
            switch (in_mechaInfo)
            {
                // in_profile.Length supplies the profile count, so the array length must be the
                // number of entries the library should read.
                case MechaParamP75 mechaInfo:
                    return EditEMXFile(in_series, in_sourceID, EMX_CREATE_TYPE.P75,
                        mechaInfo, in_profile, in_profile.Length, IntPtr.Zero, out out_info);
                case MechaParamP900 mechaInfo:
                    return EditEMXFile(in_series, in_sourceID, EMX_CREATE_TYPE.P900,
                        mechaInfo, in_profile, in_profile.Length, IntPtr.Zero, out out_info);
                case MechaParamP85 mechaInfo:
                    return EditEMXFile(in_series, in_sourceID, EMX_CREATE_TYPE.P85,
                        mechaInfo, in_profile, in_profile.Length, IntPtr.Zero, out out_info);
                case MechaParamP110 mechaInfo:
                    return EditEMXFile(in_series, in_sourceID, EMX_CREATE_TYPE.P110,
                        mechaInfo, in_profile, in_profile.Length, IntPtr.Zero, out out_info);
                case MechaParamP53 mechaInfo:
                    return EditEMXFile(in_series, in_sourceID, EMX_CREATE_TYPE.P53,
                        mechaInfo, in_profile, in_profile.Length, IntPtr.Zero, out out_info);
                case MechaParamP205 mechaInfo:
                    return EditEMXFile(in_series, in_sourceID, EMX_CREATE_TYPE.P205,
                        mechaInfo, in_profile, in_profile.Length, IntPtr.Zero, out out_info);
                // Reached for null or an unhandled mechanism type; no native call is made.
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Returns all entries for a series: emxID 0 together with EMX_INFO_TYPE.EMXInfo1All asks
        /// for the whole list rather than a single entry.
        /// </summary>
        public static EMXResult GetEMXInfo(
            string in_series,
            out EMX_INFO_1[] out_emxInfo)
        {
            // IntPtr.Zero plus a zero count is the size-query form of the first call; the library
            // reports the element count through length.
            IntPtr buffer = IntPtr.Zero;
            int length = 0;
            EMXResult result = EMXResult.OK;

            // Assigned before any call so that on an early failure the caller gets null rather
            // than a stale array.
            out_emxInfo = null;

            // Passing an IntPtr binds to the pointer overload, not the array one, which is what
            // makes this the size query.
            result = GetEMXInfo(in_series, 0, EMX_INFO_TYPE.EMXInfo1All, buffer, ref length);
            // If the size query fails, that status is returned and out_emxInfo stays null.
            if (result != EMXResult.OK) return result;

            // Example: if the first call sets length to 3, a three-element array is allocated and
            // passed with length 3. A count of 0 yields an empty array.
            out_emxInfo = new EMX_INFO_1[length];
            // The array overload is [In, Out], so the filled elements are copied back into
            // out_emxInfo. If this second call fails, the allocated array is still returned
            // alongside the error status.
            result = GetEMXInfo(in_series, 0, EMX_INFO_TYPE.EMXInfo1All, out_emxInfo, ref length);
            return result;
        }

        /// <summary>
        /// Same two-call flow as the series-wide overload, but for the single entry in_emxID with
        /// EMX_INFO_TYPE.EMXInfo1.
        /// </summary>
        public static EMXResult GetEMXInfo(
            string in_series,
            uint in_emxID,
            out EMX_INFO_1[] out_emxInfo)
        {
            IntPtr buffer = IntPtr.Zero;
            int length = 0;
            EMXResult result = EMXResult.OK;

            out_emxInfo = null;

            // First call only sizes the result; nothing is written through the null pointer.
            result = GetEMXInfo(in_series, in_emxID, EMX_INFO_TYPE.EMXInfo1, buffer, ref length);
            if (result != EMXResult.OK) return result;

            // Allocated to whatever count the library reported, then filled by the array overload
            // in the next call.
            out_emxInfo = new EMX_INFO_1[length];
            result = GetEMXInfo(in_series, in_emxID, EMX_INFO_TYPE.EMXInfo1, out_emxInfo, ref length);
            return result;
        }

        /// <summary>
        /// Reads the profile list of one entry with the same size-then-fill pattern, using the
        /// EMX_PROFILE_INFO_1 array overload.
        /// </summary>
        public static EMXResult GetEMXInfo(
            string in_series,
            uint in_emxID,
            out EMX_PROFILE_INFO_1[] out_profileInfo)
        {
            IntPtr buffer = IntPtr.Zero;
            int length = 0;
            EMXResult result = EMXResult.OK;

            out_profileInfo = null;

            // Size query for the profile list; a non-OK result leaves out_profileInfo null.
            result = GetEMXInfo(in_series, in_emxID, EMX_INFO_TYPE.EMXProfileInfo1, buffer, ref length);
            if (result != EMXResult.OK) return result;

            // Example: a reported length of 2 gives a two-element array, and the second call fills
            // both elements through [In, Out] marshaling.
            out_profileInfo = new EMX_PROFILE_INFO_1[length];
            result = GetEMXInfo(in_series, in_emxID, EMX_INFO_TYPE.EMXProfileInfo1, out_profileInfo, ref length);
            return result;
        }

        /// <summary>
        /// Fixed-size reads need no size query: a fresh object is allocated and passed once, and
        /// the library fills it in place.
        /// </summary>
        public static EMXResult GetEMXInfo(
            string in_series,
            uint in_emxID,
            out MechaParamP75 out_mechaParam)
        {
            // length is passed as 0 and its returned value is discarded; only the filled object
            // and the status reach the caller.
            int length = 0;
            // The instance must exist before the call because the extern marshals it as a pointer;
            // out_mechaParam is non-null even when the call fails.
            out_mechaParam = new MechaParamP75();
            return GetEMXInfo(in_series, in_emxID, EMX_INFO_TYPE.EMXMechaParamP75,
                out_mechaParam, ref length);
        }

        /// <summary>
        /// P900 reader following the same single-call, fill-in-place pattern.
        /// </summary>
        public static EMXResult GetEMXInfo(
            string in_series,
            uint in_emxID,
            out MechaParamP900 out_mechaParam)
        {
            // length is discarded after the call; only the status and the filled object are
            // returned.
            int length = 0;
            out_mechaParam = new MechaParamP900();
            return GetEMXInfo(in_series, in_emxID, EMX_INFO_TYPE.EMXMechaParamP900,
                out_mechaParam, ref length);
        }

        /// <summary>
        /// P85 reader following the same single-call, fill-in-place pattern.
        /// </summary>
        public static EMXResult GetEMXInfo(
            string in_series,
            uint in_emxID,
            out MechaParamP85 out_mechaParam)
        {
            // The object is allocated first, so it is returned non-null whatever the result.
            int length = 0;
            out_mechaParam = new MechaParamP85();
            return GetEMXInfo(in_series, in_emxID, EMX_INFO_TYPE.EMXMechaParamP85,
                out_mechaParam, ref length);
        }

        /// <summary>
        /// P110 reader using EMX_INFO_TYPE.EMXMechaParamP110 with a pre-allocated object.
        /// </summary>
        public static EMXResult GetEMXInfo(
            string in_series,
            uint in_emxID,
            out MechaParamP110 out_mechaParam)
        {
            // On failure the caller still receives a default-constructed MechaParamP110.
            int length = 0;
            out_mechaParam = new MechaParamP110();
            return GetEMXInfo(in_series, in_emxID, EMX_INFO_TYPE.EMXMechaParamP110,
                out_mechaParam, ref length);
        }

        /// <summary>
        /// P53 reader using EMX_INFO_TYPE.EMXMechaParamP53 with a pre-allocated object.
        /// </summary>
        public static EMXResult GetEMXInfo(
            string in_series,
            uint in_emxID,
            out MechaParamP53 out_mechaParam)
        {
            // The returned length is ignored, as in the other fixed-size readers.
            int length = 0;
            out_mechaParam = new MechaParamP53();
            return GetEMXInfo(in_series, in_emxID, EMX_INFO_TYPE.EMXMechaParamP53,
                out_mechaParam, ref length);
        }

        /// <summary>
        /// P205 reader using EMX_INFO_TYPE.EMXMechaParamP205 with a pre-allocated object.
        /// </summary>
        public static EMXResult GetEMXInfo(
            string in_series,
            uint in_emxID,
            out MechaParamP205 out_mechaParam)
        {
            // The MechaParamP205 is created here so that native code has a target to write into.
            int length = 0;
            out_mechaParam = new MechaParamP205();
            return GetEMXInfo(in_series, in_emxID, EMX_INFO_TYPE.EMXMechaParamP205,
                out_mechaParam, ref length);
        }

        /// <summary>
        /// Option readers follow the mechanism pattern; the EMX_INFO_TYPE value must match the
        /// object type passed, since the library receives only a pointer.
        /// </summary>
        public static EMXResult GetEMXInfo(
            string in_series,
            uint in_emxID,
            out OptionInfoP75 out_option)
        {
            // Starts at 0, and whatever the library writes back is not used.
            int length = 0;
            out_option = new OptionInfoP75();
            return GetEMXInfo(in_series, in_emxID, EMX_INFO_TYPE.EMXOptionInfoP75,
                out_option, ref length);
        }

        /// <summary>
        /// OptionInfoP85 counterpart, using EMX_INFO_TYPE.EMXOptionInfoP85.
        /// </summary>
        public static EMXResult GetEMXInfo(
            string in_series,
            uint in_emxID,
            out OptionInfoP85 out_option)
        {
            // The freshly constructed instance is returned even on a non-OK result.
            int length = 0;
            out_option = new OptionInfoP85();
            return GetEMXInfo(in_series, in_emxID, EMX_INFO_TYPE.EMXOptionInfoP85,
                out_option, ref length);
        }

        /// <summary>
        /// OptionInfoP205 counterpart, using EMX_INFO_TYPE.EMXOptionInfoP205.
        /// </summary>
        public static EMXResult GetEMXInfo(
            string in_series,
            uint in_emxID,
            out OptionInfoP205 out_option)
        {
            // Same in-place fill as the other option readers.
            int length = 0;
            out_option = new OptionInfoP205();
            return GetEMXInfo(in_series, in_emxID, EMX_INFO_TYPE.EMXOptionInfoP205,
                out_option, ref length);
        }

        /// <summary>
        /// Returns one text field of an entry, selected by in_infoType, using a byte-count query
        /// followed by a filled byte buffer.
        /// </summary>
        public static EMXResult GetEMXText(
            string in_series,
            uint in_emxID,
            EMX_TEXT_TYPE in_infoType,
            out string out_text)
        {
            int length = 0;
            out_text = null;
            EMXResult result = EMXResult.OK;

            // A null buffer with length 0 asks only for the required byte count.
            result = GetEMXText(in_series, in_emxID, in_infoType, null, ref length);
            // A failed size query returns with out_text still null.
            if (result != EMXResult.OK) return result;

            // Sized exactly to the reported length, so whatever bytes the library counts,
            // including any trailing ones, end up in the decoded string.
            byte[] temp = new byte[length];
            result = GetEMXText(in_series, in_emxID, in_infoType, temp, ref length);
            // Decoding runs even when the second call failed, so out_text may be set alongside a
            // non-OK result.
            out_text = Encoding.UTF8.Decode(temp);
            return result;
        }

        /// <summary>
        /// Allocates the CPBCommon first because the extern fills a caller-provided instance
        /// through [In, Out] marshaling.
        /// </summary>
        public static EMXResult GetCPBCommon(string in_path, out CPBCommon out_info)
        {
            out_info = new CPBCommon();
            // Uses the same Encode step as the other path wrappers before the byte-array extern is
            // called.
            return GetCPBCommon(Encoding.UTF8.Encode(in_path), out_info);
        }

        /// <summary>
        /// String wrapper that encodes the path and forwards isForce unchanged.
        /// </summary>
        public static EMXResult SetEMYv2File(string in_path, out EMX_INFO_1 out_info, bool isForce)
        {
            return SetEMYv2File(Encoding.UTF8.Encode(in_path), out out_info, isForce);
        }

        /// <summary>
        /// Encodes the path and returns the native one-byte bool as a managed bool.
        /// </summary>
        public static bool ChkOrgType(string in_path)
        {
            return ChkOrgType(Encoding.UTF8.Encode(in_path));
        }

        /// <summary>
        /// Encodes the path and returns the library's uint directly, with no status code.
        /// </summary>
        public static uint GetBaseID(string in_path)
        {
            return GetBaseID(Encoding.UTF8.Encode(in_path));
        }

        /// <summary>
        /// Encodes the path and forwards it to the byte-array extern.
        /// </summary>
        public static bool ChkDistributableICC(string in_path)
        {
            return ChkDistributableICC(Encoding.UTF8.Encode(in_path));
        }

        /// <summary>
        /// Encodes the path and returns the library's answer unchanged.
        /// </summary>
        public static bool ChkDuplicateMedia(string in_path)
        {
            return ChkDuplicateMedia(Encoding.UTF8.Encode(in_path));
        }

        /// <summary>
        /// Retrieves the library's working path with the size-then-fill protocol and decodes the
        /// bytes into a string.
        /// </summary>
        public static EMXResult GetWorkingPath(out string out_path)
        {
            int length = 0;
            out_path = null;
            EMXResult result = EMXResult.OK;

            // Size query: with a null buffer, only length is set.
            result = GetMMSWorkingPath(null, ref length);
            // On failure, out_path stays null and the status is returned as is.
            if (result != EMXResult.OK) return result;

            // Example: a reported length of 40 gives a 40-byte buffer, which the next call fills.
            byte[] temp = new byte[length];
            result = GetMMSWorkingPath(temp, ref length);
            // Decoded even if the second call failed, so out_path can be non-null together with an
            // error status.
            out_path = Encoding.UTF8.Decode(temp);
            return result;
        }

        /// <summary>
        /// Maps a model name to a series name; the encoded name is reused for both calls so each
        /// call sees the same input bytes.
        /// </summary>
        public static EMXResult GetEMXSeriesName(string in_modelName, out string seriesName)
        {
            byte[] nameBytes = Encoding.UTF8.Encode(in_modelName);
            int length = 0;
            seriesName = null;
            EMXResult result = EMXResult.OK;

            // First pass passes a null output buffer to learn the series name length in bytes.
            result = GetEMXSeriesName(nameBytes, null, ref length);
            // On failure, seriesName remains null.
            if (result != EMXResult.OK) return result;

            // Buffer sized from the first call and filled by the second.
            byte[] temp = new byte[length];
            result = GetEMXSeriesName(nameBytes, temp, ref length);
            // Decoding runs regardless of the second call's status.
            seriesName = Encoding.UTF8.Decode(temp);
            return result;
        }

        /// <summary>
        /// Writes an entry to out_path instead of registering it; unlike create and edit, every
        /// case builds an option block that carries only the vendor name.
        /// </summary>
        public static EMXResult ExportEMXFile(
            string in_series,
            uint in_sourceID,
            CPBCommon in_mechaInfo,
            EMX_PROFILE_INFO_1[] in_profile,
            string in_vendor,
            string out_path)
        {
            // Null or an unlisted CPBCommon subtype falls through to default and throws
            // NotSupportedException before any native call.
            switch (in_mechaInfo)
            {
                // A new OptionInfoP75 is created per call with only VendorName set; other option
                // fields keep their constructor defaults.
                case MechaParamP75 mechaInfo:
                    // in_profile.Length is read before the call, so a null profile array throws
                    // NullReferenceException here.
                    return ExportEMXFile(in_series, in_sourceID, EMX_CREATE_TYPE.P75, mechaInfo,
                        in_profile, in_profile.Length, new OptionInfoP75() { VendorName = in_vendor }, out_path);
                // The P900 case is paired with OptionInfoP900, because each export extern requires
                // the option type that matches its mechanism type.
                case MechaParamP900 mechaInfo:
                    return ExportEMXFile(in_series, in_sourceID, EMX_CREATE_TYPE.P900, mechaInfo,
                        in_profile, in_profile.Length, new OptionInfoP900() { VendorName = in_vendor }, out_path);
                // P85 pairs with OptionInfoP85 in the same way.
                case MechaParamP85 mechaInfo:
                    return ExportEMXFile(in_series, in_sourceID, EMX_CREATE_TYPE.P85, mechaInfo,
                        in_profile, in_profile.Length, new OptionInfoP85() { VendorName = in_vendor }, out_path);
                // P110 pairs with OptionInfoP110.
                case MechaParamP110 mechaInfo:
                    return ExportEMXFile(in_series, in_sourceID, EMX_CREATE_TYPE.P110, mechaInfo,
                        in_profile, in_profile.Length, new OptionInfoP110() { VendorName = in_vendor }, out_path);
                // P53 pairs with OptionInfoP53.
                case MechaParamP53 mechaInfo:
                    return ExportEMXFile(in_series, in_sourceID, EMX_CREATE_TYPE.P53, mechaInfo,
                        in_profile, in_profile.Length, new OptionInfoP53() { VendorName = in_vendor }, out_path);
                // P205 pairs with OptionInfoP205.
                case MechaParamP205 mechaInfo:
                    return ExportEMXFile(in_series, in_sourceID, EMX_CREATE_TYPE.P205, mechaInfo,
                        in_profile, in_profile.Length, new OptionInfoP205() { VendorName = in_vendor }, out_path);
                // No export is attempted for mechanism types without a case.
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
