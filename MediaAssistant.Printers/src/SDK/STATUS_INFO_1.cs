/*
 * Mirrors a driver status record whose arrays and strings are marshaled as fixed-size buffers
 * stored inline.
 */
using System.Runtime.InteropServices;

namespace MediaAssistant.Printers.SDK
{
    public struct STATUS_INFO_1
    {
        public int status_code;

        /// <summary>
        /// Marshaling to native code needs exactly 32 entries here, and each string below keeps at
        /// most its size minus one characters.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public int[] error;

        public int error_count;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public int[] warning;

        public int warning_count;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string series;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string serial;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 48)]
        public string firm_version;

        public int region;
    }
}
