/*
 * Native layout for one device-list entry with 1-byte packing: a 1040-byte name array, a 64-byte
 * series array and an online flag marshaled as one byte. EP_DeviceInfoType defines the single
 * value 1.
 */
using System;
using System.Runtime.InteropServices;

namespace MediaAssistant.Printers.SDK
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public struct DEVICE_INFO_1
    {
        /// <summary> 機種名
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1040)]
        public Byte[] name;

        /// <summary> 機種シリーズ名
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32 * 2)]
        public Byte[] series;

        /// <summary> プリンターがオンラインかどうか
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public bool is_online;
    }

    public enum EP_DeviceInfoType
    {
        EP_DeviceInfoType_1 = 1,
    }
}
