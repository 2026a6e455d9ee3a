using System.Runtime.InteropServices;

namespace MediaAssistant.Printers.SDK
{
    /// <summary>Option block of a P75 media file; starts with its own size like the media parameters.</summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public class OptionInfoP75
    {
        public uint cbSize;

        public PROFILE_TYPE targetProfileType;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string VendorName;

        public OptionInfoP75()
        {
            cbSize = (uint)Marshal.SizeOf(GetType());
        }
    }
}
