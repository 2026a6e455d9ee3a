using System.Runtime.InteropServices;

namespace MediaAssistant.Printers.SDK
{
    /// <summary>
    /// Header shared by every model's media parameters. The native side reads cbSize and MediaID
    /// at fixed offsets, so the fields keep this order and these sizes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public class CPBCommon
    {
        public uint cbSize;

        public uint MediaID;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string Model;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string SerialNumber;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 61)]
        public byte[] MediaName;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] MediaFullName;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string Version;

        public int SettingNum;

        public int No;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string Region;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string Vendor;

        public uint LegacyBaseMedia;

        [MarshalAs(UnmanagedType.U1)]
        public bool IsPrintersGenuineMedia;

        public CPBCommon()
        {
            cbSize = (uint)Marshal.SizeOf(GetType());
            MediaName = new byte[61];
            MediaFullName = new byte[256];
        }
    }
}
