using System.Runtime.InteropServices;

namespace MediaAssistant.Printers.SDK
{
    /// <summary>Option block of a P205 media file; starts with its own size like the media parameters.</summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public class OptionInfoP205
    {
        public uint cbSize;

        public PROFILE_TYPE targetProfileType;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string VendorName;

        public OptionInfoP205()
        {
            cbSize = (uint)Marshal.SizeOf(GetType());
        }
    }
}
