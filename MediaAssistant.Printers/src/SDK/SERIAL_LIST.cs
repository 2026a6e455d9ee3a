/*
 * Native layout with 1-byte packing for one entry's name, series and serial, marshaled as raw byte
 * arrays of 1040, 64 and 32 bytes.
 */
using System.Runtime.InteropServices;

namespace MediaAssistant.Printers.SDK
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public struct SERIAL_LIST
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1040)]
        public byte[] name;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32 * 2)]
        public byte[] series;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16 * 2)]
        public byte[] serial;
    }
}
