using System.Runtime.InteropServices;

namespace MediaAssistant.Printers.SDK
{
    /// <summary>Option block of a P110 media file; starts with its own size like the media parameters.</summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public class OptionInfoP110
    {
        public uint cbSize;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string VendorName;

        public OptionInfoP110()
        {
            cbSize = (uint)Marshal.SizeOf(GetType());
        }
    }
}
