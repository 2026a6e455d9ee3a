// Part of the content server stand-in (see ContentServer.cs): builds the media file a record
// points to, in the export format of the printer stand-in (stubs/native/printerstub.c, top
// comment), so that a downloaded file can be imported by the program:
//   "MASTUBMF", u32 version 1, u32 id, i32 create type, i32 EMX type, u32 base id,
//   char series[64], char timestamp[16], u32 mecha size, mecha blob, u32 profile count,
//   profiles (332 bytes each), u32 option size, option blob (little endian).
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace MediaAssistant.Stubs.ContentServer
{
    public static class MediaFile
    {
        private const int CpbSize = 530;

        /// <summary>
        /// The file of a record: its emx_id, the create type (model family) and EMX series of its
        /// rule, EMX type 4 (media vendor) unless the rule says otherwise, the emx_updated minute as
        /// the timestamp (UTC, as the program reads it), a 530-byte media block (size, id, series as
        /// model, media name, full name, vendor) and an RGB, a CMYK and a CMYK-to-RGB profile of
        /// print mode 1.
        /// </summary>
        public static byte[] Build(ContentServer.Record record, string vendor)
        {
            var mecha = new byte[CpbSize];
            BitConverter.GetBytes((uint)CpbSize).CopyTo(mecha, 0);
            BitConverter.GetBytes(record.EmxId).CopyTo(mecha, 4);
            Text(record.Series, 64).CopyTo(mecha, 8);
            Text(record.Title, 61).CopyTo(mecha, 104);
            Text(record.Title, 256).CopyTo(mecha, 165);
            Text(vendor, 64).CopyTo(mecha, 461);

            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write(Encoding.ASCII.GetBytes("MASTUBMF"));
                writer.Write(1u);
                writer.Write(record.EmxId);
                writer.Write(record.Family);
                writer.Write(record.EmxType);
                writer.Write(0u);
                writer.Write(Text(record.Series, 64));
                writer.Write(Text(record.EmxUpdated.ToUniversalTime().ToString("yyyyMMddHHmm", CultureInfo.InvariantCulture), 16));
                writer.Write((uint)mecha.Length);
                writer.Write(mecha);
                var profiles = new[] { (1u, "rgb", "RGB"), (0u, "cmyk", "CMYK"), (2u, "cmyk2rgb", "CMYK2RGB") };
                writer.Write((uint)profiles.Length);
                foreach (var (type, kind, mode) in profiles)
                {
                    writer.Write(1u);
                    writer.Write(type);
                    writer.Write(Text($"/stub/icc/{record.EmxId:X8}_{kind}.icc", 260));
                    writer.Write(Text(mode, 64));
                }
                writer.Write(0u);
                writer.Flush();
                return stream.ToArray();
            }
        }

        /// <summary>UTF-8 text in a zero-filled field, cut so that a terminator always fits.</summary>
        private static byte[] Text(string text, int size)
        {
            var field = new byte[size];
            var bytes = Encoding.UTF8.GetBytes(text ?? "");
            Array.Copy(bytes, field, Math.Min(bytes.Length, size - 1));
            return field;
        }
    }
}
