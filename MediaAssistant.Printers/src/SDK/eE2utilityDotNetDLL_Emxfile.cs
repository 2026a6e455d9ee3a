using System;
using System.Runtime.InteropServices;

namespace MediaAssistant.Printers.SDK
{
    /// <summary>
    /// Mixes ByValTStr fields with raw byte-array fields. SizeConst counts bytes for each one, and
    /// the whole struct must match the native layout exactly.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public struct EMX_INFO_1
    {
        /// <summary> EMX-ID
        /// </summary>
        public UInt32 id;

        /// <summary> 機種シリーズ名
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16 * 2)]
        public String series;

        /// <summary> EMX拡張子
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4 * 2)]
        public String ext;

        /// <summary> EMXファイル名
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64 * 2)]
        public Byte[] file_name;

        /// <summary>ファイルパス
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 130 * 2)]
        public Byte[] path;

        /// <summary> EMX作成日時
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8 * 2)]
        public String timestamp;

        /// <summary>
        /// Part of the fixed layout even though its meaning is not documented here.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16 * 2)]
        public String publish;

        /// <summary> シリアル
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1040)]
        public String serial;

        /// <summary> メディア製造所名
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32 * 2)]
        public String manufacture;

        /// <summary> メディア名称
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32 * 2)]
        public String media_name;

        /// <summary>
        /// Marshalled as a single byte rather than the default 4-byte BOOL, so the fields after it
        /// stay aligned.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public bool has_info;

        /// <summary> ベースメディア
        /// </summary>
        public UInt32 base_media;

        /// <summary> プリンタ推奨PMI ID
        /// </summary>
        public UInt32 recommend_pmi;

        /// <summary>
        /// The last field; its 16 bytes complete the struct size the native side expects.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8 * 2)]
        public String registered;
    }


    /// <summary> 制御情報メディアテキスト情報タイプ列挙型
    /// </summary>
    public enum EMX_TEXT_TYPE
    {
        /// <summary>
        /// The only text type defined so far.
        /// </summary>
        EMXControlInfo1 = 0,
    }

    /// <summary> EMX情報タイプ列挙型
    /// </summary>
    public enum EMX_INFO_TYPE
    {
        /// <summary>
        /// Zero requests every information block, while the values after it request one block each.
        /// </summary>
        EMXInfo1All = 0,
        /// <summary> EMXファイルの「インフォメーション情報」を返す
        /// </summary>
        EMXInfo1 = 1,
        /// <summary> プロファイル情報
        /// </summary>
        EMXProfileInfo1 = 100,
        /// <summary> P75S用
        /// </summary>
        EMXMechaParamP75 = 1000,
        /// <summary> P900用
        /// </summary>
        EMXMechaParamP900 = 1001,
        /// <summary> P85用
        /// </summary>
        EMXMechaParamP85 = 1002,
        /// <summary> P110用
        /// </summary>
        EMXMechaParamP110 = 1003,
        /// <summary> P53用
        /// </summary>
        EMXMechaParamP53 = 1004,
        /// <summary> P205用
        /// </summary>
        EMXMechaParamP205 = 1005,
        /// <summary> P75S用
        /// </summary>
        EMXOptionInfoP75 = 2000,
        /// <summary> P85用
        /// </summary>
        EMXOptionInfoP85 = 2002,
        /// <summary>
        /// Option info values exist only for some models; the offset from 2000 follows the same
        /// model order as the mechanical parameter values.
        /// </summary>
        EMXOptionInfoP205 = 2005,

    };

    /// <summary> プロファイルタイプ列挙型
    /// </summary>
    public enum PROFILE_TYPE
    {
        /// <summary>
        /// The first group holds plain profiles, the tens hold calibration profiles and the
        /// twenties hold device links.
        /// </summary>
        CMYK = 0,
        RGB = 1,
        CMYK2RGB = 2,

        CMYK_Calib = 10,
        RGB_Calib = 11,

        C2C_DeviceLink = 20,
        R2C_DeviceLink = 21,

        C2R_DeviceLink = 22,
        R2R_DeviceLink = 23
    };

    /// <summary> プロファイル情報構造体
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public struct EMX_PROFILE_INFO_1
    {
        /// <summary> プロファイルメイン識別ID
        /// </summary>
        public UInt32 pmi;

        /// <summary> プロファイルファイル種類（PROFILE_TYPE 列挙型）
        /// </summary>
        public PROFILE_TYPE type;

        /// <summary> プロファイルのパス
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 130 * 2)]
        public byte[] path;

        /// <summary> モード名
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32 * 2)]
        public byte[] mode_name;
    }

    /// <summary> EMXファイル種別
    /// </summary>
    public enum EMX_TYPE
    {
        /// <summary>
        /// Values after a number set explicitly count up from it: Genuine is 1, EPML_Kadenz is 11
        /// and EMYv2 is 21.
        /// </summary>
        Invalid = 0,
        Genuine,
        SEC,
        SalesCo,
        MediaVendor,
        EPML = 10,
        EPML_Kadenz,
        EMY = 20,
        EMYv2,
        Reserved = 9999
    };
}
