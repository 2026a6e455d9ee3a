using System;
using System.Text;

namespace MediaAssistant.Printers.SDK
{
    /// <summary>
    /// Byte conversions for strings that cross to the native libraries.
    /// </summary>
    public static class EncodingExtensions
    {
        /// <summary>Encodes the text with a terminating NUL, as the native side reads up to it.</summary>
        public static byte[] Encode(this Encoding encoding, string text)
        {
            var bytes = encoding.GetBytes(text);
            Array.Resize(ref bytes, bytes.Length + 1);
            return bytes;
        }

        /// <summary>Encodes the text into exactly length bytes, NUL-padded or cut off.</summary>
        public static byte[] Encode(this Encoding encoding, string text, int length)
        {
            var result = new byte[length];
            var bytes = encoding.GetBytes(text ?? string.Empty);
            Array.Copy(bytes, result, Math.Min(bytes.Length, length));
            return result;
        }

        /// <summary>Decodes the bytes up to the first NUL.</summary>
        public static string Decode(this Encoding encoding, byte[] bytes)
        {
            var end = Array.IndexOf(bytes, (byte)0);
            return encoding.GetString(bytes, 0, end < 0 ? bytes.Length : end);
        }
    }
}
